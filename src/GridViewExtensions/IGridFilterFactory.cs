using System.Windows.Forms;

namespace BelneTra.Controles.Grid.GridViewExtensions
{
    /// <summary>
    /// Makes the filter that the extender puts over a column.
    /// </summary>
    public interface IGridFilterFactory
    {
        IGridFilter CreateGridFilter(DataGridViewColumn column);
    }
}
