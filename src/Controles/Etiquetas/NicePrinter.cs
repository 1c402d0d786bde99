/*
 * A Windows Forms dialog that prints a list of NiceEtiqueta records through the NiceLabel
 * automation objects, using one template opened from the first record's file. When shown, it
 * connects to the label engine, opens that template, fills its variables from the first record and
 * renders a bitmap preview. Clicking print hands the batch to a BackgroundWorker: MandaImpresiones
 * prints each record the chosen number of copies, reloads variables between records on the form
 * thread, and reports percentage progress. The engine object, the open template and the preview
 * file are shared fields, released when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using NiceLabel5WR;
using BelneTra.Controles.Etiquetas;


namespace BelneTra.Controles.Etiquetas
{
    public class NicePrinter : Form
    {

        #region Constantes
        public const string csFormCaption = "Explorador de Etiquetas";
        public const string csConnected = "Conectado";
        public const string csNotConnected = "Sin Conexion";
        #endregion

        #region Controles del Form
        private GroupBox groupBox1;
        private PictureBox Preview;
        private GroupBox groupBox2;
        private Button Send_Labels;
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private NumericUpDown No_Etiquetas;
        private ProgressBar Progreso;
        private NumericUpDown No_Copias;
        private Label label3;
        private ComboBox Printers;
        private Label label2;
        private System.ComponentModel.BackgroundWorker BGWorker;
        #endregion

        #region Variables Internas de la clase
        /// <summary>
        /// Engine connection, created lazily by Connect and shut down by Disconnect; null whenever
        /// no engine is running.
        /// </summary>
        NiceApp Nice = null;
        /// <summary>
        /// Template opened by OpenLabel; every variable fill, preview and print goes through it. It
        /// is null before Shown runs and after CloseLabel.
        /// </summary>
        NiceLabel LabelIntf = null;
        /// <summary>
        /// Scratch slot for the variable last looked up by name; both fill loops overwrite it.
        /// </summary>
        WRVar AuxVar = null;
        string LabelFileName;
        /// <summary>
        /// Path of the bitmap preview written next to the template; GetPreview deletes the previous
        /// file before reusing the name, and the close handler deletes the last one.
        /// </summary>
        string PreviewFileName;
        /// <summary>
        /// Number of single prints in the batch, copies times records. Pos counts prints done and
        /// PosEtiqueta is the index of the record being printed; Send_Labels_Click resets both.
        /// </summary>
        int TotalAcciones;
        int Pos;
        int PosEtiqueta;
        bool _VerPrevisualizacion;
        List<NiceEtiqueta> Labels;
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Preview = new System.Windows.Forms.PictureBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.No_Etiquetas = new System.Windows.Forms.NumericUpDown();
            this.Progreso = new System.Windows.Forms.ProgressBar();
            this.No_Copias = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.Printers = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Send_Labels = new System.Windows.Forms.Button();
            this.BGWorker = new System.ComponentModel.BackgroundWorker();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Preview)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.No_Etiquetas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.No_Copias)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Preview);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(613, 451);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Previsualizacion";
            // 
            // Preview
            // 
            this.Preview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Preview.Image = BelneTra.Properties.Resources.unknown;
            this.Preview.Location = new System.Drawing.Point(3, 18);
            this.Preview.Name = "Preview";
            this.Preview.Size = new System.Drawing.Size(607, 430);
            this.Preview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.Preview.TabIndex = 0;
            this.Preview.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.No_Etiquetas);
            this.groupBox2.Controls.Add(this.Progreso);
            this.groupBox2.Controls.Add(this.No_Copias);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.Printers);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox2.Location = new System.Drawing.Point(3, 454);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(613, 94);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Configuracion de Impresion ";
            // 
            // No_Etiquetas
            // 
            this.No_Etiquetas.Enabled = false;
            this.No_Etiquetas.Location = new System.Drawing.Point(3, 40);
            this.No_Etiquetas.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.No_Etiquetas.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.No_Etiquetas.Name = "No_Etiquetas";
            this.No_Etiquetas.Size = new System.Drawing.Size(120, 22);
            this.No_Etiquetas.TabIndex = 7;
            this.No_Etiquetas.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // Progreso
            // 
            this.Progreso.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Progreso.Location = new System.Drawing.Point(3, 68);
            this.Progreso.Name = "Progreso";
            this.Progreso.Size = new System.Drawing.Size(607, 23);
            this.Progreso.TabIndex = 6;
            // 
            // No_Copias
            // 
            this.No_Copias.Location = new System.Drawing.Point(487, 40);
            this.No_Copias.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.No_Copias.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.No_Copias.Name = "No_Copias";
            this.No_Copias.Size = new System.Drawing.Size(120, 22);
            this.No_Copias.TabIndex = 5;
            this.No_Copias.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(486, 17);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(121, 16);
            this.label3.TabIndex = 4;
            this.label3.Text = "Numero de Copias";
            // 
            // Printers
            // 
            this.Printers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Printers.FormattingEnabled = true;
            this.Printers.Location = new System.Drawing.Point(139, 38);
            this.Printers.Name = "Printers";
            this.Printers.Size = new System.Drawing.Size(342, 24);
            this.Printers.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(136, 19);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(123, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Impresora a Utilizar";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Etiquetas a Imprimir";
            // 
            // Send_Labels
            // 
            this.Send_Labels.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Send_Labels.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Send_Labels.Image = BelneTra.Properties.Resources.agt_print;
            this.Send_Labels.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Send_Labels.Location = new System.Drawing.Point(3, 548);
            this.Send_Labels.Name = "Send_Labels";
            this.Send_Labels.Size = new System.Drawing.Size(613, 47);
            this.Send_Labels.TabIndex = 2;
            this.Send_Labels.Text = "Imprimir Etiquetas";
            this.Send_Labels.UseVisualStyleBackColor = true;
            this.Send_Labels.Click += new System.EventHandler(this.Send_Labels_Click);
            // 
            // BGWorker
            // 
            this.BGWorker.WorkerReportsProgress = true;
            this.BGWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BGWorker_DoWork);
            this.BGWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BGWorker_RunWorkerCompleted);
            this.BGWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BGWorker_ProgressChanged);
            // 
            // NicePrinter
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(619, 598);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.Send_Labels);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "NicePrinter";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Impresion de Etiquetas";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NicePrinter_FormClosed);
            this.Shown += new System.EventHandler(this.NicePrinter_Shown);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Preview)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.No_Etiquetas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.No_Copias)).EndInit();
            this.ResumeLayout(false);
        }

        #region Metodos de la clase
        /// <summary>
        /// Constructor del Formulario
        /// </summary>
        /// <param name="Etiquetas"></param>
        public NicePrinter(List<NiceEtiqueta> Etiquetas)
        {
            InitializeComponent();
            // Copies the list, so later changes by the caller do not alter the batch.
            Labels = new List<NiceEtiqueta>(Etiquetas);
            for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++) Printers.Items.Add(PrinterSettings.InstalledPrinters[i]);
            PrintDocument pd = new PrintDocument();
            // Preselects the system default printer, whose name a fresh PrintDocument reports; if
            // that name is not in the list nothing is selected and Printers.Text stays empty.
            if (!(Printers.Items.IndexOf(pd.PrinterSettings.PrinterName) < 0)) Printers.SelectedIndex = Printers.Items.IndexOf(pd.PrinterSettings.PrinterName);
            _VerPrevisualizacion = true;
        }
        /// <summary>
        /// Same setup as the other constructor, but lets the caller turn the preview off.
        /// </summary>
        public NicePrinter(List<NiceEtiqueta> Etiquetas,bool Previsualizar)
        {
            InitializeComponent();
            Labels = new List<NiceEtiqueta>(Etiquetas);
            for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++) Printers.Items.Add(PrinterSettings.InstalledPrinters[i]);
            PrintDocument pd = new PrintDocument();
            if (!(Printers.Items.IndexOf(pd.PrinterSettings.PrinterName) < 0)) Printers.SelectedIndex = Printers.Items.IndexOf(pd.PrinterSettings.PrinterName);
            _VerPrevisualizacion = Previsualizar;
        }
        #endregion

        #region Propiedades de la Clase
        /// <summary>
        /// Sirve para Mostrar u Ocultar la Imagen de Preview
        /// </summary>
        public bool VerPrevisualizacion
        {
            get { return _VerPrevisualizacion; }
            set { _VerPrevisualizacion = value; }
        }
        /// <summary>
        /// Icono del Formulario
        /// </summary>
        public Icon Icono { get { return this.Icon; } set { Icon = value; } }
        #endregion

        #region Metodos de Animacion y cargado de Etiquetas
        /// <summary>
        /// Frees the open template and hides the preview box; does nothing when no template is
        /// open, so repeated calls are harmless.
        /// </summary>
        private void CloseLabel()
        {
            if (LabelIntf != null)
            {
                LabelIntf.Free();
                LabelIntf = null;
                LabelFileName = "";
                Preview.Visible = false;
            }
        }
        /// <summary>
        /// Creates the engine object once; later calls reuse it.
        /// </summary>
        private void Connect()
        {
            if (Nice == null)
            {
                Nice = new NiceAppClass();
            }
        }

        /// <summary>
        /// Replaces any open template with the one named by LabelFileName, fills it from the first
        /// record and tries a preview; a preview failure is swallowed, so the form can still print.
        /// </summary>
        private void OpenLabel(string FileName)
        {
            CloseLabel();
            LabelIntf = Nice.LabelOpenEx(LabelFileName);
            CargaDatosEtiqueta(0, false);
            try
            {
                GetPreview();
            }
            catch (Exception lxErr)
            {
            }
        }
        /// <summary>
        /// Renders the current template to a bitmap sized to the picture box and shows it, but only
        /// when preview is enabled.
        /// </summary>
        private void GetPreview()
        {
            if (_VerPrevisualizacion)
            {
                string s;
                bool f = false;
                // Releases the shown bitmap first, because Image.FromFile keeps its file locked
                // and the file could not be deleted or overwritten otherwise.
                if (Preview.Image != null)
                {
                    Preview.Image.Dispose();
                    Preview.Image = null;
                }
                if (System.IO.File.Exists(PreviewFileName)) System.IO.File.Delete(PreviewFileName);
                // Builds the bitmap path by dropping the last four characters of the template
                // path, e.g. caja.lbl becomes caja.bmp.
                PreviewFileName = LabelFileName.Substring(0, LabelFileName.Length - 4) + ".bmp";
                s = Nice.ErrorMessage;
                f = LabelIntf.GetLabelPreview(PreviewFileName, Preview.Width, Preview.Height);
                if (f)
                {
                    Preview.Image = Image.FromFile(PreviewFileName);
                }
                else
                {
                    // Rendering failed but a file of that name exists: it tries to delete the file
                    // and render once more; if the delete fails, that existing file is shown as
                    // the preview instead.
                    if (File.Exists(PreviewFileName))
                    {
                        try { File.Delete(PreviewFileName); }
                        catch (Exception err)
                        {
                            Preview.Image = Image.FromFile(PreviewFileName);
                            Preview.Visible = true;
                            return;
                        }
                        f = LabelIntf.GetLabelPreview(PreviewFileName, Preview.Width, Preview.Height);
                        if (f) Preview.Image = Image.FromFile(PreviewFileName);
                    }
                }
            }
        }

        #endregion

        #region Metodos de Eventos de los Controles 
        
        /// <summary>
        /// Este evento carga la primera etiqueta y su previsualizacion
        /// </summary>
        private void NicePrinter_Shown(object sender, EventArgs e)
        {
            // No_Etiquetas is disabled for the user and is set to the record count, which decides
            // how many records the batch prints.
            if (Labels.Count > 0)     No_Etiquetas.Value = Labels.Count;
            else
            {
                MessageBox.Show("No hay Etiquetas para Imprimir", "Sin Etiquetas", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Send_Labels.Enabled = false;
                return;
            }
            CloseLabel();
            // When the file name is empty, no template is opened, LabelIntf stays null and there
            // is nothing to print.
            if (Labels[0].NiceFile != "")
            {
                LabelFileName = Labels[0].NiceFile;
                this.Cursor = Cursors.WaitCursor;
                Connect();
                OpenLabel(LabelFileName);
                this.Cursor = Cursors.Default;
            }
            else Send_Labels.Enabled = false;
        }
        /// <summary>
        /// Desconecta la instancia de etiquetas
        /// </summary>
        private void Disconnect()
        {
            if (Nice != null)
            {
                Nice.Quit();
                Nice = null;
            }
        }

        /// <summary>
        /// Este Metodo Imprime las etiquetas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Send_Labels_Click(object sender, EventArgs e)
        {
            // The printer and copy count stay locked after this; only the button is enabled again
            // when the batch completes.
            Printers.Enabled = false;
            No_Copias.Enabled = false;
            // A second click while the batch prints would start the busy worker again.
            Send_Labels.Enabled = false;
            // For example, 3 records and 2 copies give 6 prints.
            TotalAcciones = (int) No_Copias.Value * (int)No_Etiquetas.Value;
            Pos = 0;
            PosEtiqueta = 0;
            // The selected printer is applied to the template before the worker starts.
            LabelIntf.PrinterName = Printers.Text;
            BGWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Este metodo ejecuta la impresiones en un hilo y muestra su progreso en un progress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BGWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker Worker = sender as System.ComponentModel.BackgroundWorker;
            // Exceptions thrown here reach RunWorkerCompleted as e.Error; the result itself is
            // always 0.
            e.Result = MandaImpresiones();
            if (Worker.CancellationPending)
            {
                // Say that the job was cancelled.
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Runs on the worker thread when started by BGWorker. Each call to Print sends one copy,
        /// and records are walked so that each one is printed No_Copias times in a row. Example
        /// with 3 records and 2 copies: prints 0 and 1 use record 0; when Pos reaches 2,
        /// PosEtiqueta becomes 1, and so on until Pos reaches 6.
        /// </summary>
        public int MandaImpresiones()
        {
            int i;
            NiceEtiqueta Etiqueta;

            while (Pos < TotalAcciones)
            {
                Etiqueta = Labels[PosEtiqueta];
                int TotalVariables = Etiqueta.Variables.Count;
                int TotalValores = Etiqueta.Values.Count;
                // Values pair with variable names by position; names missing from the template and
                // names without a value keep their previous value.
                for (i = 0; i < TotalVariables; i++)
                {
                    AuxVar = LabelIntf.Variables.FindByName(Etiqueta.Variables[i]);
                    if (i < TotalValores && AuxVar != null)AuxVar.SetValue(Etiqueta.Values[i]);
                }
                LabelIntf.Print("1");
                // Subscribers are called on the thread that runs this method, which is the worker
                // thread during a batch.
                if(OnSendLabel!=null)OnSendLabel();
                Pos++;
                if (Pos % (int)No_Copias.Value == 0)
                {
                    PosEtiqueta++;
                    // After the last label, the index passes the end of the list and
                    // CargaDatosEtiqueta returns without changing the template. It runs on the form's
                    // thread, so the preview image is not swapped while the form paints it.
                    this.Invoke((MethodInvoker)delegate { CargaDatosEtiqueta(PosEtiqueta, true); });
                }
                // Progress is reported only when the whole percentage grows, e.g. with 6 prints,
                // Pos 1 gives 16 and Pos 2 gives 33.
                if (Progreso.Value < Pos * 100 / TotalAcciones)
                {
                    BGWorker.ReportProgress(Pos * 100 / TotalAcciones);
                }
            }
            // Raised once after the loop ends, on the same thread as OnSendLabel.
            if(OnFinishLabels!=null)OnFinishLabels();
            return 0;
                
        }
        private void BGWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs on the form thread, so the bar can be updated directly.
            Progreso.Value = e.ProgressPercentage;
        }
        private void BGWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A print that failed stops the batch and is reported. Otherwise the completion message
            // is shown only when no one subscribes to OnFinishLabels, who handles completion then.
            Send_Labels.Enabled = true;
            if (e.Error != null) MessageBox.Show(e.Error.Message, "Error de Impresion", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else if(OnFinishLabels==null)MessageBox.Show("Se Terminaron de Enviar las Impresiones", "Termino de Impresion", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

        #region Eventos Propios
        /// <summary>
        /// Fires after each single print; OnFinishLabels fires once after the last.
        /// </summary>
        public event Impresion_Enviada OnSendLabel;
        public event Impresiones_Terminadas OnFinishLabels;
        #endregion

        /// <summary>
        /// Fills the open template's variables from the record at IndiceEtiqueta and, when asked
        /// and preview is on, refreshes the preview; an index past the end returns with nothing
        /// changed. Inside this method the bool parameter hides the picture box field of the same
        /// name, while GetPreview still works on the control.
        /// </summary>
        private void CargaDatosEtiqueta(int IndiceEtiqueta,bool Preview)
        {
            NiceEtiqueta Etiqueta;
            if (IndiceEtiqueta < Labels.Count)
                Etiqueta = Labels[IndiceEtiqueta];
            else return;
            int TotalVariables = Etiqueta.Variables.Count;
            int TotalValores = Etiqueta.Values.Count;
            for (int i = 0; i < TotalVariables; i++)
            {
                AuxVar = LabelIntf.Variables.FindByName(Etiqueta.Variables[i]);
                if (i < TotalValores && AuxVar != null) AuxVar.SetValue(Etiqueta.Values[i]);
            }
            if (Preview && _VerPrevisualizacion)
            {
                try
                {
                    GetPreview();
                }
                catch (Exception lxErr)
                {
                }
            }
        }
        private void NicePrinter_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The template and the label engine are always released; the bitmap only when a
            // preview file exists.
            CloseLabel();
            Disconnect();
            // PreviewFileName is null when no preview was ever built, and File.Exists then returns
            // false.
            if (File.Exists(PreviewFileName))
            {
                try
                {
                    Preview.Image.Dispose();
                    File.Delete(PreviewFileName);
                }
                catch (Exception lxErr)
                {
                }
                
            }
        }

    }
}
