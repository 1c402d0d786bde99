/*
 * A grid filter that never filters: it reports no filter, returns an empty filter expression for
 * any column, ignores SetFilter and Clear, and offers a bare Control as its editing widget.
 */
using System.Windows.Forms;

namespace BelneTra.Controles.Grid.GridViewExtensions.GridFilters
{
    public class EmptyGridFilter : GridFilterBase
    {
        private Control _control;

        public EmptyGridFilter() : base(false)
        {
            _control = new Control();
        }


        public override Control FilterControl
        {
            get { return _control; }
        }

        public override bool HasFilter
        {
            get { return false; }
        }

        public override string GetFilter(string columnName)
        {
            return "";
        }
        

        public override void SetFilter(string filter)
        {
        }

        public override void Clear()
        {
            
        }
    }
}
