using System;

namespace BelneTra.Controles
{
    /// <summary>
    /// Enumerated Type Icon Style
    /// </summary>
    public enum IconStyle
    {
        /// <summary>
        /// Star is 0, so an unset IconStyle value means Star.
        /// </summary>
        Star,
        Heart,
        Misc
    }
}
