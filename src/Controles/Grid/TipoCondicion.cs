namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Tipos predefinidos para las condiciones.
    /// </summary>
    public enum TipoCondicion
    {
        /// <summary>
        /// Texto is 0, so an unset condition type means text.
        /// </summary>
        Texto,
        Numerica
    }
}
