/*
 * Declares EliminarRegistro, a bool-returning delegate that receives a List<int> named Rows.
 */
using System.Collections.Generic;

namespace BelneTra.Controles.Grid
{
    public delegate bool EliminarRegistro(List<int> Rows);
}
