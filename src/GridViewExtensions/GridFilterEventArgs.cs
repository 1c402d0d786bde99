/*
 * Event data pairing a DataGridView column with a grid filter. The value type, data property name
 * and header text are read from the column on each access rather than copied at construction, and
 * the filter can be replaced through its setter.
 */
using System;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid.GridViewExtensions
{
    public class GridFilterEventArgs : EventArgs
    {
        private DataGridViewColumn _column;
        private IGridFilter _gridFilter;

        public GridFilterEventArgs( DataGridViewColumn column, IGridFilter gridFilter)
        {
            _column = column;
            _gridFilter = gridFilter;
        }

        public Type DataType
        {
            get { return _column.ValueType; }
        }
        /// <summary>
        /// Returns the column's bound data member name, not its Name.
        /// </summary>
        public string ColumnName
        {
            get { return _column.DataPropertyName; }
        }
        public DataGridViewColumn Column
        {
            get { return _column; }
        }

        public string HeaderText
        {
            get { return _column.HeaderText; }
        }
        public IGridFilter GridFilter
        {
            get { return _gridFilter; }
            set { _gridFilter = value; }
        }
    }
}
