/*
 * Declares ModificarRegistro, a bool-returning delegate that receives one integer RowIndex.
 */
namespace BelneTra.Controles.Grid
{
    public delegate bool ModificarRegistro(int RowIndex);
}
