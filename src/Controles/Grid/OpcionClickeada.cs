/*
 * Declares OpcionClickeada, a void delegate that receives a List<int> named Rows.
 */
using System.Collections.Generic;

namespace BelneTra.Controles.Grid
{
    public delegate void OpcionClickeada(List<int> Rows);
}
