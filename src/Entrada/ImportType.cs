using System;

namespace BelneTra.Entrada
{
    /// <summary>
    /// Enumerated Type that represents the type of importation file
    /// </summary>
    public enum ImportType
    {
        /// <summary>
        /// XLS is 0 and the default. The trailing comma is allowed.
        /// </summary>
        XLS,
        TXT,
        DataBase,
    }
}
