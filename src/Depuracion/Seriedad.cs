namespace BelneTra.Depuracion
{
    /// <summary>
    /// Enumerado con los posibles valores de seriedad.
    /// </summary>
    public enum Seriedad
    {
        /// <summary>
        /// Same members and order as BD.Severity, so numeric values match.
        /// </summary>
        Informacion,
        Advertencia,
        Error,
        Depuracion
    }
}
