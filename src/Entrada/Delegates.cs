/*
 * Declares two callbacks: row progress as current and total, and start time with rows.
 */
using System;

namespace BelneTra.Entrada
{
    public delegate void Progress(int CurRow, int TtRow);

    public delegate void Moment(DateTime StartTime, int Rows);
}
