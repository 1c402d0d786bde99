/*
 * Enumerates the three delimiter choices for input: Tab, Separator and Lenght.
 */
namespace BelneTra.Entrada
{
    public enum Delimiter
    {
        Tab,
        Separator,
        Lenght
    }
}
