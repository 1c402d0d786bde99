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
        private bool _createDistinctGridFilters;
        private bool _defaultShowDateInBetweenOperator;
        private bool _defaultShowNumericInBetweenOperator;
        private bool _handleEnumerationTypes;
        private int _maximumDistinctValues;

        /// <summary>
        /// An IGridFilter type with a constructor without parameters.
        /// </summary>
        public Type DefaultGridFilterType
        {
            get { return _defaultGridFilterType; }
            set { _defaultGridFilterType = value; }
        }

        // Settings kept for the designer; the filters made here don't use them.
        public bool CreateDistinctGridFilters
        {
            get { return _createDistinctGridFilters; }
            set { _createDistinctGridFilters = value; }
        }
        public bool DefaultShowDateInBetweenOperator
        {
            get { return _defaultShowDateInBetweenOperator; }
            set { _defaultShowDateInBetweenOperator = value; }
        }
        public bool DefaultShowNumericInBetweenOperator
        {
            get { return _defaultShowNumericInBetweenOperator; }
            set { _defaultShowNumericInBetweenOperator = value; }
        }
        public bool HandleEnumerationTypes
        {
            get { return _handleEnumerationTypes; }
            set { _handleEnumerationTypes = value; }
        }
        public int MaximumDistinctValues
        {
            get { return _maximumDistinctValues; }
            set { _maximumDistinctValues = value; }
        }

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
