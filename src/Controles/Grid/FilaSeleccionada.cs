/*
 * Declares FilaSeleccionada, a void delegate receiving a single integer RowIndex argument.
 */
namespace BelneTra.Controles.Grid
{
    public delegate void FilaSeleccionada(int RowIndex);
}
