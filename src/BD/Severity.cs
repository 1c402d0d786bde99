namespace BelneTra.BD
{
    /// <summary>
    /// Enumerados con tipos de seriedad
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Same members and order as Depuracion.Seriedad, so numeric values match.
        /// </summary>
        Informacion,
        Advertencia,
        Error,
        Depuracion
    }
}
