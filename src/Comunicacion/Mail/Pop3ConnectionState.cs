namespace BelneTra.Comunicacion.Mail
{
    /// <summary>
    /// Specifies the state of the <see cref="Pop3Client"/>.
    /// </summary>
    public enum Pop3ConnectionState
    {
        /// <summary>
        /// Not connected to, or authenticated with a POP3 server. This is the 
        /// default state when the <see cref="Pop3Client"/> is first created.
        /// </summary>
        None,
        /// <summary>
        /// It has no explicit value, so it is 1. Inserting or reordering members renumbers every
        /// later state, including any numeric values already stored or compared.
        /// </summary>
        Disconnected,
        /// <summary>
        /// Connecting and/or authenticating with a POP3 server.
        /// </summary>
        Authorization,
        /// <summary>
        /// Connected to, and authenticated with a POP3 server.
        /// </summary>
        Connected,
        /// <summary>
        /// The <see cref="Pop3Client"/> is valid, but has been closed.
        /// </summary>
        Closed
    }
}
