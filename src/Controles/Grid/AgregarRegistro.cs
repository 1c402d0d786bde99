/*
 * Declares AgregarRegistro, a parameterless delegate whose handlers return a bool result.
 */
namespace BelneTra.Controles.Grid
{
    public delegate bool AgregarRegistro();
}
