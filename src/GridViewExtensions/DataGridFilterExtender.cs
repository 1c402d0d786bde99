/*
 * Attaches a strip of filter controls to a DataGridView and turns what is typed into them into the
 * Filter of the grid's IBindingListView. Binding asks a factory for one filter per grid column and
 * hosts each filter's control in a Panel placed in the grid's parent. Columns and filters are kept
 * in two parallel lists. Grid layout events, including Paint, line each control up with its
 * column. A filter's Changed event rebuilds the whole expression, adds the per-table base filter,
 * and applies it. BeginInit and EndInit hold off binding until the grid is set up, and a suspend
 * flag merges bulk changes into one refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BelneTra.Controles.Grid.GridViewExtensions.GridFilterFactories;

namespace BelneTra.Controles.Grid.GridViewExtensions
{
    /// <summary>
    /// Puts a strip of filter controls, one per visible column, above or below a DataGridView, in
    /// the grid's parent, and joins what they hold into the Filter of the grid's IBindingListView.
    /// </summary>
    public class DataGridFilterExtender : Component, ISupportInitialize
    {
        private DataGridView _grid;
        private IGridFilterFactory _filterFactory;
        private Panel _strip = new Panel();
        private Label _label = new Label();
        /// <summary>
        /// _columns[i] and _filters[i] belong together. BindFilters and UnbindFilters are the only
        /// places that add or clear them, and they do both lists at the same time.
        /// </summary>
        private List<DataGridViewColumn> _columns = new List<DataGridViewColumn>();
        private List<IGridFilter> _filters = new List<IGridFilter>();
        /// <summary>
        /// Keyed by table name. StringDictionary keys ignore case.
        /// </summary>
        private StringDictionary _baseFilters = new StringDictionary();
        private FilterPosition _filterBoxPosition = FilterPosition.Top;
        private bool _filterTextVisible = true;
        /// <summary>
        /// True between BeginInit and EndInit. While it is set, changing the data source or the
        /// grid does not bind filters.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// While this is set, Changed events from filters do not refresh. Bulk operations set it,
        /// change everything, then refresh once.
        /// </summary>
        private bool _suspended;
        private RefreshMode _autoRefreshMode = RefreshMode.OnInput;
        private bool _keepFilters;
        private LogicalOperators _operator = LogicalOperators.And;
        private FilterErrorModes _messageErrorMode = FilterErrorModes.General;
        private FilterErrorModes _consoleErrorMode = FilterErrorModes.Off;
        private LogicalOperators _baseFilterOperator = LogicalOperators.And;
        private bool _baseFilterEnabled = true;

        public event EventHandler BeforeFiltersChanging;
        public event EventHandler AfterFiltersChanged;
        public event GridFilterEventHandler GridFilterBound;
        public event GridFilterEventHandler GridFilterUnbound;

        public DataGridFilterExtender(IContainer container)
        {
            // The label stays the strip's first control and is not removed when filters are
            // rebound.
            container.Add(this);
            _label.Text = "Filter";
            _label.TextAlign = ContentAlignment.MiddleLeft;
            _strip.Controls.Add(_label);
        }

        #region Properties
        public DataGridView DataGridView
        {
            get { return _grid; }
            set
            {
                if (_grid != null)
                {
                    // The old grid loses its filters and handlers before the new one is attached,
                    // so its events can no longer reach this extender.
                    UnbindFilters();
                    _grid.DataSourceChanged -= OnGridDataSourceChanged;
                    _grid.DataBindingComplete -= OnGridDataBindingComplete;
                    _grid.ParentChanged -= OnGridParentChanged;
                    _grid.LocationChanged -= OnGridLayout;
                    _grid.SizeChanged -= OnGridLayout;
                    _grid.Paint -= OnGridLayout;
                    _grid.ColumnWidthChanged -= OnGridLayout;
                    _grid.RowHeadersWidthChanged -= OnGridLayout;
                }
                _grid = value;
                if (_grid != null)
                {
                    _grid.DataSourceChanged += OnGridDataSourceChanged;
                    _grid.DataBindingComplete += OnGridDataBindingComplete;
                    _grid.ParentChanged += OnGridParentChanged;
                    _grid.LocationChanged += OnGridLayout;
                    _grid.SizeChanged += OnGridLayout;
                    _grid.Paint += OnGridLayout;
                    _grid.ColumnWidthChanged += OnGridLayout;
                    _grid.RowHeadersWidthChanged += OnGridLayout;
                }
                // This moves the strip to the new grid's parent. When the value is null, it only
                // takes the strip out of its old parent.
                OnGridParentChanged(this, EventArgs.Empty);
                if (_grid != null && !_initializing) BindFilters();
            }
        }

        /// <summary>
        /// Used when the filters are built again; null means a DefaultGridFilterFactory.
        /// </summary>
        public IGridFilterFactory FilterFactory
        {
            get { return _filterFactory; }
            set { _filterFactory = value; }
        }

        public RefreshMode AutoRefreshMode
        {
            get { return _autoRefreshMode; }
            set { _autoRefreshMode = value; }
        }
        /// <summary>
        /// Whether the filters of columns with the same name are kept when the data source changes.
        /// </summary>
        public bool KeepFilters
        {
            get { return _keepFilters; }
            set { _keepFilters = value; }
        }
        /// <summary>
        /// Joins the columns' filters. It and the base filter settings take effect on the next
        /// change or RefreshFilters.
        /// </summary>
        public LogicalOperators Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }
        public FilterErrorModes MessageErrorMode
        {
            get { return _messageErrorMode; }
            set { _messageErrorMode = value; }
        }
        public FilterErrorModes ConsoleErrorMode
        {
            get { return _consoleErrorMode; }
            set { _consoleErrorMode = value; }
        }
        public LogicalOperators BaseFilterOperator
        {
            get { return _baseFilterOperator; }
            set { _baseFilterOperator = value; }
        }
        public bool BaseFilterEnabled
        {
            get { return _baseFilterEnabled; }
            set { _baseFilterEnabled = value; }
        }

        public FilterPosition FilterBoxPosition
        {
            get { return _filterBoxPosition; }
            set
            {
                _filterBoxPosition = value;
                PlaceControls();
            }
        }

        /// <summary>
        /// The label over the row headers.
        /// </summary>
        public string FilterText
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public bool FilterTextVisible
        {
            get { return _filterTextVisible; }
            set
            {
                _filterTextVisible = value;
                PlaceControls();
            }
        }

        /// <summary>
        /// Base filters by table name, joined to the columns' filters with BaseFilterOperator.
        /// </summary>
        public StringDictionary BaseFilters
        {
            get { return _baseFilters; }
        }

        public string CurrentTableBaseFilter
        {
            // All sources that are not a DataView share the empty-name entry.
            get { return _baseFilters[CurrentTableName]; }
            set { _baseFilters[CurrentTableName] = value; }
        }

        /// <summary>
        /// The table name of a DataView source, otherwise empty.
        /// </summary>
        private string CurrentTableName
        {
            get
            {
                DataView view = _grid == null ? null : _grid.DataSource as DataView;
                return view != null && view.Table != null ? view.Table.TableName : "";
            }
        }

        /// <summary>
        /// The strip's height: the tallest filter control and 2 pixels above and below it.
        /// </summary>
        public int NeededControlHeight
        {
            get
            {
                // The height is at least 20 even with no filters. With a tallest control of 23 the
                // strip is 27 high.
                int height = 20;
                foreach (IGridFilter filter in _filters) height = Math.Max(height, filter.FilterControl.Height);
                return height + 4;
            }
        }
        #endregion

        #region Methods
        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            // Binding that was held back during initialization happens here.
            if (_grid != null) BindFilters();
        }

        public GridFilterCollection GetGridFilters()
        {
            return new GridFilterCollection(_filters);
        }

        /// <summary>
        /// One filter text per column, in column order, empty where a column has none.
        /// </summary>
        public string[] GetFilters()
        {
            string[] filters = new string[_filters.Count];
            // Each filter builds its text against its own column's DataPropertyName.
            for (int i = 0; i < filters.Length; i++) filters[i] = _filters[i].GetFilter(_columns[i].DataPropertyName);
            return filters;
        }

        public void SetFilters(string[] filters)
        {
            _suspended = true;
            // Extra entries, or a shorter array, leave the other filters as they are. The one
            // OnFilterChanged afterwards still applies only in OnInput mode.
            for (int i = 0; i < filters.Length && i < _filters.Count; i++) _filters[i].SetFilter(filters[i]);
            _suspended = false;
            OnFilterChanged(this, EventArgs.Empty);
        }

        public void ClearFilters()
        {
            _suspended = true;
            // As in SetFilters, clearing is suspended so there is one refresh at the end.
            foreach (IGridFilter filter in _filters) filter.Clear();
            _suspended = false;
            OnFilterChanged(this, EventArgs.Empty);
        }

        public void RefreshFilters()
        {
            if (_grid == null) return;
            IBindingListView view = _grid.DataSource as IBindingListView;
            // Sources that do not implement IBindingListView cannot be filtered, so nothing is
            // applied.
            if (view == null) return;
            string filter = "";
            for (int i = 0; i < _filters.Count; i++)
                if (_filters[i].HasFilter) filter = Join(filter, _filters[i].GetFilter(_columns[i].DataPropertyName), Operator);
            if (BaseFilterEnabled && !string.IsNullOrEmpty(CurrentTableBaseFilter))
                filter = Join(CurrentTableBaseFilter, filter, BaseFilterOperator);
            if (BeforeFiltersChanging != null) BeforeFiltersChanging(this, EventArgs.Empty);
            try
            {
                // An empty string clears the view's filter. An invalid expression throws, is
                // reported, and AfterFiltersChanged is still raised.
                view.Filter = filter;
            }
            catch (Exception ex)
            {
                ReportError(filter, ex);
            }
            if (AfterFiltersChanged != null) AfterFiltersChanged(this, EventArgs.Empty);
        }

        private static string Join(string left, string right, LogicalOperators op)
        {
            if (left.Length == 0) return right;
            if (right.Length == 0) return left;
            // Each side is put in parentheses, so OR inside a column's filter does not bind to the
            // AND between sides.
            return string.Format("({0}) {1} ({2})", left, op == LogicalOperators.And ? "AND" : "OR", right);
        }

        private void ReportError(string filter, Exception ex)
        {
            string general = "The filter criteria could not be applied.";
            string details = general + Environment.NewLine + filter + Environment.NewLine + ex.Message;
            // General shows a fixed message, Detailed adds the expression and the exception text,
            // and Off shows nothing. The message and console settings work separately.
            if (MessageErrorMode != FilterErrorModes.Off)
                MessageBox.Show(MessageErrorMode == FilterErrorModes.Detailed ? details : general, "Filter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            if (ConsoleErrorMode != FilterErrorModes.Off)
                Console.WriteLine(ConsoleErrorMode == FilterErrorModes.Detailed ? details : general);
        }

        /// <summary>
        /// Builds a filter for every column, raising GridFilterBound for each, and applies them.
        /// </summary>
        private void BindFilters()
        {
            Dictionary<string, string> kept = new Dictionary<string, string>();
            if (KeepFilters)
                for (int i = 0; i < _filters.Count; i++) kept[_columns[i].DataPropertyName] = _filters[i].GetFilter(_columns[i].DataPropertyName);
            UnbindFilters();
            IGridFilterFactory factory = _filterFactory != null ? _filterFactory : new DefaultGridFilterFactory();
            // Suspending here stops SetFilter and the new controls from refreshing once per
            // column.
            _suspended = true;
            foreach (DataGridViewColumn column in _grid.Columns)
            {
                GridFilterEventArgs e = new GridFilterEventArgs(column, factory.CreateGridFilter(column));
                // Handlers see the new filter before any saved text is restored and before it is
                // wired or placed.
                if (GridFilterBound != null) GridFilterBound(this, e);
                string filter;
                if (kept.TryGetValue(column.DataPropertyName, out filter)) e.GridFilter.SetFilter(filter);
                e.GridFilter.Changed += OnFilterChanged;
                GridFilterBase filterBase = e.GridFilter as GridFilterBase;
                // Only a GridFilterBase that does not accept input is left out of the tab order.
                // Any other filter type is a tab stop.
                e.GridFilter.FilterControl.TabStop = filterBase == null || filterBase.AcceptsInput;
                _strip.Controls.Add(e.GridFilter.FilterControl);
                _columns.Add(column);
                _filters.Add(e.GridFilter);
            }
            _suspended = false;
            PlaceControls();
            // One refresh applies the restored texts and the base filter. It runs whatever the
            // AutoRefreshMode is.
            RefreshFilters();
        }

        private void UnbindFilters()
        {
            for (int i = 0; i < _filters.Count; i++)
            {
                _filters[i].Changed -= OnFilterChanged;
                _strip.Controls.Remove(_filters[i].FilterControl);
                // Unbound is raised per filter while both lists still hold it, and only then are
                // the lists cleared.
                if (GridFilterUnbound != null) GridFilterUnbound(this, new GridFilterEventArgs(_columns[i], _filters[i]));
            }
            _columns.Clear();
            _filters.Clear();
        }

        /// <summary>
        /// Lines the strip up with the grid and each filter control up with its column.
        /// </summary>
        private void PlaceControls()
        {
            if (_grid == null) return;
            int height = NeededControlHeight;
            // The strip sits 1 pixel below or above the grid. For a grid with Top 100 and a strip
            // height of 24, the strip's top is 75. With Off the strip is still placed but hidden.
            int top = _filterBoxPosition == FilterPosition.Bottom ? _grid.Bottom + 1 : _grid.Top - height - 1;
            _strip.SetBounds(_grid.Left, top, _grid.Width, height);
            _strip.Visible = _filterBoxPosition != FilterPosition.Off;
            // The label covers the row-header area, or has zero width when the headers are hidden.
            _label.SetBounds(0, 0, _grid.RowHeadersVisible ? _grid.RowHeadersWidth : 0, height);
            _label.Visible = _filterTextVisible;
            for (int i = 0; i < _filters.Count; i++)
            {
                // Empty for a hidden column or one scrolled out of sight.
                Rectangle column = _grid.GetColumnDisplayRectangle(_columns[i].Index, false);
                Control control = _filters[i].FilterControl;
                // Column X is measured from the grid's left edge, which is where the strip starts.
                // A y of 2 and a height minus 4 leave 2 pixels above and below the control.
                control.SetBounds(column.X, 2, column.Width, height - 4);
                control.Visible = column.Width > 0;
            }
            // Covers a box whose column is scrolled partly under the row headers.
            _label.BringToFront();
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            // In any mode other than OnInput, typing changes nothing until RefreshFilters is
            // called.
            if (!_suspended && AutoRefreshMode == RefreshMode.OnInput) RefreshFilters();
        }

        private void OnGridDataSourceChanged(object sender, EventArgs e)
        {
            // KeepFilters decides whether filter texts carry over to the new source's columns.
            if (!_initializing) BindFilters();
        }

        /// <summary>
        /// The grid makes its columns again when it gets a binding context; they get new filters.
        /// </summary>
        private void OnGridDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            bool same = _columns.Count == _grid.Columns.Count;
            // Columns are compared by reference and by order, so the grid's recreated columns
            // count as different.
            for (int i = 0; same && i < _columns.Count; i++) same = _columns[i] == _grid.Columns[i];
            if (!same && !_initializing) BindFilters();
        }

        private void OnGridParentChanged(object sender, EventArgs e)
        {
            if (_strip.Parent != null) _strip.Parent.Controls.Remove(_strip);
            // A grid with no parent leaves the strip detached until ParentChanged fires again.
            if (_grid != null && _grid.Parent != null) _grid.Parent.Controls.Add(_strip);
            PlaceControls();
        }

        /// <summary>
        /// Also on Paint: Mono's grid tells of no scrolling and no hidden column.
        /// </summary>
        private void OnGridLayout(object sender, EventArgs e)
        {
            // This runs on every layout change and every paint, so placing the controls must stay
            // cheap.
            PlaceControls();
        }
        #endregion
    }
}
