/*
 * A banner control docked at the top of its parent that shows a message with an icon for its type,
 * and can hide itself after a number of seconds. Each Show overload sets the label text through
 * the Text override and picks an Info, Warning or Error image sized by the control's Height. It
 * then resets the seconds counter, starts the one-second Cronos timer when AutoClose is zero or
 * more, and makes the banner visible and frontmost. Cronos_Tick counts seconds and hides the
 * banner once the count reaches a positive AutoClose. Clicking the red X hides it at once, and
 * both paths stop the timer and reset the counter.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace BelneTra.Controles
{
    public class AdvertenciaMSN : UserControl
    {
        [DefaultValue(WarningType.Advice)]
        private WarningType _TipoMensaje;
        /// <summary>
        /// One-second ticker, so each tick adds one second to TimePassed.
        /// </summary>
        private System.Windows.Forms.Timer Cronos;
        /// <summary>
        /// Seconds since the last Show. Every Show overload sets it back to 0, which restarts the
        /// countdown.
        /// </summary>
        private int TimePassed;
        /// <summary>
        /// Seconds before the banner hides itself. With 0 the timer runs but never hides the
        /// banner, because Cronos_Tick requires a positive value. With a negative value Show does
        /// not start the timer.
        /// </summary>
        private int _AutoClose;
        private PictureBox MessageImage;
        private Label MessageLabel;
        private Label CloseLabel;
        private System.ComponentModel.IContainer components = null;

        public WarningType TipoMensaje
        {
            get { return _TipoMensaje; }
            set { _TipoMensaje = value; }
        }
        public Image Imagen 
        {
            get { return MessageImage.Image; }
            set { MessageImage.Image = value; }
        }
        public int AutoClose
        {
            get { return _AutoClose; }
            set
            {
               _AutoClose = value;
            }
        }
        /// <summary>
        /// Keeps the inner label in step with Text. The null check covers any assignment made
        /// before InitializeComponent has created MessageLabel.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                if (MessageLabel != null) MessageLabel.Text = value;
            }
        }
        /// <summary>
        /// The timer is created disabled, so nothing counts until a Show call enables it.
        /// </summary>
        public AdvertenciaMSN()
        {
            InitializeComponent();
            this.Dock = DockStyle.Top;
            Cronos = new Timer();
            Cronos.Interval = 1000;
            Cronos.Enabled = false;
            TimePassed = 0;
            Cronos.Tick += new EventHandler(Cronos_Tick);
            if (this.DesignMode) this.Visible = true;
            else this.Visible = false;
        }
        /// <summary>
        /// Registers with the container first so the container disposes the banner along with
        /// itself.
        /// </summary>
        public AdvertenciaMSN(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            this.Dock = DockStyle.Top;
            Cronos = new Timer();
            Cronos.Interval = 1000;
            Cronos.Enabled = false;
            TimePassed = 0;
            Cronos.Tick += new EventHandler(Cronos_Tick);
            if (this.DesignMode) this.Visible = true;
            else this.Visible = false;
        }
        /// <summary>
        /// Shows the current Text using the stored _TipoMensaje. The icon size follows Height:
        /// under 28 gives 16, under 36 gives 24, under 52 gives 32, otherwise 48. At the designed
        /// height of 52 this gives the 48 icon, and at height 30 it gives the 24 icon.
        /// </summary>
        public void Show()
        {
            switch (_TipoMensaje)
            {
                case WarningType.Advice:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Info_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Info_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Info_32;
                    else Imagen = BelneTra.Properties.Resources.Info_48;
                    break;
                case WarningType.Warning:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Warning_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Warning_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Warning_32;
                    else Imagen = BelneTra.Properties.Resources.Warning_48;
                break;
                case WarningType.Error:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Error_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Error_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Error_32;
                    else Imagen = BelneTra.Properties.Resources.Error_48;
                break;
                // Any other enum value falls back to the Info icons.
                default:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Info_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Info_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Info_32;
                    else Imagen = BelneTra.Properties.Resources.Info_48;
                break;
            }
            // Zeroing the counter is what restarts the countdown on a repeated Show. The timer is
            // only enabled when it is not already running, so it is never started twice.
            TimePassed = 0;
            if (!Cronos.Enabled && AutoClose >= 0) Cronos.Enabled = true;
            this.Visible = true;
            // Moves the banner to the front of the parent's z-order so sibling controls do not
            // cover it.
            this.BringToFront();
        }
        /// <summary>
        /// Same as Show() but sets the message text first, so the label shows Texto.
        /// </summary>
        public void Show(string Texto)
        {
            this.Text = Texto;
            switch (_TipoMensaje)
            {
                case WarningType.Advice:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Info_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Info_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Info_32;
                    else Imagen = BelneTra.Properties.Resources.Info_48;
                    break;
                case WarningType.Warning:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Warning_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Warning_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Warning_32;
                    else Imagen = BelneTra.Properties.Resources.Warning_48;
                    break;
                case WarningType.Error:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Error_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Error_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Error_32;
                    else Imagen = BelneTra.Properties.Resources.Error_48;
                    break;
                default:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Info_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Info_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Info_32;
                    else Imagen = BelneTra.Properties.Resources.Info_48;
                    break;
            }
            TimePassed = 0;
            if (!Cronos.Enabled && AutoClose >= 0) Cronos.Enabled = true;
            this.Visible = true;
            this.BringToFront();
        }
        /// <summary>
        /// The icon comes from WT, but WT is not stored in _TipoMensaje, so a later Show() or
        /// Show(string) still uses the stored type.
        /// </summary>
        public void Show(string Texto, WarningType WT)
        {
            this.Text = Texto;
            switch (WT)
            {
                case WarningType.Advice:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Info_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Info_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Info_32;
                    else Imagen = BelneTra.Properties.Resources.Info_48;
                    break;
                case WarningType.Warning:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Warning_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Warning_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Warning_32;
                    else Imagen = BelneTra.Properties.Resources.Warning_48;
                    break;
                case WarningType.Error:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Error_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Error_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Error_32;
                    else Imagen = BelneTra.Properties.Resources.Error_48;
                    break;
                default:
                    if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Info_16;
                    else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Info_24;
                    else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Info_32;
                    else Imagen = BelneTra.Properties.Resources.Info_48;
                    break;
            }
            TimePassed = 0;
            if (!Cronos.Enabled && AutoClose >= 0) Cronos.Enabled = true;
            this.Visible = true;
            this.BringToFront();
        }
        /// <summary>
        /// Always uses the Error icons and shows Ex.Message. A null Ex throws
        /// NullReferenceException on the first line.
        /// </summary>
        public void Show(Exception Ex)
        {
            this.Text = Ex.Message;
            if (this.Height < 28) Imagen = BelneTra.Properties.Resources.Error_16;
            else if (this.Height < 36) Imagen = BelneTra.Properties.Resources.Error_24;
            else if (this.Height < 52) Imagen = BelneTra.Properties.Resources.Error_32;
            else Imagen = BelneTra.Properties.Resources.Error_48;
            TimePassed = 0;
            if (!Cronos.Enabled && AutoClose >= 0) Cronos.Enabled = true;
            this.Visible = true;
            this.BringToFront();
        }
        /// <summary>
        /// Only hides the banner. The timer and counter keep their state until Cronos_Tick or
        /// CloseLabel_Click resets them.
        /// </summary>
        public void Hide()
        {
            this.Visible = false;
        }
        /// <summary>
        /// With AutoClose 5, ticks 1 to 4 only count, and tick 5 hides the banner, zeroes the
        /// counter and stops the timer, about five seconds after Show.
        /// </summary>
        void Cronos_Tick(object sender, EventArgs e)
        {
            TimePassed++;
            if (TimePassed >= AutoClose && AutoClose > 0)
            {
                Hide();
                TimePassed = 0;
                Cronos.Enabled = false;
            }
        }
        /// <summary>
        /// The red X closes the banner at once and leaves the timer stopped, as if the countdown
        /// had run out.
        /// </summary>
        private void CloseLabel_Click(object sender, EventArgs e)
        {
            Hide();
            TimePassed = 0;
            Cronos.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The timer is not in components: it is stopped and released here with the banner.
            if (disposing) Cronos.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the icon docked left, the message filling the rest and the X docked right.
        /// MessageLabel has a right padding of 17, the same as CloseLabel's designed width of 17,
        /// which keeps the text out from under the X.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvertenciaMSN));
            this.MessageImage = new System.Windows.Forms.PictureBox();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.CloseLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.MessageImage)).BeginInit();
            this.SuspendLayout();
            // 
            // MessageImage
            // 
            this.MessageImage.BackColor = System.Drawing.Color.Transparent;
            this.MessageImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.MessageImage.Location = new System.Drawing.Point(0, 0);
            this.MessageImage.Name = "MessageImage";
            this.MessageImage.Size = new System.Drawing.Size(48, 52);
            this.MessageImage.TabIndex = 0;
            this.MessageImage.TabStop = false;
            // 
            // MessageLabel
            // 
            this.MessageLabel.BackColor = System.Drawing.Color.Transparent;
            this.MessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MessageLabel.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MessageLabel.Location = new System.Drawing.Point(48, 0);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Padding = new System.Windows.Forms.Padding(2, 2, 17, 2);
            this.MessageLabel.Size = new System.Drawing.Size(576, 52);
            this.MessageLabel.TabIndex = 1;
            this.MessageLabel.Text = resources.GetString("MessageLabel.Text");
            this.MessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CloseLabel
            // 
            this.CloseLabel.AutoSize = true;
            this.CloseLabel.BackColor = System.Drawing.Color.Red;
            this.CloseLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CloseLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.CloseLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CloseLabel.ForeColor = System.Drawing.Color.White;
            this.CloseLabel.Location = new System.Drawing.Point(607, 0);
            this.CloseLabel.Name = "CloseLabel";
            this.CloseLabel.Size = new System.Drawing.Size(17, 16);
            this.CloseLabel.TabIndex = 2;
            this.CloseLabel.Text = "X";
            this.CloseLabel.Click += new System.EventHandler(this.CloseLabel_Click);
            // 
            // AdvertenciaMSN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CloseLabel);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.MessageImage);
            this.Name = "AdvertenciaMSN";
            this.Size = new System.Drawing.Size(624, 52);
            ((System.ComponentModel.ISupportInitialize)(this.MessageImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
