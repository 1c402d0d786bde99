using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelneTra.Controles.Grid.GridViewExtensions
{
    /// <summary>
    /// The filters of the grid's current columns, in column order.
    /// </summary>
    public class GridFilterCollection : ReadOnlyCollection<IGridFilter>
    {
        public GridFilterCollection(IList<IGridFilter> filters) : base(filters)
        {
        }
    }
}
