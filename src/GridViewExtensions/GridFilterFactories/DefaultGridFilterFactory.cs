using System;
using System.Drawing;
using System.Windows.Forms;
using BelneTra.Controles.Grid.GridViewExtensions.GridFilters;

namespace BelneTra.Controles.Grid.GridViewExtensions.GridFilterFactories
{
    /// <summary>
    /// Makes a DefaultGridFilterType filter for each column, and an EmptyGridFilter for a column
    /// that is not bound or whose values can't be filtered as text (images, byte arrays).
    /// </summary>
    public class DefaultGridFilterFactory : IGridFilterFactory
    {
        private Type _defaultGridFilterType = typeof(TextGridFilter);

        /// <summary>
        /// An IGridFilter type with a constructor without parameters.
        /// </summary>
        public Type DefaultGridFilterType
        {
            get { return _defaultGridFilterType; }
            set { _defaultGridFilterType = value; }
        }

        // Settings kept for the designer; the filters made here don't use them.
        public bool CreateDistinctGridFilters { get; set; }
        public bool DefaultShowDateInBetweenOperator { get; set; }
        public bool DefaultShowNumericInBetweenOperator { get; set; }
        public bool HandleEnumerationTypes { get; set; }
        public int MaximumDistinctValues { get; set; }

        public IGridFilter CreateGridFilter(DataGridViewColumn column)
        {
            Type type = column.ValueType;
            if (string.IsNullOrEmpty(column.DataPropertyName) || column is DataGridViewImageColumn
                || type == typeof(byte[]) || (type != null && typeof(Image).IsAssignableFrom(type)))
                return new EmptyGridFilter();
            return (IGridFilter)Activator.CreateInstance(_defaultGridFilterType);
        }
    }
}
