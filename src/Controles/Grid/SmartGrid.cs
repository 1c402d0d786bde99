/*
 * Wraps a read-only DataGridView in a user control. A right click on a column header opens a menu
 * for export, conditional row colours, search, column summaries, column choice, filter toggling
 * and print preview, plus extra and add/modify/delete options whose clicks reach subscribers as
 * row indexes. The right click records which column was hit, copies the OpcionAH settings onto the
 * menu items and opens the menu beside the header, and each item's handler then works on that
 * recorded column. Data comes in through DataSource, which binds a view under the filter extender;
 * the extender's events are relayed outward and keep the top-left row counter current. Row colours
 * come from two rule collections checked while painting, and the same lookup supplies the colours
 * for export and printing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Collections.Specialized;
using BelneTra.Controles.Grid.GridViewExtensions;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using BelneTra.Controles.Grid.GridViewExtensions.GridFilterFactories;

namespace BelneTra.Controles.Grid {
    public partial class SmartGrid : UserControl {
        /// <summary>
        /// Raised with the index of the first entry of SelectedRows each time the grid's selection
        /// changes and at least one row is still selected.
        /// </summary>
        public event FilaSeleccionada OnFilaSeleccionada;
        #region Opciones del Menu
        /// <summary>
        /// Settings for the standard menu items. CreateMenu and RefreshMenu copy each one's
        /// TextoMenu, ToolTip, Visible and Imagen onto its own ToolStripMenuItem.
        /// </summary>
        OpcionAH _exportacion = new OpcionAH("Exportar Tabla a Archivo", "Exportacion de Informacion a Archivo, se permiten varios formatos: Texto Plano, Excel, HTML", global::BelneTra.Properties.Resources.Export_16);
        OpcionAH _marcado = new OpcionAH("Formato Condicional", "Permite crear un formato especifico para los registros que cumplan ciertas condiciones", global::BelneTra.Properties.Resources.Row_20);
        OpcionAH _busqueda = new OpcionAH("Buscar en Tabla", "Abre ventana auxiliar para realizar busquedas en la tabla actual", global::BelneTra.Properties.Resources.Search_24);
        OpcionAH _sumarizacion = new OpcionAH("Sumarizar por Columna", "Permite establecer una operacion de sumarizado de la columna seleccionada", global::BelneTra.Properties.Resources.Calculator_24);
        OpcionAH _columnas = new OpcionAH("Elegir Columnas", "Abre ventana donde se pueden elegir las columnas que se mostraran en este control", global::BelneTra.Properties.Resources.ColumnDelete_24);
        OpcionAH _filtrado = new OpcionAH("Filtros", "Oculta o Muestra los Controles para el Filtrado de los Datos", global::BelneTra.Properties.Resources.Filter_24);
        OpcionAH _impresion = new OpcionAH("Vista Preliminar/Impresion", "Muestra la vista preliminar de la rejilla, permitiendo la impresion de esta vista", global::BelneTra.Properties.Resources.Print_Preview_24);
        #region Control de las Opciones
        /// <summary>
        /// Replacing an option through its property takes effect at the next header right click,
        /// when RefreshMenu copies the settings again. The click handler belongs to the menu item,
        /// not to the OpcionAH, so it keeps working after the object is swapped.
        /// </summary>
        public OpcionAH Exportacion {
            get { return _exportacion; }
            set { _exportacion = value; }
        }

        public OpcionAH Marcado {
            get { return _marcado; }
            set { _marcado = value; }
        }

        public OpcionAH Busqueda {
            get { return _busqueda; }
            set { _busqueda = value; }
        }

        public OpcionAH Sumarizacion {
            get { return _sumarizacion; }
            set { _sumarizacion = value; }
        }

        public OpcionAH Columnas {
            get { return _columnas; }
            set { _columnas = value; }
        }

        public OpcionAH Filtrado {
            get { return _filtrado; }
            set { _filtrado = value; }
        }

        public OpcionAH Impresion {
            get { return _impresion; }
            set { _impresion = value; }
        }
        #endregion
        #endregion

        #region Opciones Extra del Menu
        /// <summary>
        /// The extra options have no behaviour of their own. A click raises the matching
        /// OnBotonExtra event with the indexes of the selected rows and does nothing more.
        /// </summary>
        OpcionAH _BotonExtra1 = new OpcionAH("Opcion Extra 1", "Opcion Extra 1", global::BelneTra.Properties.Resources.Info_24, false);
        OpcionAH _BotonExtra2 = new OpcionAH("Opcion Extra 2", "Opcion Extra 2", global::BelneTra.Properties.Resources.Info_24, false);
        OpcionAH _BotonExtra3 = new OpcionAH("Opcion Extra 3", "Opcion Extra 3", global::BelneTra.Properties.Resources.Info_24, false);
        OpcionAH _BotonExtra4 = new OpcionAH("Opcion Extra 4", "Opcion Extra 4", global::BelneTra.Properties.Resources.Info_24, false);
        OpcionAH _BotonExtra5 = new OpcionAH("Opcion Extra 5", "Opcion Extra 5", global::BelneTra.Properties.Resources.Info_24, false);
        /// <summary>
        /// Each handler receives a new List&lt;int&gt; of selected row indexes in the order
        /// SelectedRows lists them; the list is empty when no row is selected.
        /// </summary>
        public event OpcionClickeada OnBotonExtra1;
        public event OpcionClickeada OnBotonExtra2;
        public event OpcionClickeada OnBotonExtra3;
        public event OpcionClickeada OnBotonExtra4;
        public event OpcionClickeada OnBotonExtra5;
        #region Control del Comportamiento de los Botones
        public OpcionAH BotonExtra1 {
            get { return _BotonExtra1; }
            set { _BotonExtra1 = value; }
        }

        public OpcionAH BotonExtra2 {
            get { return _BotonExtra2; }
            set { _BotonExtra2 = value; }
        }

        public OpcionAH BotonExtra3 {
            get { return _BotonExtra3; }
            set { _BotonExtra3 = value; }
        }

        public OpcionAH BotonExtra4 {
            get { return _BotonExtra4; }
            set { _BotonExtra4 = value; }
        }

        public OpcionAH BotonExtra5 {
            get { return _BotonExtra5; }
            set { _BotonExtra5 = value; }
        }
        #endregion
        #endregion

        #region Acciones de Agregar/Modificar/Eliminar
        /// <summary>
        /// The events come in pairs. The Antes event is raised first, and if it returns false the
        /// Despues event of the same pair is not raised.
        /// </summary>
        public event AgregarRegistro OnAgregarAntes;
        public event AgregarRegistro OnAgregarDespues;
        public event ModificarRegistro OnModificarAntes;
        public event ModificarRegistro OnModificarDespues;
        public event EliminarRegistro OnEliminarAntes;
        public event EliminarRegistro OnEliminarDespues;


        /// <summary>
        /// Settings for the add, modify and delete items, which sit together after the second
        /// separator of the menu.
        /// </summary>
        OpcionAH _BotonAgregar = new OpcionAH("Agregar...", "Agregar un Nuevo Registro", global::BelneTra.Properties.Resources.Add_24, false);
        OpcionAH _BotonModificar = new OpcionAH("Modificar", "Modificar Registro Seleccionado", global::BelneTra.Properties.Resources.Modify_24, false);
        OpcionAH _BotonEliminar = new OpcionAH("Eliminar", "Eliminar el(los) Registros Seleccionados", global::BelneTra.Properties.Resources.Erase_24, false);
        #region Control de las Acciones
        public OpcionAH BotonAgregar {
            get { return _BotonAgregar; }
            set { _BotonAgregar = value; }
        }

        public OpcionAH BotonModificar {
            get { return _BotonModificar; }
            set { _BotonModificar = value; }
        }

        public OpcionAH BotonEliminar {
            get { return _BotonEliminar; }
            set { _BotonEliminar = value; }
        }
        #endregion
        #endregion

        #region Opciones de Exportacion
        /// <summary>
        /// Read by BXport_Click: _OpenAfterXport makes it open the written file, and _GridLines is
        /// passed to the exporter.
        /// </summary>
        bool _OpenAfterXport;
        bool _GridLines;

        public bool OpenAfterXport {
            get { return _OpenAfterXport; }
            set { _OpenAfterXport = value; }
        }

        public bool GridLines {
            get { return _GridLines; }
            set { _GridLines = value; }
        }

        /// <summary>
        /// Hands out the inner grid itself, so a caller can change columns, styles or data
        /// directly, bypassing the wrappers below.
        /// </summary>
        public DataGridView Grid {
            get { return _grid; }
        }
        #endregion

        #region Reaccion ante Clicks
        /// <summary>
        /// Crea el Menu Contextual
        /// </summary>
        private void CreateMenu() {
            // Every item is created before any is set up, because BSummarize takes OpcSum and
            // RefreshSum as drop-down children further down.
            MenuContextual = new ContextMenuStrip();
            BXport = new ToolStripMenuItem();
            BMark = new ToolStripMenuItem();
            BSearch = new ToolStripMenuItem();
            BSummarize = new ToolStripMenuItem();
            OpcSum = new ToolStripComboBox();
            RefreshSum = new ToolStripMenuItem();
            BColumns = new ToolStripMenuItem();
            BFilter = new ToolStripMenuItem();
            BPrint = new ToolStripMenuItem();
            Sep1 = new ToolStripSeparator();
            BXtra1 = new ToolStripMenuItem();
            BXtra2 = new ToolStripMenuItem();
            BXtra3 = new ToolStripMenuItem();
            BXtra4 = new ToolStripMenuItem();
            BXtra5 = new ToolStripMenuItem();
            Sep2 = new ToolStripSeparator();
            BAdd = new ToolStripMenuItem();
            BDel = new ToolStripMenuItem();
            BMod = new ToolStripMenuItem();
            //
            #region Botones Estandar
            BXport.Text = _exportacion.TextoMenu;
            BXport.ToolTipText = _exportacion.ToolTip;
            BXport.Visible = _exportacion.Visible;
            BXport.Image = _exportacion.Imagen;
            // Click handlers are attached here once. RefreshMenu later rewrites the same
            // properties without touching the handlers, so repeated refreshes never add a second
            // subscription.
            BXport.Click += new EventHandler(BXport_Click);
            //
            BMark.Text = _marcado.TextoMenu;
            BMark.ToolTipText = _marcado.ToolTip;
            BMark.Visible = _marcado.Visible;
            BMark.Image = _marcado.Imagen;
            BMark.Click += new EventHandler(BMark_Click);
            //
            BSearch.Text = _busqueda.TextoMenu;
            BSearch.ToolTipText = _busqueda.ToolTip;
            BSearch.Visible = _busqueda.Visible;
            BSearch.Image = _busqueda.Imagen;
            BSearch.Click += new EventHandler(BSearch_Click);
            //
            BSummarize.Text = _sumarizacion.TextoMenu;
            BSummarize.ToolTipText = _sumarizacion.ToolTip;
            BSummarize.Visible = _sumarizacion.Visible;
            BSummarize.Image = _sumarizacion.Imagen;
            // The summary item has no click handler of its own. The operation is picked in the
            // OpcSum combo box and run from RefreshSum.
            BSummarize.DropDownItems.AddRange(new ToolStripItem[] { OpcSum, RefreshSum });
            //
            //OpcSum
            //
            OpcSum.DropDownStyle = ComboBoxStyle.DropDownList;
            // The position of each text is the SelectedIndex that BSummarize_Click switches on: 0
            // none, 1 sum, 2 average, 3 minimum, 4 maximum. Reordering or inserting entries
            // changes which operation each choice runs.
            OpcSum.Items.AddRange(new object[] {
            "Ninguna",
            "Suma",
            "Promedio",
            "Minimo",
            "Maximo"});
            OpcSum.Name = "OpcSum";
            OpcSum.Size = new System.Drawing.Size(121, 21);
            OpcSum.ToolTipText = "Selecciona Operacion de Sumarizacion a Aplicar a la Columna";
            RefreshSum.Name = "RefreshSum";
            RefreshSum.Size = new System.Drawing.Size(181, 22);
            RefreshSum.Text = "Calcular";
            RefreshSum.ToolTipText = "Calcular la Operacion de Sumarizacion Seleccionada";
            // Runs the chosen operation on the column last right-clicked, which GridClick stores
            // in ClickedColumn.
            RefreshSum.Click += new EventHandler(BSummarize_Click);
            //
            BColumns.Text = _columnas.TextoMenu;
            BColumns.ToolTipText = _columnas.ToolTip;
            BColumns.Visible = _columnas.Visible;
            BColumns.Image = _columnas.Imagen;
            BColumns.Click += new EventHandler(BColumns_Click);
            //
            BFilter.Text = _filtrado.TextoMenu;
            BFilter.ToolTipText = _filtrado.ToolTip;
            BFilter.Visible = _filtrado.Visible;
            BFilter.Image = _filtrado.Imagen;
            BFilter.Click += new EventHandler(BFilter_Click);
            //
            BPrint.Text = _impresion.TextoMenu;
            BPrint.ToolTipText = _impresion.ToolTip;
            BPrint.Visible = _impresion.Visible;
            BPrint.Image = _impresion.Imagen;
            BPrint.Click += new EventHandler(BPrint_Click);
            #endregion

            #region Botones Extra
            BXtra1.Text = _BotonExtra1.TextoMenu;
            BXtra1.ToolTipText = _BotonExtra1.ToolTip;
            BXtra1.Visible = _BotonExtra1.Visible;
            BXtra1.Image = _BotonExtra1.Imagen;
            BXtra1.Click += new EventHandler(BXtra1_Click);

            BXtra2.Text = _BotonExtra2.TextoMenu;
            BXtra2.ToolTipText = _BotonExtra2.ToolTip;
            BXtra2.Visible = _BotonExtra2.Visible;
            BXtra2.Image = _BotonExtra2.Imagen;
            BXtra2.Click += new EventHandler(BXtra2_Click);

            BXtra3.Text = _BotonExtra3.TextoMenu;
            BXtra3.ToolTipText = _BotonExtra3.ToolTip;
            BXtra3.Visible = _BotonExtra3.Visible;
            BXtra3.Image = _BotonExtra3.Imagen;
            BXtra3.Click += new EventHandler(BXtra3_Click);

            BXtra4.Text = _BotonExtra4.TextoMenu;
            BXtra4.ToolTipText = _BotonExtra4.ToolTip;
            BXtra4.Visible = _BotonExtra4.Visible;
            BXtra4.Image = _BotonExtra4.Imagen;
            BXtra4.Click += new EventHandler(BXtra4_Click);

            BXtra5.Text = _BotonExtra5.TextoMenu;
            BXtra5.ToolTipText = _BotonExtra5.ToolTip;
            BXtra5.Visible = _BotonExtra5.Visible;
            BXtra5.Image = _BotonExtra5.Imagen;
            BXtra5.Click += new EventHandler(BXtra5_Click);
            #endregion

            #region Botones Edicion
            BAdd.Text = _BotonAgregar.TextoMenu;
            BAdd.ToolTipText = _BotonAgregar.ToolTip;
            BAdd.Visible = _BotonAgregar.Visible;
            BAdd.Image = _BotonAgregar.Imagen;
            BAdd.Click += new EventHandler(BotonAgregar_Click);

            BDel.Text = _BotonEliminar.TextoMenu;
            BDel.ToolTipText = _BotonEliminar.ToolTip;
            BDel.Visible = _BotonEliminar.Visible;
            BDel.Image = _BotonEliminar.Imagen;
            BDel.Click += new EventHandler(BotonEliminar_Click);

            BMod.Text = _BotonModificar.TextoMenu;
            BMod.ToolTipText = _BotonModificar.ToolTip;
            BMod.Visible = _BotonModificar.Visible;
            BMod.Image = _BotonModificar.Imagen;
            BMod.Click += new EventHandler(BotonModificar_Click);
            #endregion
            //
            MenuContextual.ImageScalingSize = new System.Drawing.Size(20, 20);
            MenuContextual.ShowItemToolTips = true;
            // The order of Items matters. BSummarize_Click reaches the combo box as Items[3] and
            // then DropDownItems[0], so any item inserted before BSummarize breaks that cast.
            MenuContextual.Items.Add(BXport);
            MenuContextual.Items.Add(BMark);
            MenuContextual.Items.Add(BSearch);
            MenuContextual.Items.Add(BSummarize);
            MenuContextual.Items.Add(BColumns);
            MenuContextual.Items.Add(BFilter);
            MenuContextual.Items.Add(BPrint);
            MenuContextual.Items.Add(Sep1);
            // The first separator shows only when at least one of the five extra options is
            // visible, so the menu never ends a group with a lone divider.
            if (_BotonExtra1.Visible || _BotonExtra2.Visible || _BotonExtra3.Visible || _BotonExtra4.Visible || _BotonExtra5.Visible) Sep1.Visible = true;
            else Sep1.Visible = false;
            MenuContextual.Items.Add(BXtra1);
            MenuContextual.Items.Add(BXtra2);
            MenuContextual.Items.Add(BXtra3);
            MenuContextual.Items.Add(BXtra4);
            MenuContextual.Items.Add(BXtra5);
            MenuContextual.Items.Add(Sep2);
            // Same rule for the edit group: the second separator is shown only when add, modify or
            // delete is visible.
            if (_BotonAgregar.Visible || _BotonModificar.Visible || _BotonEliminar.Visible) Sep2.Visible = true;
            else Sep2.Visible = false;
            MenuContextual.Items.Add(BAdd);
            MenuContextual.Items.Add(BMod);
            MenuContextual.Items.Add(BDel);
            MenuContextual.Name = "MenuContextual";
            MenuContextual.Size = new System.Drawing.Size(282, 432);
        }

        /// <summary>
        /// Actualiza los datos del menu contextual
        /// </summary>
        private void RefreshMenu() {
            #region Botones Estandar
            // Runs on every header right click, before the menu opens. It repeats CreateMenu's
            // property copying so that options changed since construction are what the user sees.
            BXport.Text = _exportacion.TextoMenu;
            BXport.ToolTipText = _exportacion.ToolTip;
            BXport.Visible = _exportacion.Visible;
            BXport.Image = _exportacion.Imagen;

            BMark.Text = _marcado.TextoMenu;
            BMark.ToolTipText = _marcado.ToolTip;
            BMark.Visible = _marcado.Visible;
            BMark.Image = _marcado.Imagen;

            BSearch.Text = _busqueda.TextoMenu;
            BSearch.ToolTipText = _busqueda.ToolTip;
            BSearch.Visible = _busqueda.Visible;
            BSearch.Image = _busqueda.Imagen;

            BSummarize.Text = _sumarizacion.TextoMenu;
            BSummarize.ToolTipText = _sumarizacion.ToolTip;
            BSummarize.Visible = _sumarizacion.Visible;
            BSummarize.Image = _sumarizacion.Imagen;

            BColumns.Text = _columnas.TextoMenu;
            BColumns.ToolTipText = _columnas.ToolTip;
            BColumns.Visible = _columnas.Visible;
            BColumns.Image = _columnas.Imagen;

            BFilter.Text = _filtrado.TextoMenu;
            BFilter.ToolTipText = _filtrado.ToolTip;
            BFilter.Visible = _filtrado.Visible;
            BFilter.Image = _filtrado.Imagen;

            BPrint.Text = _impresion.TextoMenu;
            BPrint.ToolTipText = _impresion.ToolTip;
            BPrint.Visible = _impresion.Visible;
            BPrint.Image = _impresion.Imagen;
            #endregion

            #region Botones Extra
            BXtra1.Text = _BotonExtra1.TextoMenu;
            BXtra1.ToolTipText = _BotonExtra1.ToolTip;
            BXtra1.Visible = _BotonExtra1.Visible;
            BXtra1.Image = _BotonExtra1.Imagen;

            BXtra2.Text = _BotonExtra2.TextoMenu;
            BXtra2.ToolTipText = _BotonExtra2.ToolTip;
            BXtra2.Visible = _BotonExtra2.Visible;
            BXtra2.Image = _BotonExtra2.Imagen;

            BXtra3.Text = _BotonExtra3.TextoMenu;
            BXtra3.ToolTipText = _BotonExtra3.ToolTip;
            BXtra3.Visible = _BotonExtra3.Visible;
            BXtra3.Image = _BotonExtra3.Imagen;

            BXtra4.Text = _BotonExtra4.TextoMenu;
            BXtra4.ToolTipText = _BotonExtra4.ToolTip;
            BXtra4.Visible = _BotonExtra4.Visible;
            BXtra4.Image = _BotonExtra4.Imagen;

            BXtra5.Text = _BotonExtra5.TextoMenu;
            BXtra5.ToolTipText = _BotonExtra5.ToolTip;
            BXtra5.Visible = _BotonExtra5.Visible;
            BXtra5.Image = _BotonExtra5.Imagen;
            #endregion

            #region Botones Edicion
            BAdd.Text = _BotonAgregar.TextoMenu;
            BAdd.ToolTipText = _BotonAgregar.ToolTip;
            BAdd.Visible = _BotonAgregar.Visible;
            BAdd.Image = _BotonAgregar.Imagen;

            BDel.Text = _BotonEliminar.TextoMenu;
            BDel.ToolTipText = _BotonEliminar.ToolTip;
            BDel.Visible = _BotonEliminar.Visible;
            BDel.Image = _BotonEliminar.Imagen;

            BMod.Text = _BotonModificar.TextoMenu;
            BMod.ToolTipText = _BotonModificar.ToolTip;
            BMod.Visible = _BotonModificar.Visible;
            BMod.Image = _BotonModificar.Imagen;
            #endregion

            // The separators are worked out again too, because the extra and edit options may have
            // been shown or hidden since the menu was built.
            if (_BotonExtra1.Visible || _BotonExtra2.Visible || _BotonExtra3.Visible || _BotonExtra4.Visible || _BotonExtra5.Visible) Sep1.Visible = true;
            else Sep1.Visible = false;
            if (_BotonAgregar.Visible || _BotonModificar.Visible || _BotonEliminar.Visible) Sep2.Visible = true;
            else Sep2.Visible = false;
        }

        #region Botones Extra
        /// <summary>
        /// Nothing is raised in design mode or while no handler is attached. Otherwise the indexes
        /// of every selected row are collected and passed on. The four handlers below do the same
        /// for their own extra option.
        /// </summary>
        private void BXtra1_Click(object sender, EventArgs e) {
            if (DesignMode == false && OnBotonExtra1 != null) {
                List<int> Rows = new List<int>();
                for (int i = 0; i < _grid.SelectedRows.Count; i++) Rows.Add(_grid.SelectedRows[i].Index);
                OnBotonExtra1(Rows);
            }
        }
        /// <summary>
        /// Same as BXtra1_Click, for the second extra option and OnBotonExtra2.
        /// </summary>
        private void BXtra2_Click(object sender, EventArgs e) {
            if (DesignMode == false && OnBotonExtra2 != null) {
                List<int> Rows = new List<int>();
                for (int i = 0; i < _grid.SelectedRows.Count; i++) Rows.Add(_grid.SelectedRows[i].Index);
                OnBotonExtra2(Rows);
            }
        }
        /// <summary>
        /// Same as BXtra1_Click, for the third extra option and OnBotonExtra3.
        /// </summary>
        private void BXtra3_Click(object sender, EventArgs e) {
            if (DesignMode == false && OnBotonExtra3 != null) {
                List<int> Rows = new List<int>();
                for (int i = 0; i < _grid.SelectedRows.Count; i++) Rows.Add(_grid.SelectedRows[i].Index);
                OnBotonExtra3(Rows);
            }
        }
        /// <summary>
        /// Same as BXtra1_Click, for the fourth extra option and OnBotonExtra4.
        /// </summary>
        private void BXtra4_Click(object sender, EventArgs e) {
            if (DesignMode == false && OnBotonExtra4 != null) {
                List<int> Rows = new List<int>();
                for (int i = 0; i < _grid.SelectedRows.Count; i++) Rows.Add(_grid.SelectedRows[i].Index);
                OnBotonExtra4(Rows);
            }
        }
        /// <summary>
        /// Same as BXtra1_Click, for the fifth extra option and OnBotonExtra5.
        /// </summary>
        private void BXtra5_Click(object sender, EventArgs e) {
            if (DesignMode == false && OnBotonExtra5 != null) {
                List<int> Rows = new List<int>();
                for (int i = 0; i < _grid.SelectedRows.Count; i++) Rows.Add(_grid.SelectedRows[i].Index);
                OnBotonExtra5(Rows);
            }
        }
        #endregion

        #region Botones Edicion
        /// <summary>
        /// Needs no selected row. With no OnAgregarAntes handler, OnAgregarDespues is raised
        /// straight away; with one, OnAgregarDespues is raised only when it returns true.
        /// </summary>
        private void BotonAgregar_Click(object sender, EventArgs e) {
            if (OnAgregarAntes != null) {
                if (OnAgregarAntes() == false) return;
            }
            if (OnAgregarDespues != null) OnAgregarDespues();
        }
        /// <summary>
        /// Only the first entry of SelectedRows is passed on, even when several rows are selected.
        /// With no selection the user gets a warning box and neither event is raised.
        /// </summary>
        private void BotonModificar_Click(object sender, EventArgs e) {
            if (_grid.SelectedRows.Count>0) {
                int Fila = _grid.SelectedRows[0].Index;
                if (OnModificarAntes != null) {
                    if (OnModificarAntes(Fila) == false) return;
                }
                if (OnModificarDespues != null) OnModificarDespues(Fila);
            } else MessageBox.Show("Selecciona al menos un registro", "Informacion Incompleta", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// Every selected row index goes to both events in one list, so a handler of
        /// OnEliminarAntes sees exactly the rows OnEliminarDespues will get. With no selection only
        /// the warning box is shown.
        /// </summary>
        private void BotonEliminar_Click(object sender, EventArgs e) {
            List<int> Rows = new List<int>();
            if (_grid.SelectedRows.Count > 0) {
                for (int i = 0; i < _grid.SelectedRows.Count; i++) Rows.Add(_grid.SelectedRows[i].Index);
                if (OnEliminarAntes != null) {
                    if (OnEliminarAntes(Rows) == false) return;
                }
                if (OnEliminarDespues != null) OnEliminarDespues(Rows);
            } else MessageBox.Show("Selecciona al menos un registro", "Informacion Incompleta", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        /// <summary>
        /// Index of the right-clicked column, set on each header right-click and reused by summary,
        /// search and marking. ClickedPosition is its position among the visible columns only,
        /// which is how the search and marking windows list them.
        /// </summary>
        int ClickedColumn; //Para guardar en que columna se hizo el click derecho.
        int ClickedPosition;
        /// <summary>
        /// Holds the row count the view had when DataSource was last set. SetRowCount compares the
        /// current count with it to choose the counter's style.
        /// </summary>
        int MaxRecord; // para Controlar el Numerito antes de la columna
        /// <summary>
        /// The header menu, built once by CreateMenu in the constructor and shown by GridClick.
        /// </summary>
        ContextMenuStrip MenuContextual;
        /// <summary>
        /// Holds the control's own ContextMenuStrip while the header menu is in use, so it can be
        /// put back later.
        /// </summary>
        ContextMenuStrip AuxContextMenu;
        //Submenus
        ToolStripMenuItem BXport;
        ToolStripMenuItem BMark;
        ToolStripMenuItem BSearch;
        ToolStripMenuItem BSummarize;
        ToolStripComboBox OpcSum;
        ToolStripMenuItem RefreshSum;
        ToolStripMenuItem BColumns;
        ToolStripMenuItem BFilter;
        ToolStripMenuItem BPrint;
        ToolStripSeparator Sep1;
        ToolStripMenuItem BXtra1;
        ToolStripMenuItem BXtra2;
        ToolStripMenuItem BXtra3;
        ToolStripMenuItem BXtra4;
        ToolStripMenuItem BXtra5;
        ToolStripSeparator Sep2;
        ToolStripMenuItem BAdd;
        ToolStripMenuItem BDel;
        ToolStripMenuItem BMod;

        /// <summary>
        /// Acts on right clicks only. It is reached directly from ColumnHeaderMouseClick and,
        /// through CeldaClick, for every other cell of the grid.
        /// </summary>
        private void GridClick(object sender, DataGridViewCellMouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                if (e.RowIndex == -1 && e.ColumnIndex > -1) {
                    // The control's own ContextMenuStrip is set aside so it does not open on top
                    // of the header menu. It is put back on the next right click outside the
                    // column headers; a second header click keeps the one already set aside.
                    if (ContextMenuStrip != null) AuxContextMenu = ContextMenuStrip;
                    ContextMenuStrip = null;
                    // ClickedPosition becomes the count of visible columns up to and including the
                    // clicked one, minus one. With column 0 hidden and columns 1 and 2 visible, a
                    // click on column 2 gives 1, while ClickedColumn is 2.
                    int ColIndex = -1, i = 0;
                    for (; i<=e.ColumnIndex; i++) if (_grid.Columns[i].Visible == true) ColIndex++;
                    ClickedPosition = ColIndex;
                    ClickedColumn = e.ColumnIndex;
                    // The header cell's full display rectangle, not cut at the grid's edge, places
                    // the menu near the header's right end: a header at X 100 that is 80 pixels
                    // wide opens the menu at X 176, ten pixels above the header's top.
                    System.Drawing.Rectangle R = _grid.GetCellDisplayRectangle(ClickedColumn, -1, false);
                    // The items are refreshed before the menu is shown, so the menu always
                    // reflects the current OpcionAH settings.
                    RefreshMenu();
                    MenuContextual.Show(_grid, R.X + R.Width - 4, R.Y - 10);
                } else {
                    // Any right click outside the column headers restores the set-aside menu, so
                    // the control's own context menu works again on cells.
                    if(AuxContextMenu!=null) ContextMenuStrip = AuxContextMenu;
                }
            }
        }
        /// <summary>
        /// .NET raises CellMouseClick for a column header too, Mono raises only ColumnHeaderMouseClick:
        /// the header menu comes from ColumnHeaderMouseClick alone, so it opens once on each runtime.
        /// </summary>
        private void CeldaClick(object sender, DataGridViewCellMouseEventArgs e) {
            // Clicks on row headers and on the top-left cell (column -1) pass through too; a right
            // click there reaches GridClick's else branch and restores the saved context menu.
            if (e.RowIndex != -1 || e.ColumnIndex == -1) GridClick(sender, e);
        }
        #endregion

        /// <summary>
        /// Raises nothing when the selection becomes empty, so a handler never receives an index
        /// for a row that does not exist.
        /// </summary>
        private void _grid_SelectionChanged(object sender, EventArgs e) {
            if (_grid.SelectedRows.Count > 0 && OnFilaSeleccionada != null) OnFilaSeleccionada(_grid.SelectedRows[0].Index);
        }

        #region Printing Routines

        /// <summary>
        /// Created in InitializeComponent, with its PrintPage event wired to PDoc_PrintPage.
        /// </summary>
        System.Drawing.Printing.PrintDocument PDoc;
        /// <summary>
        /// Pages are drawn by this GridPrinter. Replacing it through Printer changes how the next
        /// preview or print is laid out.
        /// </summary>
        GridPrinter _Printer = new GridPrinter();
        public GridPrinter Printer {
            get { return _Printer; }
            set { _Printer = value; }
        }

        /// <summary>
        /// Does nothing on a grid that has no columns; otherwise it opens ColumnSelector modally on
        /// the grid.
        /// </summary>
        private void BColumns_Click(object sender, EventArgs e) {
            if (FieldCount == 0) return;
            ColumnSelector CF = new ColumnSelector(_grid);
            CF.ShowDialog();
        }

        /// <summary>
        /// Para poder Sumarizar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BSummarize_Click(object sender, EventArgs e) {
            int Rc, i, Num;
            double Sum, val;
            // The combo box is reached by its menu position rather than through the OpcSum field.
            // Both refer to the same object as long as CreateMenu keeps its item order.
            ToolStripMenuItem MenuSuma = (ToolStripMenuItem)MenuContextual.Items[3];
            ToolStripComboBox Op = (ToolStripComboBox)MenuSuma.DropDownItems[0];
            switch (Op.SelectedIndex) {
                case 1://Suma
                    // Each operation first resets the header to the column's Name. Repeated runs
                    // then replace the earlier result instead of adding lines, and the header
                    // shows Name, not any earlier HeaderText.
                    _grid.Columns[ClickedColumn].HeaderText = _grid.Columns[ClickedColumn].Name;
                    Rc = _grid.Rows.Count;
                    Sum = 0;
                    for (i = 0; i < Rc; i++) {
                        DataGridViewCell CV = _grid[ClickedColumn, i];
                        // Null and DBNull cells are skipped, and other values are added only when
                        // IsNumeric can read them. In a culture with '.' as the decimal separator
                        // and two default decimals, the cells 1, "2.5" and "abc" give Suma:3.50.
                        if (CV.Value != null && CV.Value is DBNull == false)
                                if (IsNumeric(CV.Value, out val)) Sum += val;
                    }
                    // The "F" format prints fixed-point with the culture's default number of
                    // decimals. The \n puts the result on a second header line, which the header
                    // style's WrapMode True allows.
                    _grid.Columns[ClickedColumn].HeaderText = string.Format("{0}\nSuma:{1}", _grid.Columns[ClickedColumn].Name, Sum.ToString("F"));
                    break;
                case 2://Promedio
                    _grid.Columns[ClickedColumn].HeaderText = _grid.Columns[ClickedColumn].Name;
                    Rc = _grid.Rows.Count;
                    Sum = 0;
                    Num = 0;
                    for (i = 0; i < Rc; i++) {
                        DataGridViewCell CV = _grid[ClickedColumn, i];
                        if (CV.Value != null && CV.Value is DBNull == false)
                            if (IsNumeric(CV.Value, out val)) { Sum += val; Num++; }
                    }
                    // The divisor is the number of numeric cells, as Min and Max skip blank and
                    // non-numeric cells too: 10, 20 and an empty cell give 30 / 2 = 15.00. With no
                    // numeric cell the division is 0/0, and the header shows the culture's NaN text.
                    Sum /= Num;
                    _grid.Columns[ClickedColumn].HeaderText = string.Format("{0}\nProm:{1}", _grid.Columns[ClickedColumn].Name, Sum.ToString("F"));
                    break;
                case 3://Minimo
                    _grid.Columns[ClickedColumn].HeaderText = _grid.Columns[ClickedColumn].Name;
                    Rc = _grid.Rows.Count;
                    // NaN means that no number has been seen yet. The first readable value becomes
                    // the minimum, and a column with none gives "Min:?" instead of a number.
                    Sum = Double.NaN;
                    for (i = 0; i < Rc; i++) {
                        DataGridViewCell CV = _grid[ClickedColumn, i];
                        if (CV.Value != null && CV.Value is DBNull == false)
                            if (IsNumeric(CV.Value, out val))
                                if (Double.IsNaN(Sum)) Sum = val;
                                else { if (Sum > val) Sum = val; }
                    }
                    if (!Double.IsNaN(Sum)) _grid.Columns[ClickedColumn].HeaderText = string.Format("{0}\nMin:{1}", _grid.Columns[ClickedColumn].Name, Sum.ToString("F"));
                    else _grid.Columns[ClickedColumn].HeaderText = string.Format("{0}\nMin:?", _grid.Columns[ClickedColumn].Name);
                    break;
                case 4://Maximo
                    _grid.Columns[ClickedColumn].HeaderText = _grid.Columns[ClickedColumn].Name;
                    Rc = _grid.Rows.Count;
                    // Mirrors the minimum case with the comparison reversed: cells 4, 9 and 7 give
                    // Max:9.00, and a column with no readable number gives "Max:?".
                    Sum = Double.NaN;
                    for (i = 0; i < Rc; i++) {
                        DataGridViewCell CV = _grid[ClickedColumn, i];
                        if (CV.Value != null && CV.Value is DBNull == false)
                            if (IsNumeric(CV.Value, out val))
                            if (Double.IsNaN(Sum)) Sum = val;
                            else if (Sum < val) Sum = val;
                                    
                    }
                    if (!Double.IsNaN(Sum)) _grid.Columns[ClickedColumn].HeaderText = string.Format("{0}\nMax:{1}", _grid.Columns[ClickedColumn].Name, Sum.ToString("F"));
                    else _grid.Columns[ClickedColumn].HeaderText = string.Format("{0}\nMax:?",_grid.Columns[ClickedColumn].Name);
                    break;
                default:
                    // "Ninguna", or no choice at all (SelectedIndex -1), only restores the plain
                    // column name.
                    _grid.Columns[ClickedColumn].HeaderText = _grid.Columns[ClickedColumn].Name;
                    break;
            }
            // Mono neither grows the header row by itself when the header gains its second line, nor
            // counts the 2 pixels its painting takes off the text's room: the row is made tall enough.
            _grid.AutoResizeColumnHeadersHeight();
            _grid.ColumnHeadersHeight += 2;
        }

        #region Funciones de Ayuda
        /// <summary>
        /// Detecta si un objeto contiene un valor numerico, sea Entero o Decimal
        /// </summary>
        /// <param name="o"></param>
        /// <param name="Val"></param>
        /// <returns></returns>
        protected bool IsNumeric(Object o, out double Val) {
            // Tries integers first and decimals second, and Val holds the converted value when
            // true is returned. A boxed byte 5 is not long, int or short, but its text "5" parses
            // as an Int32 and gives 5. The text "True" fails both tests.
            if (IsInteger(o, out Val)) return true;
            else if (IsDecimal(o, out Val)) return true;
            else return false;
        }
        protected bool IsInteger(Object o, out double Val) {
            // Boxed long, int and short values are converted directly, with no text parsing.
            if (o is long) {
                Val = Convert.ToInt64(o);
                return true;
            } else if(o is int) {
                Val = Convert.ToInt32(o);
                return true;
            } else if (o is short) {
                Val = Convert.ToInt16(o);
                return true;
            } else {
                // Any other value is read through its text as an Int32. Text out of that range,
                // such as "3000000000", fails here and is left to IsDecimal.
                int i;
                if (Int32.TryParse(o.ToString(), out i)) {
                    Val = i;
                    return true;
                } else {
                    // On failure Val is set to Int32.MinValue, a value IsNumeric drops by going on
                    // to IsDecimal.
                    Val = Int32.MinValue;
                    return false;
                }
            }
        }
        protected bool IsDecimal(Object o, out double Val) {
            // Boxed decimal, float and double values are widened to double directly.
            if (o is decimal) {
                Val = Convert.ToDouble(o);
                return true;
            } else if (o is float) {
                Val = Convert.ToDouble(o);
                return true;
            } else if (o is double) {
                Val = Convert.ToDouble(o);
                return true;
            } else if (Double.TryParse(o.ToString(), out Val)) return true;
            else {
                // Val is NaN on failure, so no caller can take it for a number.
                Val = Double.NaN;
                return false;
            }
        }
        #endregion
        #region Searching Routines
        /// <summary>
        /// The search window is created once and then reused; later opens reset it through Reinicia
        /// with the current visible columns and clicked position.
        /// </summary>
        Buscador Searcher;
        private void BSearch_Click(object sender, EventArgs e) {
            int i, Total;
            List<string> Columnas = new List<string>();
            Total = FieldCount;
            // Only visible columns are offered, in grid column order. ClickedPosition counts
            // visible columns the same way, so it indexes this list.
            for (i = 0; i < Total; i++) if (_grid.Columns[i].Visible == true) Columnas.Add(_grid.Columns[i].Name);

            if (Searcher == null) Searcher = new Buscador(this, Columnas, ClickedPosition);
            else Searcher.Reinicia(this, Columnas, ClickedPosition);
            Searcher.ShowDialog();
        }

        /// <summary>
        /// Clears the selection, then scans from the top row for the first cell in column field
        /// that equals ToSearch (Ex true) or contains it (Ex false). The comparison upper-cases
        /// both sides, so case is ignored. The hit row is selected and its cell made current. With
        /// an empty or unknown column name, or no hit, it returns false and leaves nothing
        /// selected.
        /// </summary>
        public bool First(string field, string ToSearch, bool Ex) {
            int i, mTotal = RecordCount;
            UnSelect();
            if (field != null && field.Length > 0 && _grid.Columns.Contains(@field)) {
                string val;
                if (Ex) {
                    for (i = 0; i < mTotal; i++) {
                        // Null cells are skipped. A DBNull cell's text is empty, so it matches an
                        // empty ToSearch in contains mode.
                        if (_grid.Rows[i].Cells[field].Value == null) continue;
                        val = _grid.Rows[i].Cells[field].Value.ToString();
                        if (val.ToUpper().Equals(ToSearch.ToUpper())) {
                            _grid.Rows[i].Selected = true;
                            _grid.CurrentCell = _grid.Rows[i].Cells[field];
                            return true;
                        }
                    }
                } else {
                    for (i = 0; i < mTotal; i++) {
                        if (_grid.Rows[i].Cells[field].Value == null) continue;
                        val = _grid.Rows[i].Cells[field].Value.ToString();
                        if (val.ToUpper().Contains(ToSearch.ToUpper())) {
                            _grid.Rows[i].Selected = true;
                            _grid.CurrentCell = _grid.Rows[i].Cells[field];
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Resumes after the first selected row, or at row 0 when nothing is selected, since the
        /// failed index lookup is caught. The selection is cleared only when a later match is
        /// found. With matches in rows 2 and 7, First picks 2, Next picks 7, and another Next
        /// returns false with 7 still selected; the scan never wraps around.
        /// </summary>
        public bool Next(string field, string ToSearch, bool Ex) {

            int i, CurrentRow;
            int mTotal = RecordCount;
            try { CurrentRow = _grid.SelectedRows[0].Index; } catch (Exception) { CurrentRow = -1; }

            if (field != null && field.Length > 0 && _grid.Columns.Contains(@field)) {
                string val;
                if (Ex) {
                    for (i = CurrentRow + 1; i < mTotal; i++) {
                        if (_grid.Rows[i].Cells[field].Value == null) continue;
                        val = _grid.Rows[i].Cells[field].Value.ToString();
                        if (val.ToUpper().Equals(ToSearch.ToUpper())) {
                            UnSelect();
                            _grid.Rows[i].Selected = true;
                            _grid.CurrentCell = _grid.Rows[i].Cells[field];
                            return true;
                        }
                    }
                } else {
                    for (i = CurrentRow + 1; i < mTotal; i++) {
                        if (_grid.Rows[i].Cells[field].Value == null) continue;
                        val = _grid.Rows[i].Cells[field].Value.ToString();
                        if (val.ToUpper().Contains(ToSearch.ToUpper())) {
                            UnSelect();
                            _grid.Rows[i].Selected = true;
                            _grid.CurrentCell = _grid.Rows[i].Cells[field];
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Deselects every selected row, so a new hit ends up as the only highlighted row.
        /// </summary>
        private void UnSelect() {
            foreach (DataGridViewRow R in _grid.SelectedRows) R.Selected = false;
        }
        #endregion

        #region Marking Rout

        /// <summary>
        /// Builds three parallel lists over visible columns only: header text, grid column index
        /// and condition type, all at the same position.
        /// </summary>
        private void BMark_Click(object sender, EventArgs e) {
            List<string> ColsHeaders = new List<string>();
            List<TipoCondicion> ColsTypes = new List<TipoCondicion>();
            List<int> ColsIndexes = new List<int>();
            foreach(DataGridViewColumn DG in _grid.Columns) {
                if (DG.Visible == false) continue;
                ColsHeaders.Add(DG.HeaderText);
                ColsIndexes.Add(DG.Index);
                // Integer, floating, decimal, byte and boolean columns get numeric conditions.
                // Everything else, including dates and columns with no ValueType, gets text
                // conditions.
                if (DG.ValueType == Type.GetType("System.Int32") || DG.ValueType == Type.GetType("System.Int16") || DG.ValueType == Type.GetType("System.Int64") ||
                    DG.ValueType == Type.GetType("System.Single") || DG.ValueType == Type.GetType("System.Double") || DG.ValueType == Type.GetType("System.Decimal") ||
                    DG.ValueType == Type.GetType("System.Byte") || DG.ValueType == Type.GetType("System.Boolean")) {
                    ColsTypes.Add(TipoCondicion.Numerica);
                } else {
                    ColsTypes.Add(TipoCondicion.Texto);
                }
            }
            // The column positions Marcador works with count visible columns only, the same
            // numbering ClickedPosition uses; the rules it builds keep the column indexes.
            Marcador Mark = new Marcador(_GUIMarcados, ColsHeaders, ColsTypes, ClickedPosition);
            // The real column indexes travel with the dialog, so rules built on visible positions
            // can point at grid columns.
            Mark.IndicesColumnas = ColsIndexes;
            // Only an OK result replaces the local rules. Invalidate repaints the grid, so
            // CellPainting applies the new colours at once.
            if (Mark.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                _GUIMarcados = Mark.EditedMarks;
                _grid.Invalidate();
            }
        }

        /// <summary>
        /// Mecanismo para Cambiar el color acorde a las reglas impuestas
        /// Codigo tomado de:
        /// http://stackoverflow.com/questions/1857540/conditionally-format-cell-colors-in-a-datagridview-control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
            // Mono paints the top-left cell with the column-header style, not its own: the row
            // counter is drawn here in the font and colour SetRowCount gives it.
            if (e.RowIndex == -1 && e.ColumnIndex == -1 && _grid.TopLeftHeaderCell.Style.Font != null) {
                // The background is painted without content, so the default text for this cell is
                // not drawn under the counter.
                e.PaintBackground(e.ClipBounds, false);
                TextRenderer.DrawText(e.Graphics, _grid.TopLeftHeaderCell.Value as string, _grid.TopLeftHeaderCell.Style.Font, e.CellBounds,
                    _grid.TopLeftHeaderCell.Style.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                e.Handled = true;
                return;
            }
            // The rule lookup runs for every painted cell, headers included. For row -1, any
            // rule's cell lookup fails inside GetFormatFor's try block, so null comes back and the
            // else-if leaves header rows alone.
            CondicionMarcado FormatOut = GetFormatFor(e.RowIndex);

            if (FormatOut != null) {
                // Mono hands every row the row template's own style object: a row gets a copy of
                // its own before it is coloured, or its colours would reach every row.
                if (object.ReferenceEquals(_grid.Rows[e.RowIndex].DefaultCellStyle, _grid.RowTemplate.DefaultCellStyle))
                    _grid.Rows[e.RowIndex].DefaultCellStyle = new DataGridViewCellStyle(_grid.RowTemplate.DefaultCellStyle);
                // The rule's colours go on the row's DefaultCellStyle, which the row's cells
                // inherit unless a cell has a style of its own.
                _grid.Rows[e.RowIndex].DefaultCellStyle.BackColor = FormatOut.Fondo;
                _grid.Rows[e.RowIndex].DefaultCellStyle.ForeColor = FormatOut.Letra;
            } else if (e.RowIndex >= 0) {
                // A row that no rule matches (any more) has the grid's own colours again.
                _grid.Rows[e.RowIndex].DefaultCellStyle.BackColor = _grid.RowTemplate.DefaultCellStyle.BackColor;
                _grid.Rows[e.RowIndex].DefaultCellStyle.ForeColor = _grid.RowTemplate.DefaultCellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Locally created rules (_GUIMarcados) are checked before the global ones (Marcados), and
        /// the first rule that matches wins. Returns null when nothing matches, so painting gives
        /// the row the grid's own colours again. A match comes back as a new entry holding the
        /// colours the rule gives, a preset FormatoRegistro's included, so painting, export and
        /// print agree.
        /// </summary>
        private CondicionMarcado GetFormatFor(int RowIndex) {
            int i = 0;
            CondicionMarcado cm;
            Color Fon, Let;

            //Intenta Buscar en los locales
            while (i < _GUIMarcados.Count) {
                cm = _GUIMarcados[i];
                // Any exception while reading cells or applying the rule, such as a null
                // comparator cell or a column index past the end, only skips that rule and moves
                // on to the next one.
                try {
                    // The compared cell must hold a value. A comparator index of -1 means the
                    // rule's fixed value is used; any other index reads that column of the same
                    // row. A rule on column 2 with CampoComparador1 set to 4 compares the row's
                    // column 2 text with its column 4 text.
                    if (_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value != null) {
                        if (cm.Actuar(_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value.ToString(),
                        cm.CampoComparador1 == -1 ? cm.ValorComparacion1 : _grid.Rows[RowIndex].Cells[cm.CampoComparador1].Value.ToString(),
                        cm.CampoComparador2 == -1 ? cm.ValorComparacion2 : _grid.Rows[RowIndex].Cells[cm.CampoComparador2].Value.ToString(), out Fon, out Let)) {
                            // A fresh entry carries only the two colours, leaving the rule in the
                            // collection untouched by whatever the caller does with the result.
                            cm = new CondicionMarcado(); cm.Fondo = Fon; cm.Letra = Let;
                            return cm;
                        }
                    }
                } catch (Exception) { }
                i++;
            }
            i = 0;

            //Intenta Buscar en los Globales
            while (i < _Marcados.Count) {
                // Global rules from the Marcados property are reached only when no local rule
                // matched.
                cm = _Marcados[i];
                try {
                    if (_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value != null) {
                        if (cm.Actuar(_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value.ToString(),
                        cm.CampoComparador1 == -1 ? cm.ValorComparacion1 : _grid.Rows[RowIndex].Cells[cm.CampoComparador1].Value.ToString(),
                        cm.CampoComparador2 == -1 ? cm.ValorComparacion2 : _grid.Rows[RowIndex].Cells[cm.CampoComparador2].Value.ToString(), out Fon, out Let)) {
                            cm = new CondicionMarcado(); cm.Fondo = Fon; cm.Letra = Let;
                            return cm;
                        }
                    }
                } catch (Exception) { }
                i++;
            }

            return null;
        }

        /// <summary>
        /// With NullValues true this is the one-argument lookup. With false, a row that no rule
        /// matches gets DefFormat, white background and black text, so the export and print lists
        /// hold an entry for every row.
        /// </summary>
        private CondicionMarcado GetFormatFor(int RowIndex, bool NullValues) {
            if (NullValues)
                return GetFormatFor(RowIndex);
            else {
                int i = 0;
                CondicionMarcado cm;
                Color Fon, Let;

                //Intenta Buscar en los locales
                while (i < _GUIMarcados.Count) {
                    cm = _GUIMarcados[i];
                    try {
                        if (_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value != null) {
                            if (cm.Actuar(_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value.ToString(),
                            cm.CampoComparador1 == -1 ? cm.ValorComparacion1 : _grid.Rows[RowIndex].Cells[cm.CampoComparador1].Value.ToString(),
                            cm.CampoComparador2 == -1 ? cm.ValorComparacion2 : _grid.Rows[RowIndex].Cells[cm.CampoComparador2].Value.ToString(), out Fon, out Let)) {
                                cm = new CondicionMarcado(); cm.Fondo = Fon; cm.Letra = Let;
                                return cm;
                            }
                        }
                    } catch (Exception) { }
                    i++;
                }
                i = 0;

                //Intenta Buscar en los Globales
                while (i < _Marcados.Count) {
                    cm = _Marcados[i];
                    try {
                        if (_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value != null) {
                            if (cm.Actuar(_grid.Rows[RowIndex].Cells[cm.CampoAComparar].Value.ToString(),
                            cm.CampoComparador1 == -1 ? cm.ValorComparacion1 : _grid.Rows[RowIndex].Cells[cm.CampoComparador1].Value.ToString(),
                            cm.CampoComparador2 == -1 ? cm.ValorComparacion2 : _grid.Rows[RowIndex].Cells[cm.CampoComparador2].Value.ToString(), out Fon, out Let)) {
                                cm = new CondicionMarcado(); cm.Fondo = Fon; cm.Letra = Let;
                                return cm;
                            }
                        }
                    } catch (Exception) { }
                    i++;
                }

                // DefFormat is created on first need, and the same object is returned for every
                // unmatched row.
                if (DefFormat == null) {
                    DefFormat = new CondicionMarcado(); DefFormat.Fondo = Color.White; DefFormat.Letra = Color.Black;
                }
                return DefFormat;
            }
        }
        #endregion
        
        #region Colección de Marcas
        /// <summary>
        /// _Marcados holds the global rules exposed through Marcados. _GUIMarcados holds the local
        /// rules edited in the Marcador dialog, which GetFormatFor checks first.
        /// </summary>
        ColeccionCondicionesMarcado _Marcados = new ColeccionCondicionesMarcado();
        ColeccionCondicionesMarcado _GUIMarcados = new ColeccionCondicionesMarcado();
        CondicionMarcado DefFormat;

        /// <summary>
        /// Content serialization makes the designer write the collection's entries into the form's
        /// code rather than assign a new collection object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        TypeConverter(typeof(ConvertidorColeccionCondicionesMarcado))]
        public ColeccionCondicionesMarcado Marcados {
            get { return _Marcados; }
            set { _Marcados = value; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Antes de Cambiar el Valor se almacena la EnUso o no
        /// </summary>
        GridViewExtensions.FilterPosition Lpos;
        /// <summary>
        /// Alterna el visibilidad del control de filtados
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BFilter_Click(object sender, EventArgs e) {
            // A visible filter position is remembered in Lpos and the filters hidden. From Off,
            // the remembered position is restored, or Top when none is remembered. Starting at
            // Bottom, one click gives Off with Lpos Bottom, and the next gives Bottom again.
            if (!(FilterBoxPosition == GridViewExtensions.FilterPosition.Off)) {
                Lpos = FilterBoxPosition;
                FilterBoxPosition = GridViewExtensions.FilterPosition.Off;
            } else {
                if (!(Lpos == GridViewExtensions.FilterPosition.Off)) FilterBoxPosition = Lpos;
                else FilterBoxPosition = GridViewExtensions.FilterPosition.Top;
            }
        }

        /// <summary>
        /// InitializeComponent must run first, since RepositionGrid and CreateMenu use the grid and
        /// extender it creates.
        /// </summary>
        public SmartGrid() {
            InitializeComponent();
            RepositionGrid();
            CreateMenu();
            // Automatic header height lets the second line added by a column summary show.
            _grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _grid.CellMouseClick += new DataGridViewCellMouseEventHandler(this.CeldaClick);
            _grid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.GridClick);
            // Lpos starts as Off, so the first toggle from hidden filters shows them at Top.
            Lpos = GridViewExtensions.FilterPosition.Off;
        }
        /// <summary>
        /// Writes the current row count into the top-left cell. It is plain black when it equals
        /// MaxRecord and bold red otherwise, so binding 50 rows and filtering down to 12 shows a
        /// red "12". Without a data source the cell is left as it is.
        /// </summary>
        private void SetRowCount() {
            if(_grid.DataSource!=null) {
                int i = _grid.RowCount;
                _grid.TopLeftHeaderCell.Value = i.ToString();
                if (i == MaxRecord) {
                    // Setting a font here is what lets CellPainting's check draw the counter
                    // itself.
                    _grid.TopLeftHeaderCell.Style.Font = new Font("Calibri", 9, FontStyle.Regular);
                    _grid.TopLeftHeaderCell.Style.ForeColor = Color.Black;
                } else {
                    _grid.TopLeftHeaderCell.Style.Font = new Font("Calibri", 9, FontStyle.Bold);
                    _grid.TopLeftHeaderCell.Style.ForeColor = Color.Red;
                }
            }
        }

        [Description("The IBindingListView which should be initially displayed.")]
        [Browsable(true)]
        [DefaultValue(null)]
        public object DataSource {
            // Returns the bound source only when it is an IBindingListView; any other bound object
            // reads as null.
            get { return _grid.DataSource as IBindingListView; }
            set {
                IBindingListView val = null;

                // A DataSet binds the default view of its first table. A DataSet with no tables
                // binds null, leaving the grid empty and the counter at zero.
                if (value is DataSet) {
                    DataSet ds = (DataSet)value;
                    if (ds.Tables.Count > 0) val = ds.Tables[0].DefaultView;
                } else if (value is DataTable) {
                    DataTable dtbl = (DataTable)value;
                    val = dtbl.DefaultView;
                } else if (value != null) {
                    // Any other non-null value must itself be an IBindingListView. If it is not,
                    // the grid is unbound and the setter returns at once, leaving MaxRecord and
                    // the counter as they were and skipping the extender's BeginInit/EndInit.
                    val = value as IBindingListView;
                    if (val == null) {
                        _grid.DataSource = null;
                        return;
                    }
                }
                // The grid is bound between the extender's BeginInit and EndInit calls.
                _extender.BeginInit();
                _grid.DataSource = val;
                _extender.EndInit();
                // The count the view has right after binding becomes the reference, so any later
                // change from filtering shows in red.
                MaxRecord = val == null ? 0 : val.Count;
                SetRowCount();
            }
        }

        #region Extender
        #region Propiedades
        /// <summary>
        /// Determina si la vista se refresca automaticamente, cuando se cambia algun filtro en el control
        /// </summary>
        [Description("Determina si la vista se refresca automaticamente, cuando se cambia algun filtro en el control"), Browsable(true), DefaultValue(RefreshMode.OnInput)]
        public RefreshMode AutoRefreshMode {
            // These properties keep no state in SmartGrid; each reads and writes the extender
            // directly.
            get { return _extender.AutoRefreshMode; }
            set { _extender.AutoRefreshMode = value; }
        }
        /// <summary>
        /// Determina si los filtros son mantenidos cuando se cambia de tabla
        /// </summary>
        [DefaultValue(false), Browsable(true), Description("Determina si los filtros son mantenidos cuando se cambia de tabla")]
        public bool KeepFilters {
            get { return _extender.KeepFilters; }
            set { _extender.KeepFilters = value; }
        }
        [Browsable(false)]
        public DataGridView EmbeddedDataGridView { get { return _grid; } }
        [Description("Determina la posicion de los controles de filtrado"), Browsable(true), DefaultValue(FilterPosition.Top)]
        public FilterPosition FilterBoxPosition {
            get { return _extender.FilterBoxPosition; }
            set {
                // Changing the position moves and resizes the grid at once, since the filter boxes
                // take room above or below it.
                _extender.FilterBoxPosition = value;
                RepositionGrid();
            }
        }
        [Description("Cadena de texto que se pondra en la etiqueta de la parte superior"), Browsable(true), DefaultValue("Filter")]
        public string FilterText {
            get { return _extender.FilterText; }
            set {
                _extender.FilterText = value;
            }
        }
        [Description("Instancia del objeto usado para la creacion de filtros"), Browsable(true), DefaultValue(null)]
        public IGridFilterFactory FilterFactory {
            get { return _extender.FilterFactory; }
            set { _extender.FilterFactory = value; }
        }
        [Description("Valor que dice si sera visible la etiqueta superior del control"), Browsable(true), DefaultValue(true)]
        public bool FilterTextVisible {
            get { return _extender.FilterTextVisible; }
            set { _extender.FilterTextVisible = value; }
        }
        [Description("Operador de combinacion de filtros..."), Browsable(true), DefaultValue(LogicalOperators.And)]
        public LogicalOperators Operator {
            get { return _extender.Operator; }
            set { _extender.Operator = value; }
        }
        [Description("Specifies what information is shown to the user if an error in the builded filter criterias occurs."), Browsable(true), DefaultValue(FilterErrorModes.General)]
        public FilterErrorModes MessageErrorMode {
            get { return _extender.MessageErrorMode; }
            set { _extender.MessageErrorMode = value; }
        }
        [Description("Specifies what information is printed to the console if an error in the builded filter criterias occurs."), Browsable(true), DefaultValue(FilterErrorModes.Off)]
        public FilterErrorModes ConsoleErrorMode {
            get { return _extender.ConsoleErrorMode; }
            set { _extender.ConsoleErrorMode = value; }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StringDictionary BaseFilters { get { return _extender.BaseFilters; } }
        [Description("Operator which should be used to combine the base filter with the automatically created filters."), Browsable(true), DefaultValue(LogicalOperators.And)]
        public LogicalOperators BaseFilterOperator {
            get { return _extender.BaseFilterOperator; }
            set { _extender.BaseFilterOperator = value; }
        }
        /// <summary>
        /// Gets or sets whether base filters should be used when refreshing the filter criteria.
        /// </summary>
        [Browsable(true), DefaultValue(true), Description("Gets or sets whether base filters should be used when refreshing the filter criteria.")]
        public bool BaseFilterEnabled {
            get { return _extender.BaseFilterEnabled; }
            set { _extender.BaseFilterEnabled = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CurrentTableBaseFilter {
            get { return _extender.CurrentTableBaseFilter; }
            set { _extender.CurrentTableBaseFilter = value; }
        }
        #endregion

        #region Propiedades Agregadas
        /// <summary>
        /// These methods pass straight through to the extender's filter methods.
        /// </summary>
        public GridFilterCollection GetGridFilters() {
            return _extender.GetGridFilters();
        }
        public void ClearFilters() {
            _extender.ClearFilters();
        }
        public string[] GetFilters() {
            return _extender.GetFilters();
        }
        public void SetFilters(string[] filters) {
            _extender.SetFilters(filters);
        }
        public void RefreshFilters() {
            _extender.RefreshFilters();
        }
        #endregion

        #endregion
        #region Adaptacion del Viejo Grid
        /// <summary>
        /// Fits the grid to the room the filter boxes leave. With Top, a control 376 pixels high
        /// and a filter area needing 23 puts the grid at 24 with height 351. With Bottom the grid
        /// starts at 0 and loses that room at the foot. With Off it fills the control.
        /// </summary>
        private void RepositionGrid() {
            int Arriba = _grid.Top;
            int Alto = _grid.Height;
                // Any position other than these three keeps the grid's current top and height.
                switch (_extender.FilterBoxPosition) {
                    case FilterPosition.Off:
                        Arriba = 0;
                        Alto = this.Height;
                        break;
                    case FilterPosition.Top:
                        Arriba = _extender.NeededControlHeight + 1;
                        Alto = this.Height - Arriba - 1;
                        break;
                    case FilterPosition.Bottom:
                        Arriba = 0;
                        Alto = this.Height - _extender.NeededControlHeight - 1;
                        break;
                }
            // Whatever the position, the grid always spans the control's full width.
            _grid.SetBounds(0, Arriba, this.Width, Alto, BoundsSpecified.All);
        }
        /// <summary>
        /// Handle events of the extender
        /// </summary>
        #region DataGridFilterExtender Routines
        /// <summary>
        /// Cuando la vista es refrescada en base a los filtros
        /// </summary>
        public event EventHandler AfterFiltersChanged;
        public event EventHandler BeforeFiltersChanging;
        public event GridFilterEventHandler GridFilterBound;
        public event GridFilterEventHandler GridFilterUnbound;
        /// <summary>
        /// Una vez que se a actualizado los filtros
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAfterFiltersChanged(object sender, EventArgs e) {
            // This calls the protected overload that takes only EventArgs, not itself, and raises
            // the public event first. The counter is then updated and the grid repainted, so the
            // counter and rule colours follow the filtered rows.
            OnAfterFiltersChanged(e);
            SetRowCount();
            _grid.Refresh();
        }
        /// <summary>
        /// Antes de Actualiazar los filtros
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBeforeFiltersChanging(object sender, EventArgs e) {
            // Relays the extender's event through the protected raiser, with this control as
            // sender.
            OnBeforeFiltersChanging(e);
        }
        /// <summary>
        /// Filtro Conectado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridFilterBound(object sender, GridFilterEventArgs e) {
            // Relays each filter bound by the extender to subscribers of GridFilterBound.
            OnGridFilterBound(e);
        }
        /// <summary>
        /// Filtro desconectado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridFilterUnbound(object sender, GridFilterEventArgs e) {
            // Relays each filter unbound by the extender to subscribers of GridFilterUnbound.
            OnGridFilterUnbound(e);
        }
        #endregion

        #region Control Grid Events
        /// <summary>
        /// Handle events of the data gridview control.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e) {
            // Re-raises the grid's input as the UserControl's own event, so subscribers to
            // SmartGrid's mouse and key events get the grid's input. The arguments are passed on
            // unchanged, so mouse positions stay relative to the grid.
            base.OnMouseDown(e);
        }
        private void OnMouseEnter(object sender, EventArgs e) {
            base.OnMouseEnter(e);
        }
        private void OnMouseHover(object sender, EventArgs e) {
            base.OnMouseHover(e);
        }
        private void OnMouseLeave(object sender, EventArgs e) {
            base.OnMouseLeave(e);
        }
        private void OnMouseMove(object sender, MouseEventArgs e) {
            base.OnMouseMove(e);
        }
        private void OnMouseUp(object sender, MouseEventArgs e) {
            base.OnMouseUp(e);
        }
        private void OnKeyDown(object sender, KeyEventArgs e) {
            base.OnKeyDown(e);
        }
        private void OnKeyPress(object sender, KeyPressEventArgs e) {
            base.OnKeyPress(e);
        }
        private void OnKeyUp(object sender, KeyEventArgs e) {
            base.OnKeyUp(e);
        }
        private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            base.OnPreviewKeyDown(e);
        }
        private void OnDoubleClick(object sender, EventArgs e) {
            base.OnDoubleClick(e);
        }
        #endregion

        /// <summary>
        /// Subscribers receive this SmartGrid as sender, not the extender.
        /// </summary>
        protected virtual void OnBeforeFiltersChanging(EventArgs e) {
            if (BeforeFiltersChanging != null) {
                BeforeFiltersChanging(this, e);
            }
        }
        protected virtual void OnAfterFiltersChanged(EventArgs e) {
            if (AfterFiltersChanged != null) {
                AfterFiltersChanged(this, e);
            }
        }
        protected virtual void OnGridFilterBound(GridFilterEventArgs e) {
            if (GridFilterBound != null) GridFilterBound(this, e);
        }
        protected virtual void OnGridFilterUnbound(GridFilterEventArgs e) {
            if (GridFilterUnbound != null) GridFilterUnbound(this, e);
        }
        /// <summary>
        /// Refits the grid after each resize so it keeps filling the room the filter boxes leave.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            RepositionGrid();
        }
        #endregion


        /// <summary>
        /// Exporta la informacion a un archivo Excel o Txt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BXport_Click(object sender, EventArgs e) {
            SaveFileDialog ExcelFile = new SaveFileDialog();
            // The row count is read before the dialog, and one colour entry per counted row is
            // built after it.
            int Records = RecordCount;
            List<CondicionMarcado> Ms;
            Exporter XPTR = null;
            ExcelFile.AddExtension = true;
            ExcelFile.FileName = "";
            ExcelFile.Filter = "Archivo de Excel|*.xls|"
                             + "Archivo separado por Comas|*.csv|"
                             + "Pagina Web|*.html|"
                             + "Archivo Separado por Tabulaciones|*.txt";
            ExcelFile.FilterIndex = 0;
            ExcelFile.OverwritePrompt = true;
            ExcelFile.Title = "Ruta y Nombre de Archivo a Exportar Informacion";
            ExcelFile.SupportMultiDottedExtensions = true;
            if (ExcelFile.ShowDialog() == DialogResult.OK) {
                // Only Excel and HTML files get per-row colours: one entry per row, the matched
                // rule's colours or white on black.
                if (ExcelFile.FileName.EndsWith(".xls", StringComparison.CurrentCultureIgnoreCase)
                    || ExcelFile.FileName.EndsWith(".html", StringComparison.CurrentCultureIgnoreCase)) {
                    Ms = new List<CondicionMarcado>();
                    for (int i = 0; i < Records; i++) Ms.Add(GetFormatFor(i, false));
                    XPTR = new Exporter(_grid, ExcelFile.FileName, Ms);
                } else XPTR = new Exporter(_grid, ExcelFile.FileName);
                XPTR.GridLines = GridLines;
                XPTR.ShowDialog();
                // Process.Start with a file name opens the file in the program the system
                // associates with its extension.
                if (OpenAfterXport) Process.Start(ExcelFile.FileName);
            }
            // XPTR is non-null only when the save dialog returned OK, so a cancelled export
            // disposes nothing.
            if (XPTR != null) XPTR.Dispose();
        }

        /// <summary>
        /// The preview opens only after the print dialog is confirmed. It fills the primary
        /// screen's working area at 150% zoom, and its own print button prints with the settings
        /// just chosen.
        /// </summary>
        private void BPrint_Click(object sender, EventArgs e) {
            if (SetupThePrinting()) {
                PrintPreviewDialog PpD = new PrintPreviewDialog();
                PpD.Document = PDoc;
                PpD.DesktopLocation = new Point(0, 0);
                PpD.DesktopBounds = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                PpD.PrintPreviewControl.Zoom = 1.5;
                PpD.ShowDialog();
                PpD.Dispose();
            }
        }

        private void PDoc_PrintPage(object sender, PrintPageEventArgs e) {
            // DrawDataGridView's result decides whether the PrintDocument raises PrintPage again
            // for another page.
            bool HasMorePages = Printer.DrawDataGridView(e.Graphics);
            if (HasMorePages)
                e.HasMorePages = true;
        }

        /// <summary>
        /// Returns false when the print dialog is cancelled, and then changes nothing. Page ranges,
        /// selection and print-to-file are all switched off, so the whole grid is always printed.
        /// </summary>
        private bool SetupThePrinting() {
            PrintDialog PD = new PrintDialog();

            PD.AllowCurrentPage = false;
            PD.AllowPrintToFile = false;
            PD.AllowSelection = false;
            PD.AllowSomePages = false;
            PD.PrintToFile = false;
            PD.ShowHelp = false;
            PD.ShowNetwork = false;

            if (PD.ShowDialog() != DialogResult.OK) return false;

            PDoc.DocumentName = "Grid Printing";
            PDoc.PrinterSettings = PD.PrinterSettings;
            PDoc.DefaultPageSettings = PD.PrinterSettings.DefaultPageSettings;
            // Margins are in hundredths of an inch, so 40 on each side is 0.4 inch.
            PDoc.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);

            // The printer is set up with the grid and document first. Row colours are handed over
            // only when some rule exists, as one entry per grid row.
            Printer.InitializeForPrint(_grid, PDoc);
            if ((Marcados!=null && Marcados.Count>0) || (_GUIMarcados!=null && _GUIMarcados.Count>0)) {
                int Num = _grid.Rows.Count;
                List<CondicionMarcado> Ms = new List<CondicionMarcado>();
                for (int i = 0; i < Num; i++) Ms.Add(GetFormatFor(i, false));
                Printer.SetFormatColors(Ms);
            }
            return true;
        }
        #region Menu Rutines
        #region Export
        #endregion
        #endregion
        #region Adicional
        /// <summary>
        /// Both counts read 0 while the grid has not been created yet.
        /// </summary>
        public int RecordCount { get { return _grid == null ? 0 : _grid.Rows.Count; } }
        public int FieldCount { get { return _grid == null ? 0 : _grid.Columns.Count; } }
        #endregion
    }
}
