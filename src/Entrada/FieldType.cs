namespace BelneTra.Entrada
{
    /// <summary>
    /// Possible Field Types for an Mapping Field
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Entero is 0, so an unset FieldType value means Entero.
        /// </summary>
        Entero,
        Flotante,
        Caracter,
        Cadena,
        Fecha,
        Bit
    }
}
