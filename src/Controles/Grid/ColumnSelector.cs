/*
 * A dialog that lists each column of a DataGridView as a check item, in column order, checked when
 * the column is visible. Aceptar copies each check back to the Visible property of the column at
 * the same position and closes with OK. Cancelar closes without touching the grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Ventana para elegir las columnas visibles de la rejilla: una casilla por columna, en el
    /// orden de la rejilla. Solo al Aceptar se cambia la visibilidad.
    /// </summary>
    public class ColumnSelector : Form
    {
        private CheckedListBox LColumnas;
        private Button BAceptar;
        private Button BCancelar;

        private DataGridView Data;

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
            this.LColumnas = new System.Windows.Forms.CheckedListBox();
            this.BAceptar = new System.Windows.Forms.Button();
            this.BCancelar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LColumnas
            // 
            this.LColumnas.CheckOnClick = true;
            this.LColumnas.Location = new System.Drawing.Point(12, 12);
            this.LColumnas.Name = "LColumnas";
            this.LColumnas.Size = new System.Drawing.Size(260, 259);
            this.LColumnas.TabIndex = 0;
            // 
            // BAceptar
            // 
            this.BAceptar.Location = new System.Drawing.Point(116, 280);
            this.BAceptar.Name = "BAceptar";
            this.BAceptar.Size = new System.Drawing.Size(75, 26);
            this.BAceptar.TabIndex = 1;
            this.BAceptar.Text = "Aceptar";
            this.BAceptar.UseVisualStyleBackColor = true;
            this.BAceptar.Click += new System.EventHandler(this.BAceptar_Click);
            // 
            // BCancelar
            // 
            this.BCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BCancelar.Location = new System.Drawing.Point(197, 280);
            this.BCancelar.Name = "BCancelar";
            this.BCancelar.Size = new System.Drawing.Size(75, 26);
            this.BCancelar.TabIndex = 2;
            this.BCancelar.Text = "Cancelar";
            this.BCancelar.UseVisualStyleBackColor = true;
            // 
            // ColumnSelector
            // 
            this.AcceptButton = this.BAceptar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BCancelar;
            this.ClientSize = new System.Drawing.Size(284, 316);
            this.Controls.Add(this.BCancelar);
            this.Controls.Add(this.BAceptar);
            this.Controls.Add(this.LColumnas);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ColumnSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Elegir Columnas";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Lista las columnas por su nombre, marcadas las que estan visibles.
        /// </summary>
        public ColumnSelector(DataGridView data)
        {
            InitializeComponent();
            Data = data;
            // The second argument checks the item when its column is currently visible.
            foreach (DataGridViewColumn C in Data.Columns) LColumnas.Items.Add(C.Name, C.Visible);
        }

        /// <summary>
        /// Cada columna queda visible si su casilla esta marcada.
        /// </summary>
        private void BAceptar_Click(object sender, EventArgs e)
        {
            // Items and columns are matched by position, so this depends on the grid's columns
            // staying unchanged while the dialog is open.
            for (int i = 0; i < LColumnas.Items.Count; i++) Data.Columns[i].Visible = LColumnas.GetItemChecked(i);
            // BAceptar has no DialogResult of its own, so the visibility changes are applied
            // before this assignment closes the dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
