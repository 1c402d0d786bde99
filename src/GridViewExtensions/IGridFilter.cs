using System;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid.GridViewExtensions
{
    /// <summary>
    /// A filter for one column: the control shown over the column and the filter expression it
    /// builds for the view.
    /// </summary>
    public interface IGridFilter
    {
        /// <summary>
        /// Raised whenever what the control holds changes.
        /// </summary>
        event EventHandler Changed;

        Control FilterControl { get; }
        bool HasFilter { get; }
        string GetFilter(string columnName);
        /// <summary>
        /// Puts back a filter that GetFilter made.
        /// </summary>
        void SetFilter(string filter);
        void Clear();
    }
}
