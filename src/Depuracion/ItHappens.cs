/*
 * Shows an error text in a read-only box inside a fixed tool window with two buttons and a
 * checkbox. Pressing either button closes the dialog with its own result: Aceptar gives OK and the
 * send-now button gives Abort. After the dialog closes, the checkbox state can be read through
 * SeguirMostrandoExcepciones.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelneTra.Depuracion;
using Yogesh.ExcelXml;
using BelneTra.Properties;
using BelneTra.BD;

namespace BelneTra.Depuracion
{
    /// <summary>
    /// Clase generica para errores de sistema
    /// </summary>
    public class ItHappens : Form
    {

        /// <summary>
        /// Inicializa el Formulario
        /// </summary>
        public ItHappens(string Error)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Texto only exists once InitializeComponent has created it, so this assignment must
            // come after that call.
            Texto.Text = Error;
        }
        /// <summary>
        /// Variable para indicar si se siguiran mostrando los errores
        /// </summary>
        public bool SeguirMostrandoExcepciones
        {
            // The box's label asks not to show more errors this session, so it keeps showing
            // them while the box is unticked.
            get { return !KeepThrowing.Checked; }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// InitializeComponent never assigns components, so it stays null and only the base
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Aviso = new System.Windows.Forms.Label();
            this.Texto = new System.Windows.Forms.TextBox();
            this.Detalles = new System.Windows.Forms.Label();
            this.KeepThrowing = new System.Windows.Forms.CheckBox();
            this.labelX1 = new System.Windows.Forms.Label();
            this.SendOnFinish = new System.Windows.Forms.Button();
            this.SendNow = new System.Windows.Forms.Button();
            this.Imagen = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.Imagen)).BeginInit();
            this.SuspendLayout();
            // 
            // Aviso
            // 
            this.Aviso.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Aviso.Location = new System.Drawing.Point(101, 6);
            this.Aviso.Name = "Aviso";
            this.Aviso.Size = new System.Drawing.Size(401, 64);
            this.Aviso.TabIndex = 17;
            this.Aviso.Text = "Ha ocurrido un error inesperado en el sistema, Se enviara la informacion del erro" +
                "r al terminar la ejecucion del sistema.";
            // 
            // Texto
            // 
            this.Texto.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Texto.Location = new System.Drawing.Point(15, 99);
            this.Texto.Multiline = true;
            this.Texto.Name = "Texto";
            this.Texto.ReadOnly = true;
            this.Texto.Size = new System.Drawing.Size(487, 159);
            this.Texto.TabIndex = 16;
            // 
            // Detalles
            // 
            this.Detalles.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Detalles.Location = new System.Drawing.Point(11, 73);
            this.Detalles.Name = "Detalles";
            this.Detalles.Size = new System.Drawing.Size(62, 23);
            this.Detalles.TabIndex = 15;
            this.Detalles.Text = "Detalles";
            // 
            // KeepThrowing
            // 
            this.KeepThrowing.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.KeepThrowing.Location = new System.Drawing.Point(15, 262);
            this.KeepThrowing.Name = "KeepThrowing";
            this.KeepThrowing.Size = new System.Drawing.Size(327, 23);
            this.KeepThrowing.TabIndex = 14;
            this.KeepThrowing.Text = "No volver a mostrar errores en esta sesion";
            // 
            // labelX1
            // 
            this.labelX1.AutoSize = true;
            this.labelX1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelX1.Location = new System.Drawing.Point(149, 6);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(0, 20);
            this.labelX1.TabIndex = 10;
            // 
            // SendOnFinish
            // 
            this.SendOnFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.SendOnFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SendOnFinish.Image = global::BelneTra.Properties.Resources.OK_32;
            this.SendOnFinish.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.SendOnFinish.Location = new System.Drawing.Point(15, 286);
            this.SendOnFinish.Name = "SendOnFinish";
            this.SendOnFinish.Size = new System.Drawing.Size(208, 57);
            this.SendOnFinish.TabIndex = 13;
            this.SendOnFinish.Text = "Aceptar";
            this.SendOnFinish.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // SendNow
            // 
            this.SendNow.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.SendNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SendNow.Image = global::BelneTra.Properties.Resources.Send_32;
            this.SendNow.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.SendNow.Location = new System.Drawing.Point(294, 286);
            this.SendNow.Name = "SendNow";
            this.SendNow.Size = new System.Drawing.Size(208, 57);
            this.SendNow.TabIndex = 12;
            this.SendNow.Text = "¡Enviar Reporte Ahora!";
            this.SendNow.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Imagen
            // 
            this.Imagen.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Imagen.Image = global::BelneTra.Properties.Resources.Warning_48;
            this.Imagen.Location = new System.Drawing.Point(15, 6);
            this.Imagen.Name = "Imagen";
            this.Imagen.Size = new System.Drawing.Size(64, 64);
            this.Imagen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Imagen.TabIndex = 11;
            this.Imagen.TabStop = false;
            // 
            // ItHappens
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 349);
            this.Controls.Add(this.Imagen);
            this.Controls.Add(this.Aviso);
            this.Controls.Add(this.Texto);
            this.Controls.Add(this.Detalles);
            this.Controls.Add(this.KeepThrowing);
            this.Controls.Add(this.SendOnFinish);
            this.Controls.Add(this.SendNow);
            this.Controls.Add(this.labelX1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ItHappens";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Error en el Sistema";
            ((System.ComponentModel.ISupportInitialize)(this.Imagen)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label Aviso;
        private System.Windows.Forms.TextBox Texto;
        private System.Windows.Forms.Label Detalles;
        private System.Windows.Forms.CheckBox KeepThrowing;
        /// <summary>
        /// A button with a DialogResult closes a modal form and passes that value back through
        /// ShowDialog, so callers tell OK (this button) from Abort (SendNow).
        /// </summary>
        private System.Windows.Forms.Button SendOnFinish;
        private System.Windows.Forms.Button SendNow;
        private System.Windows.Forms.PictureBox Imagen;
        private System.Windows.Forms.Label labelX1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
