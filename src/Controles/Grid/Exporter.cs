/*
 * Writes the rows of a DataGridView to a file on a background worker while a small modal dialog
 * shows progress and offers cancellation. Showing the form starts the worker, and ExportaArchivo
 * picks the format from the file's extension (.xls, .html, .csv or .txt, case-insensitive), skips
 * hidden columns, and writes a title row plus one line per grid row. At each whole-percent step it
 * stores the row index in Cur and reports progress, and the UI-thread handler redraws from Cur and
 * Tt; that same step is where a pending cancel is noticed. When the worker finishes, DialogResult
 * is set, which closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Yogesh.ExcelXml;
using BelneTra.Salida;



namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// The form has no border or control box, so it closes only when the worker completes and sets
    /// DialogResult.
    /// </summary>
    public class Exporter : Form
    {
        private ProgressBar Progreso;
        private Label label1;
        private Label LFile;
        private Label LProg;
        private BackgroundWorker BGW_1;
        private Button BCancelar;

        /// <summary>
        /// The grid is read on the worker thread throughout the export, so it must not be changed
        /// while the dialog is open.
        /// </summary>
        private DataGridView Data;
        String Archivo;

        /// <summary>
        /// Tt is the grid's RowCount taken at construction, and Cur is the index of the last row
        /// reported; SetProgress shows them as Cur/Tt.
        /// </summary>
        private int Tt;
        private int Cur;
        /// <summary>
        /// Holds one entry per grid row, indexed by row number: Fondo becomes the background and
        /// Letra the text colour. It needs at least Tt entries.
        /// </summary>
        private List<CondicionMarcado> ColorsToApply;
        /// <summary>
        /// Adds borders on all four sides of every data cell, in the .xls output only; set it
        /// before showing the form.
        /// </summary>
        private bool _GridLines;

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the borderless, semi-transparent dialog with a path label, bar, counter label and
        /// cancel button, and wires the three worker events plus the Shown event that starts the
        /// export.
        /// </summary>
        private void InitializeComponent()
        {
            this.Progreso = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.LFile = new System.Windows.Forms.Label();
            this.LProg = new System.Windows.Forms.Label();
            this.BGW_1 = new System.ComponentModel.BackgroundWorker();
            this.BCancelar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Progreso
            // 
            this.Progreso.ForeColor = System.Drawing.SystemColors.Desktop;
            this.Progreso.Location = new System.Drawing.Point(11, 46);
            this.Progreso.Name = "Progreso";
            this.Progreso.Size = new System.Drawing.Size(635, 24);
            this.Progreso.Step = 1;
            this.Progreso.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.Progreso.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.label1.Location = new System.Drawing.Point(12, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(215, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "Exportando la Tabla a Archivo";
            // 
            // LFile
            // 
            this.LFile.AutoSize = true;
            this.LFile.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LFile.ForeColor = System.Drawing.SystemColors.Desktop;
            this.LFile.Location = new System.Drawing.Point(12, 25);
            this.LFile.Name = "LFile";
            this.LFile.Size = new System.Drawing.Size(78, 19);
            this.LFile.TabIndex = 2;
            this.LFile.Text = "Archivo....";
            // 
            // LProg
            // 
            this.LProg.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LProg.ForeColor = System.Drawing.SystemColors.Desktop;
            this.LProg.Location = new System.Drawing.Point(12, 73);
            this.LProg.Name = "LProg";
            this.LProg.Size = new System.Drawing.Size(634, 18);
            this.LProg.TabIndex = 3;
            this.LProg.Text = "0/??";
            this.LProg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // BGW_1
            // 
            this.BGW_1.WorkerReportsProgress = true;
            this.BGW_1.WorkerSupportsCancellation = true;
            this.BGW_1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BGW_1_ProgressChanged);
            this.BGW_1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BGW_1_RunWorkerCompleted);
            this.BGW_1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BGW_1_DoWork);
            // 
            // BCancelar
            // 
            this.BCancelar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BCancelar.Location = new System.Drawing.Point(11, 94);
            this.BCancelar.Name = "BCancelar";
            this.BCancelar.Size = new System.Drawing.Size(635, 32);
            this.BCancelar.TabIndex = 4;
            this.BCancelar.Text = "Cancelar Exportacion";
            this.BCancelar.UseVisualStyleBackColor = true;
            this.BCancelar.Click += new System.EventHandler(this.BCancelar_Click);
            // 
            // Exporter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.ClientSize = new System.Drawing.Size(658, 138);
            this.ControlBox = false;
            this.Controls.Add(this.BCancelar);
            this.Controls.Add(this.LProg);
            this.Controls.Add(this.LFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Progreso);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Exporter";
            this.Opacity = 0.85;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exporter";
            this.Shown += new System.EventHandler(this.Exporter_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public bool GridLines
        {
            set { _GridLines = value;}
            get { return _GridLines;}
        }
        
        /// <summary>
        /// The row count is taken once here, so rows added to the grid afterwards are not exported.
        /// </summary>
        public Exporter(DataGridView data, String archivo)
        {
            InitializeComponent();
            Data = data;
            Archivo = archivo;
            Tt = Data.RowCount;
            Cur = 0;
            // Without a colour list every row exports in the plain white background and black text.
            ColorsToApply = new List<CondicionMarcado>();
            // One default entry per row keeps ColorsToApply[i] valid for every exported row.
            for (int i = 0; i < Tt; i++) ColorsToApply.Add(new CondicionMarcado());
        }

        /// <summary>
        /// The caller's list is used as given. If it has fewer entries than grid rows, the export
        /// stops with an index error, which reaches the caller as DialogResult.Abort.
        /// </summary>
        public Exporter(DataGridView data, String archivo, List<CondicionMarcado> colorstoapply)
        {
            InitializeComponent();
            Data = data;
            Archivo = archivo;
            Tt = Data.RowCount;
            Cur = 0;
            ColorsToApply = colorstoapply;
        }

        /// <summary>
        /// Runs when the dialog first appears, so work starts only once the window is visible; the
        /// label shows the target path and the counter starts at 0/Tt.
        /// </summary>
        private void Exporter_Shown(object sender, EventArgs e)
        {
            LFile.Text = Archivo;
            SetProgress();
            BGW_1.RunWorkerAsync();
        }

        private void SetProgress()
        {
            SetProgress(Cur,Tt);
        }
        
        /// <summary>
        /// Uses Int32.Parse on both strings, so non-numeric text throws.
        /// </summary>
        private void SetProgress(string Cur, string Total)
        {
            SetProgress(Int32.Parse(Cur), Int32.Parse(Total));
        }

        /// <summary>
        /// Example: Cur 50 and Total 200 give 25.00, shown as "50/200 - 25.00 %", with the bar at
        /// 25. The bar keeps its default 0..100 range, so its value is a percentage. A zero total
        /// yields 0 instead of dividing by zero.
        /// </summary>
        private void SetProgress(int Cur, int Total)
        {
            float Prog = Total > 0 ? (float)(Cur * 100) / (float)Total : 0f;
            LProg.Text = String.Format("{0}/{1} - {2} %", Cur.ToString(), Total.ToString(), Prog.ToString("00.00"));
            Progreso.Value = (int)Prog;
        }

        /// <summary>
        /// Runs on the worker thread. ExportaArchivo returns 1 when it finishes and -1 when it
        /// stops for a cancel. The flag is checked again afterwards, so a cancel requested after
        /// the last progress step still reports as cancelled.
        /// </summary>
        private void BGW_1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            e.Result = ExportaArchivo(worker, e);
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private int ExportaArchivo(BackgroundWorker worker, DoWorkEventArgs e)
        {
            
            int Columnas;
            int Porcentaje = 0;


            // Case is ignored, so "DATA.XLS" matches. A name with none of the four extensions
            // writes nothing and still returns 1.
            if (Archivo.EndsWith(".xls", true, null))
            {
                // The workbook is built in memory, and the file is written only by Libro.Export
                // after the loop, so returning early on a cancel skips the write.
                ExcelXmlWorkbook Libro = new ExcelXmlWorkbook();
                Libro.Properties.Author = "Mario Lopez";
                Worksheet Hoja01 = Libro[0];
                Hoja01.Name = "Info";
                // Keeps the info row and the column-title row in view while scrolling.
                Hoja01.FreezeTopRows = 2;
                
                //Estilo para los Titulos de Arriba
                XmlStyle StyleArriba = new XmlStyle();
                StyleArriba.Alignment.Horizontal = Yogesh.ExcelXml.HorizontalAlignment.Left;
                StyleArriba.Alignment.Vertical = VerticalAlignment.Center;
                StyleArriba.Font.Bold = true;
                StyleArriba.Font.Color = Color.White;
                StyleArriba.Interior.Color = Color.Navy;
                
                //Titulos de Arriba
                Row RowArriba = Hoja01.AddRow();
                // The first row holds the creation time merged over cells 0–2 and the record count
                // merged over cells 3–4.
                RowArriba[0].Value = "Creacion: " + System.DateTime.Now.ToString();
                RowArriba[0].Style = StyleArriba;
                new Range(RowArriba[0], RowArriba[2]).Merge();
                RowArriba[3].Value = "Registros: " + Tt.ToString();
                RowArriba[3].Style = StyleArriba;
                new Range(RowArriba[3], RowArriba[4]).Merge();

                //Titulos de Columnas
                Row RowColumnas = Hoja01.AddRow();
                Columnas = Data.Columns.Count;

                //Estilos para los Titulos de Columnas
                XmlStyle StyleColumnas = new XmlStyle();
                StyleColumnas.Alignment.Horizontal = Yogesh.ExcelXml.HorizontalAlignment.Center;
                StyleColumnas.Alignment.Vertical = VerticalAlignment.Center;
                StyleColumnas.Alignment.WrapText = true;
                StyleColumnas.Font.Bold = true;
                StyleColumnas.Font.Color = Color.LightBlue;
                StyleColumnas.Interior.Color = Color.Black;

                // c walks every grid column while c2 counts only visible ones, so titles land in
                // consecutive cells with no gaps for hidden columns.
                int c = 0;
                int c2 = 0;
                while ( c < Columnas)
                {
                    if (!Data.Columns[c].Visible)
                    { }
                    else
                    {
                        RowColumnas[c2].Value = Data.Columns[c].HeaderText;
                        RowColumnas[c2].Style = StyleColumnas;
                        c2++;
                    }
                    c++;
                }
                RowColumnas.Height = 30;

                Porcentaje = 0;


                // Caches styles by their background and text colour pair, so rows with the same
                // colours share one style object instead of each getting its own.
                List<XmlStyle> _StylesSheet = new List<XmlStyle>();

                for (int i = 0; i < Tt; i++)
                {
                    // A value of -1 means no matching style has been found yet for this row.
                    int StyleNum = -1;
                    //Colores a Aplicar
                    Row Renglon = Hoja01.AddRow();

                    if (_StylesSheet.Count == 0)
                    {
                        XmlStyle S = new XmlStyle();
                        if (GridLines)
                            S.Border.Sides = BorderSides.Left | BorderSides.Right | BorderSides.Top | BorderSides.Bottom;
                        else
                            S.Border.Sides = BorderSides.None;
                        S.Interior.Color = ColorsToApply[i].Fondo;
                        S.Font.Color = ColorsToApply[i].Letra;
                        _StylesSheet.Add(S);
                        StyleNum = 0;
                    }
                    else
                    {
                        // Searches the cache in order for a style whose background and text
                        // colours both match.
                        Color Fondo = ColorsToApply[i].Fondo;
                        Color Letra = ColorsToApply[i].Letra;
                        //Buscar un Style Existente
                        for (int h = 0; h < _StylesSheet.Count; h++)
                        {
                            if (_StylesSheet[h].Interior.Color == Fondo)
                            {
                                if (_StylesSheet[h].Font.Color == Letra)
                                {
                                    StyleNum = h;
                                    break;
                                }
                            }
                        }

                        if (StyleNum == -1)
                        {
                            XmlStyle S = new XmlStyle();
                            if (GridLines)
                                S.Border.Sides = BorderSides.Left | BorderSides.Right | BorderSides.Top | BorderSides.Bottom;
                            else
                                S.Border.Sides = BorderSides.None;
                            S.Interior.Color = ColorsToApply[i].Fondo;
                            S.Font.Color = ColorsToApply[i].Letra;
                            _StylesSheet.Add(S);
                            // Sorting reorders the list, so the new style's index is looked up
                            // again with IndexOf. Earlier rows are unaffected because their cells
                            // hold the style object, not an index.
                            _StylesSheet.Sort(OrdenaPorColor);
                            StyleNum = _StylesSheet.IndexOf(S);
                        }
                    }

                    for (int j = 0; j < Columnas; j++)
                    {
                        if (!Data.Columns[j].Visible)
                        { }
                        else
                        {
                            // AddCell appends, so hidden columns leave no gap, matching the title
                            // row.
                            Cell CellData = Renglon.AddCell();
                            // Null values and values whose text is empty become an empty string;
                            // anything else is passed as the original object, leaving its type to
                            // the workbook library.
                            if (Data.Rows[i].Cells[j].Value == null || String.IsNullOrEmpty(Data.Rows[i].Cells[j].Value.ToString()))
                                CellData.Value = "";
                            else
                                CellData.Value = Data.Rows[i].Cells[j].Value;

                            //Hacer el Estilo
                            CellData.Style = _StylesSheet[StyleNum];
                        }

                    }

                   

                    // This is the integer percent of rows done, and progress is reported and
                    // cancellation checked only when it rises. Example: with Tt = 250, i = 3 gives
                    // 300 / 250 = 1, so rows 0–2 pass silently and row 3 triggers the first
                    // report.
                    if (Porcentaje < (i * 100 / Tt))
                    {
                        // Cur is read by the UI-thread handler; the percentage passed to
                        // ReportProgress is not used there.
                        Cur = i;
                        Porcentaje = (i * 100 / Tt);
                        BGW_1.ReportProgress(0);
                        //Checar si e ha cancelado
                        if (BGW_1.CancellationPending)
                        {
                            e.Cancel = true;
                            return -1;
                        }
                    }
                 

               }

                Libro.Export(Archivo);
            }
            else if (Archivo.EndsWith(".html",true,null))
            {


                // The generator takes a title and the row count. This branch calls Inicia_Excel
                // first, then EscribeLinea for the title row and for each grid row, then
                // Termina_Excel last.
                GeneradorExcelHtml Generador = new GeneradorExcelHtml("Exportacion HTML", Tt);

                // A single list is reused for every line: it is filled, passed to EscribeLinea,
                // then cleared for the next row.
                List<string> Renglon = new List<string>();
                
                    Columnas = Data.Columns.Count;

                Generador.Inicia_Excel(Archivo);
                int j = 0;
                while (j < Columnas)
                {
                    if (!Data.Columns[j].Visible)
                    { }
                    else
                        Renglon.Add(Data.Columns[j].HeaderText);
                    j++;
                }
                // The title row passes White and Black in the same positions where data rows pass
                // Fondo and Letra, with the last flag true; data rows pass false.
                Generador.EscribeLinea(Renglon, Color.White, Color.Black, true);


               Porcentaje = 0;

               for (int i = 0; i < Tt; i++)
               {
                   Renglon.Clear();
                   j = 0;
                   while (j < Columnas)
                   {
                       if (!Data.Columns[j].Visible)
                       { }
                       else
                       {
                           // Null becomes an empty string; other values are written through
                           // ToString.
                           if (Data.Rows[i].Cells[j].Value == null)
                               Renglon.Add("");
                           else
                               Renglon.Add(Data.Rows[i].Cells[j].Value.ToString());
                       }
                       j++;
                   }

                 Generador.EscribeLinea(Renglon, ColorsToApply[i].Fondo, ColorsToApply[i].Letra,false);



                   // Uses i + 1, so this branch counts the current row as done: with Tt = 4, row 0
                   // already reports 25 %. The other branches use i.
                   if (Porcentaje < ((i + 1) * 100 / Tt))
                   {
                       Cur = i;
                       Porcentaje = ((i + 1) * 100 / Tt);
                       BGW_1.ReportProgress(0);
                       //Checar si e ha cancelado
                       if (BGW_1.CancellationPending)
                       {
                           e.Cancel = true;
                           return -1;
                       }
                   }
                  
               }

                Generador.Termina_Excel();
            }
            else if (Archivo.EndsWith(".csv", true, null))
            {
                // Opened before any row is read, and closed on both the cancel path and normal
                // completion.
                System.IO.StreamWriter Escritura = new System.IO.StreamWriter(Archivo);
                String Renglon = "";
                Columnas = Data.Columns.Count;
                
                // Each visible title is quoted as needed and followed by a comma, and Substring
                // then drops the last comma. Example: titles A and B,C give A,"B,C".
                for(int j = 0; j < Columnas ; j++)
                {
                    if (!Data.Columns[j].Visible)
                    { }
                    else
                        Renglon = Renglon + ValidCSVCell(Data.Columns[j].HeaderText)+",";
                }
                
                Escritura.WriteLine(Renglon.Substring(0, Renglon.Length - 1));

               
               Porcentaje = 0;
               

               for (int i = 0; i < Tt; i++)
                {
                    Renglon = "";
                    // Convert.ToString turns a null cell into an empty string before quoting.
                    for (int j = 0; j < Columnas; j++)
                    {
                        if (!Data.Columns[j].Visible)
                        { }
                        else
                            Renglon = Renglon + ValidCSVCell(Convert.ToString(Data.Rows[i].Cells[j].Value)) + ",";
                    }
                    
                    Escritura.WriteLine(Renglon.Substring(0, Renglon.Length - 1));

                    if (Porcentaje < (i * 100 / Tt))
                    {
                        Cur = i;
                        Porcentaje = (i * 100 / Tt);
                        BGW_1.ReportProgress(0);
                        //Checar si e ha cancelado
                        if (BGW_1.CancellationPending)
                        {
                            e.Cancel = true;
                            Escritura.Close();
                            return -1;
                        }
                    }

                }
                Escritura.Close();
            }
            else if ( Archivo.EndsWith(".txt",true,null))
            {
                // Tab-separated and unquoted: each value is written exactly as its text, and the
                // trailing tab is trimmed as in the CSV branch.
                System.IO.StreamWriter Escritura = new System.IO.StreamWriter(Archivo);
                String Renglon = "";
                Columnas = Data.Columns.Count;
                for (int j = 0; j < Columnas; j++)
                {
                    if (!Data.Columns[j].Visible)
                    { }
                    else
                        Renglon = Renglon + Data.Columns[j].HeaderText + "\t";
                }
                Escritura.WriteLine(Renglon.Substring(0, Renglon.Length - 1));

               
               Porcentaje = 0;
               

               for (int i = 0; i < Tt; i++)
               {
                 Renglon = "";
                   // Concatenating a null cell value adds nothing, so an empty cell leaves two
                   // adjacent tabs.
                   for (int j = 0; j < Columnas; j++)
                    {
                        if (!Data.Columns[j].Visible)
                        { }
                        else
                            Renglon = Renglon + Data.Rows[i].Cells[j].Value + "\t";
                   }
                   Escritura.WriteLine(Renglon.Substring(0, Renglon.Length - 1));

                    if (Porcentaje < (i * 100 / Tt))
                    {
                        Porcentaje = (i * 100 / Tt);
                        Cur = i;
                        BGW_1.ReportProgress(0);
                        //Checar si e ha cancelado
                        if (BGW_1.CancellationPending)
                        {
                            e.Cancel = true;
                            Escritura.Close();
                            return -1;
                        }
                    }

               }
                Escritura.Close();
            }

            // Also reached for an unrecognised extension, in which case nothing was written.
            return 1;
        }

        /// <summary>
        /// A comma, a quote or a line break causes quoting, and quotes inside the value are doubled.
        /// </summary>
        private String ValidCSVCell(String CellText)
        {
            // Example: say "hi" becomes "say ""hi""", a,b becomes "a,b", and plain text is
            // returned unchanged.
            if (CellText.Contains(",") || CellText.Contains("\"") || CellText.Contains("\n") || CellText.Contains("\r"))
                return String.Format("\"{0}\"", CellText.Replace("\"", "\"\""));
            else
                return CellText;
        }
      

        /// <summary>
        /// Raised on the UI thread, so updating the labels and bar is allowed here; it redraws from
        /// the shared Cur and Tt fields.
        /// </summary>
        private void BGW_1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            SetProgress();
        }

        /// <summary>
        /// Closes the modal form; the caller finds out about a cancel through DialogResult.Cancel,
        /// and about an export that failed through DialogResult.Abort.
        /// </summary>
        private void BGW_1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                DialogResult = DialogResult.Cancel;
            else if (e.Error != null)
                DialogResult = DialogResult.Abort;
            else
                DialogResult = DialogResult.OK;
        }

        

     
        /// <summary>
        /// Orders styles by the text form of the background colour, then by that of the text
        /// colour, so the order follows those strings rather than colour values.
        /// </summary>
        private static int OrdenaPorColor(XmlStyle X, XmlStyle Y)
        {
            if (X.Interior.Color.Equals(Y.Interior.Color))
                return String.Compare(X.Font.Color.ToString(), Y.Font.Color.ToString());
            else
                return String.Compare(X.Interior.Color.ToString(), Y.Interior.Color.ToString());
        }

        /// <summary>
        /// Asks for confirmation first. CancelAsync only sets a flag that the export loop checks at
        /// its next whole-percent step, so the dialog can stay open a little longer. The button is
        /// disabled so the request is made once.
        /// </summary>
        private void BCancelar_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("¿Desea Cancelar la Exportacion?", "Confirmacion de Cancelacion", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                BGW_1.CancelAsync();
                BCancelar.Enabled = false;
            }
        }
    }
}
