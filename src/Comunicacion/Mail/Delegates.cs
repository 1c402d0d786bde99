namespace BelneTra.Comunicacion.Mail
{
    /// <summary>
    /// Represents the method that will handle a warning event.
    /// </summary>
    public delegate void WarningHandler(string WarningText, string Response);

    /// <summary>
    /// Represents the method that will handle a trace event.
    /// </summary>
    public delegate void TraceHandler(string TraceText);
}
