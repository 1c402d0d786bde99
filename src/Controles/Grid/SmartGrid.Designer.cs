namespace BelneTra.Controles.Grid {
    partial class SmartGrid {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            BelneTra.Controles.Grid.GridViewExtensions.GridFilterFactories.DefaultGridFilterFactory defaultGridFilterFactory1 = new BelneTra.Controles.Grid.GridViewExtensions.GridFilterFactories.DefaultGridFilterFactory();
            this._grid = new System.Windows.Forms.DataGridView();
            this._extender = new BelneTra.Controles.Grid.GridViewExtensions.DataGridFilterExtender(this.components);
            this.PDoc = new System.Drawing.Printing.PrintDocument();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._extender)).BeginInit();
            this.SuspendLayout();
            // 
            // _grid
            // 
            this._grid.AllowUserToAddRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Navy;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Desktop;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._grid.DefaultCellStyle = dataGridViewCellStyle2;
            this._grid.EnableHeadersVisualStyles = false;
            this._grid.GridColor = System.Drawing.SystemColors.ActiveCaption;
            this._grid.Location = new System.Drawing.Point(0, 24);
            this._grid.Name = "_grid";
            this._grid.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Navy;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Desktop;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this._grid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this._grid.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.MintCream;
            this._grid.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.Color.Navy;
            this._grid.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.LightSteelBlue;
            this._grid.RowTemplate.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Azure;
            this._grid.Size = new System.Drawing.Size(496, 352);
            this._grid.TabIndex = 0;
            this._grid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this._grid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this._grid.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            this._grid.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OnPreviewKeyDown);
            this._grid.MouseHover += new System.EventHandler(this.OnMouseHover);
            this._grid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            this._grid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this._grid_CellPainting);
            this._grid.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            this._grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this._grid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
            this._grid.SelectionChanged += new System.EventHandler(this._grid_SelectionChanged);
            this._grid.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._grid.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnKeyUp);
            // 
            // _extender
            // 
            this._extender.DataGridView = this._grid;
            defaultGridFilterFactory1.CreateDistinctGridFilters = false;
            defaultGridFilterFactory1.DefaultGridFilterType = typeof(BelneTra.Controles.Grid.GridViewExtensions.GridFilters.TextGridFilter);
            defaultGridFilterFactory1.DefaultShowDateInBetweenOperator = false;
            defaultGridFilterFactory1.DefaultShowNumericInBetweenOperator = false;
            defaultGridFilterFactory1.HandleEnumerationTypes = true;
            defaultGridFilterFactory1.MaximumDistinctValues = 20;
            this._extender.FilterFactory = defaultGridFilterFactory1;
            this._extender.GridFilterBound += new BelneTra.Controles.Grid.GridViewExtensions.GridFilterEventHandler(this.OnGridFilterBound);
            this._extender.GridFilterUnbound += new BelneTra.Controles.Grid.GridViewExtensions.GridFilterEventHandler(this.OnGridFilterUnbound);
            this._extender.AfterFiltersChanged += new System.EventHandler(this.OnAfterFiltersChanged);
            this._extender.BeforeFiltersChanging += new System.EventHandler(this.OnBeforeFiltersChanging);
            // 
            // PDoc
            // 
            this.PDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PDoc_PrintPage);
            // 
            // SmartGrid
            // 
            this.Controls.Add(this._grid);
            this.Name = "SmartGrid";
            this.Size = new System.Drawing.Size(496, 376);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._extender)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView _grid;
        private BelneTra.Controles.Grid.GridViewExtensions.DataGridFilterExtender _extender;
    }
}
