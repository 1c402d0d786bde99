/*
 * Enumerates three message severities for the controls: Advice, Warning and Error.
 */
namespace BelneTra.Controles
{
    public enum WarningType
    {
        Advice,
        Warning,
        Error
    }
}
