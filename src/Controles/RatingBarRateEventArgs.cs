using System;

namespace BelneTra.Controles
{
    /// <summary>
    /// Data of OnRateChanged.
    /// </summary>
    public class RatingBarRateEventArgs : EventArgs
    {
    }
}
