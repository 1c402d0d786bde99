using System;

namespace BelneTra.Seguridad
{
    /// <summary>
    /// Represents the delegates that will be used to report 
    /// </summary>
    public delegate void OnProcessFile(int BlockSize, long Progress, long TotalBytes, string Source, string Destiny);

    public delegate void OnProcessedFile(long TotalBytes, string Source, string Destiny);

    /// <summary>
    /// Percent is an int, while the byte counts in the other two delegates are long.
    /// </summary>
    public delegate void OnPercentProgress(int Percent, string Source, string Destiny);

}
