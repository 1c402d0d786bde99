/*
 * Turns the typed text into a LIKE expression on the column converted to a string, so numbers and
 * dates match by their text too, and SetFilter reads such an expression back into the box. Every
 * change to the box raises Changed through the base class, whether typed or set by SetFilter or
 * Clear, so listeners also hear about restored and cleared filters.
 */
using System.Text;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid.GridViewExtensions.GridFilters
{
    /// <summary>
    /// A text box: keeps the rows whose column, as text, contains what was typed.
    /// </summary>
    public class TextGridFilter : GridFilterBase
    {
        private const string Like = "LIKE '%";
        private TextBox _textBox = new TextBox();

        public TextGridFilter() : base(true)
        {
            _textBox.TextChanged += delegate { OnChanged(); };
        }

        public override Control FilterControl
        {
            get { return _textBox; }
        }

        public override bool HasFilter
        {
            get { return _textBox.Text.Length > 0; }
        }

        /// <summary>
        /// Quotes are doubled, and wildcards and brackets go between brackets, so "50%" matches
        /// only the text "50%".
        /// </summary>
        public override string GetFilter(string columnName)
        {
            if (!HasFilter) return "";
            StringBuilder text = new StringBuilder();
            foreach (char c in _textBox.Text)
            {
                if (c == '\'') text.Append("''");
                else if (c == '*' || c == '%' || c == '[' || c == ']') text.Append('[').Append(c).Append(']');
                else text.Append(c);
            }
            // For "50%" on column Total this gives Convert([Total], 'System.String') LIKE
            // '%50[%]%'. A '\' or ']' in the name is escaped with '\' so the name stays inside its
            // brackets.
            return string.Format("Convert([{0}], 'System.String') {1}{2}%'",
                columnName.Replace("\\", "\\\\").Replace("]", "\\]"), Like, text);
        }

        /// <summary>
        /// Any other filter text clears the box.
        /// </summary>
        public override void SetFilter(string filter)
        {
            // LastIndexOf finds the LIKE that GetFilter wrote, because the escaped text can't
            // contain "LIKE '%" (its quote is doubled and its % bracketed).
            int start = filter.LastIndexOf(Like);
            if (start < 0 || !filter.EndsWith("%'"))
            {
                Clear();
                return;
            }
            // The pattern is what lies between that LIKE and the closing %'. For the example above
            // it is 50[%].
            string pattern = filter.Substring(start + Like.Length, filter.Length - start - Like.Length - 2);
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '[')
                {
                    // "[%]" yields '%', and the loop's own step moves past ']'. A doubled quote
                    // yields one quote.
                    c = pattern[i + 1];
                    i += 2;
                }
                else if (c == '\'') i++;
                text.Append(c);
            }
            _textBox.Text = text.ToString();
        }

        public override void Clear()
        {
            _textBox.Text = "";
        }
    }
}
