using System;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid.GridViewExtensions
{
    /// <summary>
    /// Base of the filters: holds the Changed event and whether the control takes input.
    /// </summary>
    public abstract class GridFilterBase : IGridFilter
    {
        private bool _acceptsInput;

        public event EventHandler Changed;

        protected GridFilterBase(bool acceptsInput)
        {
            _acceptsInput = acceptsInput;
        }

        /// <summary>
        /// A control that takes no input is left out of the tab order by the extender.
        /// </summary>
        public bool AcceptsInput
        {
            get { return _acceptsInput; }
        }

        public abstract Control FilterControl { get; }
        public abstract bool HasFilter { get; }
        public abstract string GetFilter(string columnName);
        public abstract void SetFilter(string filter);
        public abstract void Clear();

        protected virtual void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }
}
