/*
 * Edits a list of conditional-format rules for a grid inside a modal form. The constructor copies
 * the given rules into a working collection, fills the column, compare-with and format lists, and
 * shows the rules. Picking a rule loads it into the editor controls. Lee builds a new rule from
 * those controls, and Agregar, Modificar and Eliminar change the copy and redraw the list. Columns
 * are picked by their position in the given lists, but rules store grid column indexes, and Indice
 * and Posicion convert between the two through IndicesColumnas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Ventana de Formato Condicional: agrega, modifica y elimina reglas de marcado sobre una copia
    /// de las reglas recibidas; al Aceptar la copia queda en EditedMarks. Las columnas se eligen por
    /// su posicion en la lista recibida y cada regla guarda el indice de la columna en la rejilla.
    /// </summary>
    public class Marcador : Form
    {
        private ListBox LReglas;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private ComboBox CBColumna;
        private ComboBox CBComparador;
        private ComboBox CBCampo1;
        private TextBox TValor1;
        private ComboBox CBCampo2;
        private TextBox TValor2;
        private ComboBox CBFormato;
        private Panel PFondo;
        private Panel PLetra;
        private Button BAgregar;
        private Button BModificar;
        private Button BEliminar;
        private Button BAceptar;
        private Button BCancelar;

        /// <summary>
        /// Working copy that all edits change. EditedMarks returns this same object, so the caller
        /// reads it after the form closes.
        /// </summary>
        private ColeccionCondicionesMarcado Reglas = new ColeccionCondicionesMarcado();
        /// <summary>
        /// Column names by position. Tipos and _IndicesColumnas must follow the same order and have
        /// the same length.
        /// </summary>
        private List<string> Columnas;
        private List<TipoCondicion> Tipos;
        /// <summary>
        /// Maps a list position to a grid column index. When it is null, the position and the index
        /// are the same number.
        /// </summary>
        private List<int> _IndicesColumnas;

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.LReglas = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.CBColumna = new System.Windows.Forms.ComboBox();
            this.CBComparador = new System.Windows.Forms.ComboBox();
            this.CBCampo1 = new System.Windows.Forms.ComboBox();
            this.TValor1 = new System.Windows.Forms.TextBox();
            this.CBCampo2 = new System.Windows.Forms.ComboBox();
            this.TValor2 = new System.Windows.Forms.TextBox();
            this.CBFormato = new System.Windows.Forms.ComboBox();
            this.PFondo = new System.Windows.Forms.Panel();
            this.PLetra = new System.Windows.Forms.Panel();
            this.BAgregar = new System.Windows.Forms.Button();
            this.BModificar = new System.Windows.Forms.Button();
            this.BEliminar = new System.Windows.Forms.Button();
            this.BAceptar = new System.Windows.Forms.Button();
            this.BCancelar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LReglas
            // 
            this.LReglas.Location = new System.Drawing.Point(12, 12);
            this.LReglas.Name = "LReglas";
            this.LReglas.Size = new System.Drawing.Size(520, 108);
            this.LReglas.TabIndex = 0;
            this.LReglas.SelectedIndexChanged += new System.EventHandler(this.LReglas_SelectedIndexChanged);
            // 
            // labels
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 133);
            this.label1.Text = "Columna:";
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 160);
            this.label2.Text = "Condicion:";
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 187);
            this.label3.Text = "Comparar con:";
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 214);
            this.label4.Text = "Y (Entre):";
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 241);
            this.label5.Text = "Formato:";
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(290, 241);
            this.label6.Text = "Fondo:";
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(400, 241);
            this.label7.Text = "Letra:";
            // 
            // CBColumna
            // 
            this.CBColumna.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBColumna.Location = new System.Drawing.Point(100, 130);
            this.CBColumna.Name = "CBColumna";
            this.CBColumna.Size = new System.Drawing.Size(180, 21);
            this.CBColumna.TabIndex = 1;
            this.CBColumna.SelectedIndexChanged += new System.EventHandler(this.CBColumna_SelectedIndexChanged);
            // 
            // CBComparador
            // 
            this.CBComparador.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBComparador.Location = new System.Drawing.Point(100, 157);
            this.CBComparador.Name = "CBComparador";
            this.CBComparador.Size = new System.Drawing.Size(180, 21);
            this.CBComparador.TabIndex = 2;
            // 
            // CBCampo1
            // 
            this.CBCampo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBCampo1.Location = new System.Drawing.Point(100, 184);
            this.CBCampo1.Name = "CBCampo1";
            this.CBCampo1.Size = new System.Drawing.Size(180, 21);
            this.CBCampo1.TabIndex = 3;
            // 
            // TValor1
            // 
            this.TValor1.Location = new System.Drawing.Point(290, 184);
            this.TValor1.Name = "TValor1";
            this.TValor1.Size = new System.Drawing.Size(242, 20);
            this.TValor1.TabIndex = 4;
            // 
            // CBCampo2
            // 
            this.CBCampo2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBCampo2.Location = new System.Drawing.Point(100, 211);
            this.CBCampo2.Name = "CBCampo2";
            this.CBCampo2.Size = new System.Drawing.Size(180, 21);
            this.CBCampo2.TabIndex = 5;
            // 
            // TValor2
            // 
            this.TValor2.Location = new System.Drawing.Point(290, 211);
            this.TValor2.Name = "TValor2";
            this.TValor2.Size = new System.Drawing.Size(242, 20);
            this.TValor2.TabIndex = 6;
            // 
            // CBFormato
            // 
            this.CBFormato.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBFormato.Location = new System.Drawing.Point(100, 238);
            this.CBFormato.Name = "CBFormato";
            this.CBFormato.Size = new System.Drawing.Size(180, 21);
            this.CBFormato.TabIndex = 7;
            // 
            // PFondo
            // 
            this.PFondo.BackColor = System.Drawing.Color.White;
            this.PFondo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PFondo.Location = new System.Drawing.Point(340, 238);
            this.PFondo.Name = "PFondo";
            this.PFondo.Size = new System.Drawing.Size(50, 21);
            this.PFondo.Click += new System.EventHandler(this.PColor_Click);
            // 
            // PLetra
            // 
            this.PLetra.BackColor = System.Drawing.Color.Black;
            this.PLetra.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PLetra.Location = new System.Drawing.Point(440, 238);
            this.PLetra.Name = "PLetra";
            this.PLetra.Size = new System.Drawing.Size(50, 21);
            this.PLetra.Click += new System.EventHandler(this.PColor_Click);
            // 
            // BAgregar
            // 
            this.BAgregar.Location = new System.Drawing.Point(12, 272);
            this.BAgregar.Name = "BAgregar";
            this.BAgregar.Size = new System.Drawing.Size(80, 26);
            this.BAgregar.TabIndex = 8;
            this.BAgregar.Text = "Agregar";
            this.BAgregar.UseVisualStyleBackColor = true;
            this.BAgregar.Click += new System.EventHandler(this.BAgregar_Click);
            // 
            // BModificar
            // 
            this.BModificar.Location = new System.Drawing.Point(98, 272);
            this.BModificar.Name = "BModificar";
            this.BModificar.Size = new System.Drawing.Size(80, 26);
            this.BModificar.TabIndex = 9;
            this.BModificar.Text = "Modificar";
            this.BModificar.UseVisualStyleBackColor = true;
            this.BModificar.Click += new System.EventHandler(this.BModificar_Click);
            // 
            // BEliminar
            // 
            this.BEliminar.Location = new System.Drawing.Point(184, 272);
            this.BEliminar.Name = "BEliminar";
            this.BEliminar.Size = new System.Drawing.Size(80, 26);
            this.BEliminar.TabIndex = 10;
            this.BEliminar.Text = "Eliminar";
            this.BEliminar.UseVisualStyleBackColor = true;
            this.BEliminar.Click += new System.EventHandler(this.BEliminar_Click);
            // 
            // BAceptar
            // 
            this.BAceptar.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BAceptar.Location = new System.Drawing.Point(366, 272);
            this.BAceptar.Name = "BAceptar";
            this.BAceptar.Size = new System.Drawing.Size(80, 26);
            this.BAceptar.TabIndex = 11;
            this.BAceptar.Text = "Aceptar";
            this.BAceptar.UseVisualStyleBackColor = true;
            // 
            // BCancelar
            // 
            this.BCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BCancelar.Location = new System.Drawing.Point(452, 272);
            this.BCancelar.Name = "BCancelar";
            this.BCancelar.Size = new System.Drawing.Size(80, 26);
            this.BCancelar.TabIndex = 12;
            this.BCancelar.Text = "Cancelar";
            this.BCancelar.UseVisualStyleBackColor = true;
            // 
            // Marcador
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BCancelar;
            this.ClientSize = new System.Drawing.Size(544, 310);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.LReglas, this.label1, this.label2, this.label3, this.label4, this.label5, this.label6, this.label7,
                this.CBColumna, this.CBComparador, this.CBCampo1, this.TValor1, this.CBCampo2, this.TValor2,
                this.CBFormato, this.PFondo, this.PLetra, this.BAgregar, this.BModificar, this.BEliminar,
                this.BAceptar, this.BCancelar});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Marcador";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Formato Condicional";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Copia las reglas recibidas; columnas y tipos van en el mismo orden, y seleccionada es la
        /// posicion de la columna que se propone.
        /// </summary>
        public Marcador(ColeccionCondicionesMarcado marcas, List<string> columnas, List<TipoCondicion> tipos, int seleccionada)
        {
            // The controls have to exist before the constructor fills them.
            InitializeComponent();
            Reglas.AddRange(marcas);
            Columnas = columnas;
            Tipos = tipos;
            // "(Valor Fijo)" takes item 0 in both compare-with lists, so column position p is item
            // p + 1 there. For example, the column at position 2 is item 3.
            CBCampo1.Items.Add("(Valor Fijo)");
            CBCampo2.Items.Add("(Valor Fijo)");
            foreach (string Col in columnas)
            {
                CBColumna.Items.Add(Col);
                CBCampo1.Items.Add(Col);
                CBCampo2.Items.Add(Col);
            }
            CBCampo1.SelectedIndex = 0;
            CBCampo2.SelectedIndex = 0;
            // The selected index is cast straight to Formato, here and when a rule is loaded, so
            // item order has to match the enum's values.
            CBFormato.Items.AddRange(Enum.GetNames(typeof(Formato)));
            CBFormato.SelectedIndex = 0;
            // Setting the index fires CBColumna_SelectedIndexChanged, which fills the comparators.
            // An out-of-range value leaves no column selected and the comparator list empty, and
            // then Lee returns null.
            if (seleccionada >= 0 && seleccionada < CBColumna.Items.Count) CBColumna.SelectedIndex = seleccionada;
            Lista();
        }

        /// <summary>
        /// Indice en la rejilla de cada columna de la lista; sin el, la posicion es el indice.
        /// </summary>
        public List<int> IndicesColumnas
        {
            get { return _IndicesColumnas; }
            set { _IndicesColumnas = value; }
        }

        /// <summary>
        /// La copia editada de las reglas.
        /// </summary>
        public ColeccionCondicionesMarcado EditedMarks
        {
            get { return Reglas; }
        }

        private int Indice(int Posicion)
        {
            // With indices [0, 3, 5], position 1 gives grid column 3.
            return _IndicesColumnas == null ? Posicion : _IndicesColumnas[Posicion];
        }

        private int Posicion(int Indice)
        {
            // This is the reverse lookup by IndexOf. With indices [0, 3, 5], index 3 gives 1, and
            // index 4 gives -1 because it is not in the list.
            return _IndicesColumnas == null ? Indice : _IndicesColumnas.IndexOf(Indice);
        }

        private void Lista()
        {
            LReglas.Items.Clear();
            foreach (CondicionMarcado C in Reglas)
            {
                int P = Posicion(C.CampoAComparar);
                // A rule whose column is not among the listed ones is shown as "?" and is still
                // kept.
                LReglas.Items.Add((P >= 0 && P < Columnas.Count ? Columnas[P] : "?") + ": " + C.ToString());
            }
        }

        /// <summary>
        /// Los comparadores ofrecidos dependen del tipo de la columna: textuales o numericos.
        /// </summary>
        private void CBColumna_SelectedIndexChanged(object sender, EventArgs e)
        {
            CBComparador.Items.Clear();
            if (CBColumna.SelectedIndex < 0) return;
            // Tipos is indexed by list position, the same as the combo.
            if (Tipos[CBColumna.SelectedIndex] == TipoCondicion.Texto) CBComparador.Items.AddRange(Enum.GetNames(typeof(ComparadoresTexto)));
            else CBComparador.Items.AddRange(Enum.GetNames(typeof(ComparadoresNumericos)));
            // The comparator index is later cast to the matching comparator enum, so the enum
            // values must match the item order.
            CBComparador.SelectedIndex = 0;
        }

        /// <summary>
        /// Muestra en el editor la regla elegida.
        /// </summary>
        private void LReglas_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (LReglas.SelectedIndex < 0) return;
            CondicionMarcado C = Reglas[LReglas.SelectedIndex];
            // This fires CBColumna_SelectedIndexChanged, which refills the comparators and selects
            // the first one. The next line then sets the rule's own comparator. If Posicion
            // returns -1, no column is selected and the comparator list stays empty.
            CBColumna.SelectedIndex = Posicion(C.CampoAComparar);
            if (CBComparador.Items.Count > 0)
                CBComparador.SelectedIndex = C.Categoria == TipoCondicion.Texto ? (int)C.ComparacionTexto : (int)C.ComparacionNumerica;
            // The +1 skips "(Valor Fijo)". A comparison column that is not in the list gives
            // Posicion -1, and -1 + 1 = 0, so the fixed-value item is shown.
            CBCampo1.SelectedIndex = C.CampoComparador1 == -1 ? 0 : Posicion(C.CampoComparador1) + 1;
            CBCampo2.SelectedIndex = C.CampoComparador2 == -1 ? 0 : Posicion(C.CampoComparador2) + 1;
            TValor1.Text = C.ValorComparacion1;
            TValor2.Text = C.ValorComparacion2;
            CBFormato.SelectedIndex = (int)C.FormatoRegistro;
            PFondo.BackColor = C.Fondo;
            PLetra.BackColor = C.Letra;
        }

        /// <summary>
        /// Arma una regla con lo que muestra el editor; null si no hay columna elegida.
        /// </summary>
        private CondicionMarcado Lee()
        {
            if (CBColumna.SelectedIndex < 0) return null;
            CondicionMarcado C = new CondicionMarcado();
            // The rule stores the grid index, not the list position.
            C.CampoAComparar = Indice(CBColumna.SelectedIndex);
            C.Categoria = Tipos[CBColumna.SelectedIndex];
            if (C.Categoria == TipoCondicion.Texto) C.ComparacionTexto = (ComparadoresTexto)CBComparador.SelectedIndex;
            else C.ComparacionNumerica = (ComparadoresNumericos)CBComparador.SelectedIndex;
            // "(Valor Fijo)" es la primera opcion: se compara con el valor escrito (-1).
            C.CampoComparador1 = CBCampo1.SelectedIndex < 1 ? -1 : Indice(CBCampo1.SelectedIndex - 1);
            C.CampoComparador2 = CBCampo2.SelectedIndex < 1 ? -1 : Indice(CBCampo2.SelectedIndex - 1);
            C.ValorComparacion1 = TValor1.Text;
            C.ValorComparacion2 = TValor2.Text;
            C.FormatoRegistro = (Formato)CBFormato.SelectedIndex;
            C.Fondo = PFondo.BackColor;
            C.Letra = PLetra.BackColor;
            return C;
        }

        private void BAgregar_Click(object sender, EventArgs e)
        {
            CondicionMarcado C = Lee();
            if (C == null) return;
            // The new rule is appended even if an equal rule is already there.
            Reglas.Add(C);
            Lista();
        }

        /// <summary>
        /// La regla elegida se reemplaza por una nueva, asi las reglas recibidas no cambian.
        /// </summary>
        private void BModificar_Click(object sender, EventArgs e)
        {
            int i = LReglas.SelectedIndex;
            CondicionMarcado C = Lee();
            // Both a selected rule and a selected column are needed. Otherwise nothing changes.
            if (i < 0 || C == null) return;
            ((IList)Reglas)[i] = C;
            // Redrawing the list clears it, so the rule that was selected is no longer selected.
            Lista();
        }

        private void BEliminar_Click(object sender, EventArgs e)
        {
            if (LReglas.SelectedIndex < 0) return;
            // List items and rules share the same order, because Lista adds one item per rule in
            // order.
            Reglas.RemoveAt(LReglas.SelectedIndex);
            Lista();
        }

        /// <summary>
        /// Elegir un color deja el formato en Especial, que es el que usa Fondo y Letra.
        /// </summary>
        private void PColor_Click(object sender, EventArgs e)
        {
            // Both color panels share this handler, and each one keeps its own color in BackColor.
            Panel P = (Panel)sender;
            ColorDialog CD = new ColorDialog();
            CD.Color = P.BackColor;
            if (CD.ShowDialog() == DialogResult.OK)
            {
                P.BackColor = CD.Color;
                // Setting the format after the color is chosen means a rule read now uses Fondo
                // and Letra.
                CBFormato.SelectedIndex = (int)Formato.Especial;
            }
            CD.Dispose();
        }
    }
}
