/*
 * A borderless progress dialog driven entirely by its caller: the caller sets MaxValue, then sets
 * CurrentPos as work advances, and each setter updates the bar and counter label directly, so
 * calls must come from the thread that owns the form. A positive maximum gives a continuous bar,
 * and anything else gives a marquee with the counter shown as n/??. With PercentControl on, the
 * bar and a percentage label change only when the whole-number percentage passes the last value
 * shown; otherwise the bar follows the raw position and the label reads n/max.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelneTra.Entrada
{
    public class ProgressWindow : Form
    {
        private int Cur;
        private int Max;
        private double CurPerc;
        private bool _PercentControl;
   
        private System.Windows.Forms.ProgressBar Progress;
        private System.Windows.Forms.Label LabTitulo;
        private System.Windows.Forms.Label LabInfo;
        private System.Windows.Forms.Label LabProg;
        
        #region Properties/Atributtes
        public ProgressBarStyle ProgressStyle
        {
            get { return Progress.Style; }
            set { Progress.Style = value; this.Refresh(); }
        }

        public string Title
        {
            get { return LabTitulo.Text; }
            set { LabTitulo.Text = value; }
        }
        
        public string Info
        {
          get { return LabInfo.Text; }
          set { LabInfo.Text = value; }
        }
       
        public bool PercentControl
        {
          get { return _PercentControl; }
          set { _PercentControl = value; }
        }
        
        public int CurrentPos
        {
            get { return Cur; }
            set 
            {
              // A negative value resets Cur to 0 and leaves the bar as it is.
              if (value > -1)
              {
                Cur = value;
                if (Max > 0)
                {
                    if (PercentControl)
                    {
                        // Example: Max 200 and Cur 50 give 25. The bar's Maximum equals Max, so
                        // its value becomes 25 * 200 / 100 = 50 and the label reads "25.00 %".
                        // CurPerc never drops in this mode, so lowering the position leaves the
                        // bar where it is.
                        if (CurPerc < (int)(Cur * 100.0 / Max))
                        {
                            CurPerc = Cur * 100.0 / Max;                         
                            // The bar value is the same share of Maximum, e.g. 50 % of 250 is 125.
                            this.Progress.Value = (int)(CurPerc * this.Progress.Maximum / 100);
                            LabProg.Text = String.Format("{0} %",CurPerc.ToString("#0.00"));
                            
                        }
                    }
                    else
                    {
                        // Cur goes straight into the bar, whose Maximum equals Max, so positions
                        // must stay within 0..Max.
                        CurPerc = Cur * 100.0 / Max;
                        this.Progress.Value = Cur;
                        LabProg.Text = String.Format("{0}/{1}",Cur.ToString(), Max.ToString());
                    }
                }
                else
                {
                    LabProg.Text = String.Format("{0}/{1}", Cur.ToString(), 
                    "??");
                }
              }
              else
              {
                // CurPerc is kept, so in percent mode the bar moves again only once progress
                // passes the old percentage.
                Cur = 0;
              }
            }
        }
        
        /// <summary>
        /// Setting this also switches the bar style and sets the bar's Maximum.
        /// </summary>
        public int MaxValue
        {
            get { return Max; }
            set
            {
              Max = value;
                if (Max > 0)
                {
                    this.Progress.Maximum = MaxValue;
                    ProgressStyle = ProgressBarStyle.Continuous;
                }
                else
                {
                    this.Progress.Maximum = 100;
                    ProgressStyle = ProgressBarStyle.Marquee;
                }
            }
        }
   
        #endregion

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
        /// Uses a docked layout: the title and info labels sit at the top, the counter at the
        /// bottom, and the bar fills the space between.
        /// </summary>
        private void InitializeComponent()
        {
            this.Progress = new System.Windows.Forms.ProgressBar();
            this.LabTitulo = new System.Windows.Forms.Label();
            this.LabInfo = new System.Windows.Forms.Label();
            this.LabProg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Progress
            // 
            this.Progress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Progress.ForeColor = System.Drawing.SystemColors.Desktop;
            this.Progress.Location = new System.Drawing.Point(12, 49);
            this.Progress.Name = "Progress";
            this.Progress.Size = new System.Drawing.Size(778, 28);
            this.Progress.Step = 1;
            this.Progress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.Progress.TabIndex = 0;
            // 
            // LabTitulo
            // 
            this.LabTitulo.Dock = System.Windows.Forms.DockStyle.Top;
            this.LabTitulo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabTitulo.ForeColor = System.Drawing.SystemColors.Desktop;
            this.LabTitulo.Location = new System.Drawing.Point(12, 5);
            this.LabTitulo.Name = "LabTitulo";
            this.LabTitulo.Size = new System.Drawing.Size(778, 25);
            this.LabTitulo.TabIndex = 1;
            this.LabTitulo.Text = "Reading Data From";
            // 
            // LabInfo
            // 
            this.LabInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.LabInfo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabInfo.ForeColor = System.Drawing.SystemColors.Desktop;
            this.LabInfo.Location = new System.Drawing.Point(12, 30);
            this.LabInfo.Name = "LabInfo";
            this.LabInfo.Size = new System.Drawing.Size(778, 19);
            this.LabInfo.TabIndex = 2;
            this.LabInfo.Text = "Info about the actions that are being executed";
            // 
            // LabProg
            // 
            this.LabProg.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.LabProg.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabProg.ForeColor = System.Drawing.SystemColors.Desktop;
            this.LabProg.Location = new System.Drawing.Point(12, 77);
            this.LabProg.Name = "LabProg";
            this.LabProg.Size = new System.Drawing.Size(778, 18);
            this.LabProg.TabIndex = 3;
            this.LabProg.Text = "0/??";
            this.LabProg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ProgressWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.ClientSize = new System.Drawing.Size(802, 100);
            this.ControlBox = false;
            this.Controls.Add(this.Progress);
            this.Controls.Add(this.LabProg);
            this.Controls.Add(this.LabInfo);
            this.Controls.Add(this.LabTitulo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressWindow";
            this.Opacity = 0.85;
            this.Padding = new System.Windows.Forms.Padding(12, 5, 12, 5);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exporter";
            this.ResumeLayout(false);

        }


        /// <summary>
        /// ProgressStyle is set first, but MaxValue then picks the style, so a max of 0 or less
        /// still ends as Marquee.
        /// </summary>
        public ProgressWindow(int max)
        {
            InitializeComponent();
            ProgressStyle = ProgressBarStyle.Continuous;
            MaxValue = max;
            CurPerc = Cur = 0;
            PercentControl = false;
        }

        public ProgressWindow(int max, bool percentcontrol)
        {
            InitializeComponent();
            ProgressStyle = ProgressBarStyle.Continuous;
            MaxValue = max;
            CurPerc = Cur = 0;
            PercentControl = percentcontrol;
        }

        /// <summary>
        /// Sets Max directly instead of through MaxValue, so the bar keeps its default 0..100
        /// range, and CurrentPos then only updates the counter as n/??.
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
            ProgressStyle = ProgressBarStyle.Marquee;
            Max = -1;
            CurPerc = Cur = 0;
            PercentControl = false;
        }
    }
}
