namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Enumerado que muestra los colores predefinidos
    /// </summary>
    public enum Formato
    {
        /// <summary>
        /// Default is 0. Adding colors before Especial renumbers it.
        /// </summary>
        Default,
        Azul,
        AzulClaro,
        Verde,
        Cafe,
        Naranja,
        Violeta,
        Rojo,
        Negro,
        Amarillo,
        VerdeClaro,
        Especial
    }
}
