/*
 * A find dialog bound to a SmartGrid. The user picks one of the given column names, types the text
 * and chooses exact matching. Primero passes those three values to the grid's First and Siguiente
 * passes them to its Next. When the grid returns false, the status label shows a message. Reinicia
 * lets one instance be reused with another grid or column list while keeping the typed text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Ventana auxiliar de busqueda: el usuario elige la columna, escribe el texto y si la
    /// coincidencia es exacta; Primero y Siguiente usan First y Next de la rejilla.
    /// </summary>
    public class Buscador : Form
    {
        private Label label1;
        private Label label2;
        private ComboBox CBColumna;
        private TextBox TBuscar;
        private CheckBox CExacta;
        private Button BPrimero;
        private Button BSiguiente;
        private Button BCerrar;
        private Label LEstado;

        /// <summary>
        /// This is the grid that is searched; each call to Reinicia replaces it.
        /// </summary>
        private SmartGrid Grid;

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.CBColumna = new System.Windows.Forms.ComboBox();
            this.TBuscar = new System.Windows.Forms.TextBox();
            this.CExacta = new System.Windows.Forms.CheckBox();
            this.BPrimero = new System.Windows.Forms.Button();
            this.BSiguiente = new System.Windows.Forms.Button();
            this.BCerrar = new System.Windows.Forms.Button();
            this.LEstado = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Columna:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.Name = "label2";
            this.label2.Text = "Buscar:";
            // 
            // CBColumna
            // 
            this.CBColumna.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBColumna.Location = new System.Drawing.Point(72, 12);
            this.CBColumna.Name = "CBColumna";
            this.CBColumna.Size = new System.Drawing.Size(250, 21);
            this.CBColumna.TabIndex = 0;
            // 
            // TBuscar
            // 
            this.TBuscar.Location = new System.Drawing.Point(72, 39);
            this.TBuscar.Name = "TBuscar";
            this.TBuscar.Size = new System.Drawing.Size(250, 20);
            this.TBuscar.TabIndex = 1;
            // 
            // CExacta
            // 
            this.CExacta.AutoSize = true;
            this.CExacta.Location = new System.Drawing.Point(72, 65);
            this.CExacta.Name = "CExacta";
            this.CExacta.TabIndex = 2;
            this.CExacta.Text = "Coincidencia Exacta";
            // 
            // BPrimero
            // 
            this.BPrimero.Location = new System.Drawing.Point(72, 90);
            this.BPrimero.Name = "BPrimero";
            this.BPrimero.Size = new System.Drawing.Size(80, 26);
            this.BPrimero.TabIndex = 3;
            this.BPrimero.Text = "Primero";
            this.BPrimero.UseVisualStyleBackColor = true;
            this.BPrimero.Click += new System.EventHandler(this.BPrimero_Click);
            // 
            // BSiguiente
            // 
            this.BSiguiente.Location = new System.Drawing.Point(157, 90);
            this.BSiguiente.Name = "BSiguiente";
            this.BSiguiente.Size = new System.Drawing.Size(80, 26);
            this.BSiguiente.TabIndex = 4;
            this.BSiguiente.Text = "Siguiente";
            this.BSiguiente.UseVisualStyleBackColor = true;
            this.BSiguiente.Click += new System.EventHandler(this.BSiguiente_Click);
            // 
            // BCerrar
            // 
            this.BCerrar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BCerrar.Location = new System.Drawing.Point(242, 90);
            this.BCerrar.Name = "BCerrar";
            this.BCerrar.Size = new System.Drawing.Size(80, 26);
            this.BCerrar.TabIndex = 5;
            this.BCerrar.Text = "Cerrar";
            this.BCerrar.UseVisualStyleBackColor = true;
            // 
            // LEstado
            // 
            this.LEstado.ForeColor = System.Drawing.Color.DarkRed;
            this.LEstado.Location = new System.Drawing.Point(12, 122);
            this.LEstado.Name = "LEstado";
            this.LEstado.Size = new System.Drawing.Size(310, 18);
            // 
            // Buscador
            // 
            this.AcceptButton = this.BPrimero;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BCerrar;
            this.ClientSize = new System.Drawing.Size(334, 146);
            this.Controls.Add(this.LEstado);
            this.Controls.Add(this.BCerrar);
            this.Controls.Add(this.BSiguiente);
            this.Controls.Add(this.BPrimero);
            this.Controls.Add(this.CExacta);
            this.Controls.Add(this.TBuscar);
            this.Controls.Add(this.CBColumna);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Buscador";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Buscar en Tabla";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Buscador(SmartGrid grid, List<string> columnas, int seleccionada)
        {
            InitializeComponent();
            Reinicia(grid, columnas, seleccionada);
        }

        /// <summary>
        /// Vuelve a cargar las columnas visibles y deja elegida la indicada; el texto buscado se
        /// conserva entre usos.
        /// </summary>
        public void Reinicia(SmartGrid grid, List<string> columnas, int seleccionada)
        {
            Grid = grid;
            CBColumna.Items.Clear();
            foreach (string Col in columnas) CBColumna.Items.Add(Col);
            // Items.Clear has already cleared the selection, so an index outside the list leaves
            // no column chosen and the search receives an empty column name.
            if (seleccionada >= 0 && seleccionada < CBColumna.Items.Count) CBColumna.SelectedIndex = seleccionada;
            // This clears any message left from a previous use.
            LEstado.Text = "";
        }

        private void BPrimero_Click(object sender, EventArgs e)
        {
            // The column is passed by its listed name, not by its index.
            if (Grid.First(CBColumna.Text, TBuscar.Text, CExacta.Checked)) LEstado.Text = "";
            else LEstado.Text = "No se encontro ningun registro";
        }

        private void BSiguiente_Click(object sender, EventArgs e)
        {
            // This uses the same inputs as Primero; only the grid call and the failure message
            // differ.
            if (Grid.Next(CBColumna.Text, TBuscar.Text, CExacta.Checked)) LEstado.Text = "";
            else LEstado.Text = "No hay mas registros que coincidan";
        }
    }
}
