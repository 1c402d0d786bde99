/*
 * A dialog that edits a SQL Server connection string through its fields. The ConnectionString
 * setter parses the string into the SqlConnectionStringBuilder held in Cadena and fills the fields
 * from it. The getter writes the fields back into that same builder, so keywords the dialog has no
 * field for come back unchanged. The authentication list's index chooses the mode (0 Windows, 1
 * SQL Server), and its change handler enables the user and password boxes only for index 1.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace BelneTra.BD
{
    /// <summary>
    /// Ventana para editar la conexion a SQL Server: servidor, autenticacion (Windows, o SQL Server
    /// con usuario y contraseña) y base de datos.
    /// </summary>
    public class SQLConnectForm : Form
    {
        private Label LServidor;
        private Label LAutenticacion;
        private Label LUsuario;
        private Label LContrasena;
        private Label LBaseDatos;
        private TextBox TServidor;
        private ComboBox CAutenticacion;
        private TextBox TUsuario;
        private TextBox TContrasena;
        private TextBox TBaseDatos;
        private Button BAceptar;
        private Button BCancelar;

        /// <summary>
        /// Cadena recibida; conserva las opciones que la ventana no muestra
        /// </summary>
        private SqlConnectionStringBuilder Cadena = new SqlConnectionStringBuilder();

        private void InitializeComponent()
        {
            this.LServidor = new Label();
            this.LAutenticacion = new Label();
            this.LUsuario = new Label();
            this.LContrasena = new Label();
            this.LBaseDatos = new Label();
            this.TServidor = new TextBox();
            this.CAutenticacion = new ComboBox();
            this.TUsuario = new TextBox();
            this.TContrasena = new TextBox();
            this.TBaseDatos = new TextBox();
            this.BAceptar = new Button();
            this.BCancelar = new Button();
            this.SuspendLayout();

            this.LServidor.Location = new Point(12, 15);
            this.LServidor.Size = new Size(100, 18);
            this.LServidor.Text = "Servidor:";
            this.LAutenticacion.Location = new Point(12, 42);
            this.LAutenticacion.Size = new Size(100, 18);
            this.LAutenticacion.Text = "Autenticacion:";
            this.LUsuario.Location = new Point(12, 69);
            this.LUsuario.Size = new Size(100, 18);
            this.LUsuario.Text = "Usuario:";
            this.LContrasena.Location = new Point(12, 96);
            this.LContrasena.Size = new Size(100, 18);
            this.LContrasena.Text = "Contraseña:";
            this.LBaseDatos.Location = new Point(12, 123);
            this.LBaseDatos.Size = new Size(100, 18);
            this.LBaseDatos.Text = "Base de Datos:";

            this.TServidor.Location = new Point(115, 12);
            this.TServidor.Size = new Size(220, 20);
            this.TServidor.TabIndex = 0;
            this.CAutenticacion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CAutenticacion.Items.AddRange(new object[] { "Autenticacion de Windows", "Autenticacion de SQL Server" });
            this.CAutenticacion.Location = new Point(115, 39);
            this.CAutenticacion.Size = new Size(220, 21);
            this.CAutenticacion.TabIndex = 1;
            this.CAutenticacion.SelectedIndexChanged += new EventHandler(this.CAutenticacion_SelectedIndexChanged);
            this.TUsuario.Location = new Point(115, 66);
            this.TUsuario.Size = new Size(220, 20);
            this.TUsuario.TabIndex = 2;
            this.TContrasena.Location = new Point(115, 93);
            this.TContrasena.PasswordChar = '*';
            this.TContrasena.Size = new Size(220, 20);
            this.TContrasena.TabIndex = 3;
            this.TBaseDatos.Location = new Point(115, 120);
            this.TBaseDatos.Size = new Size(220, 20);
            this.TBaseDatos.TabIndex = 4;

            this.BAceptar.DialogResult = DialogResult.OK;
            this.BAceptar.Location = new Point(174, 152);
            this.BAceptar.Size = new Size(78, 26);
            this.BAceptar.TabIndex = 5;
            this.BAceptar.Text = "Aceptar";
            this.BCancelar.DialogResult = DialogResult.Cancel;
            this.BCancelar.Location = new Point(257, 152);
            this.BCancelar.Size = new Size(78, 26);
            this.BCancelar.TabIndex = 6;
            this.BCancelar.Text = "Cancelar";

            this.AcceptButton = this.BAceptar;
            this.CancelButton = this.BCancelar;
            this.ClientSize = new Size(347, 190);
            this.Controls.AddRange(new Control[] { this.LServidor, this.LAutenticacion, this.LUsuario, this.LContrasena, this.LBaseDatos,
                this.TServidor, this.CAutenticacion, this.TUsuario, this.TContrasena, this.TBaseDatos, this.BAceptar, this.BCancelar });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SQLConnectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Conexion a SQL Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SQLConnectForm()
        {
            InitializeComponent();
            // Moving from no selection to index 0 raises SelectedIndexChanged, which disables the
            // user and password boxes for the default Windows mode.
            CAutenticacion.SelectedIndex = 0;
        }

        /// <summary>
        /// Cadena de conexion: llena los campos al asignarla y se arma con ellos al leerla
        /// </summary>
        public string ConnectionString
        {
            get
            {
                Cadena.DataSource = TServidor.Text;
                Cadena.InitialCatalog = TBaseDatos.Text;
                // Windows mode drops any User ID and Password kept from the received string. SQL
                // Server mode drops Integrated Security and writes the typed credentials instead.
                // For example, "Data Source=a;Integrated Security=True;Connect Timeout=5" read
                // back in SQL Server mode with user "u" still has Connect Timeout=5, has no
                // Integrated Security, and gains User ID=u.
                if (CAutenticacion.SelectedIndex == 0)
                {
                    Cadena.IntegratedSecurity = true;
                    Cadena.Remove("User ID");
                    Cadena.Remove("Password");
                }
                else
                {
                    Cadena.Remove("Integrated Security");
                    Cadena.UserID = TUsuario.Text;
                    Cadena.Password = TContrasena.Text;
                }
                return Cadena.ConnectionString;
            }
            set
            {
                // A new builder replaces the old one, so options left over from an earlier string
                // are dropped.
                Cadena = new SqlConnectionStringBuilder(value);
                TServidor.Text = Cadena.DataSource;
                TBaseDatos.Text = Cadena.InitialCatalog;
                TUsuario.Text = Cadena.UserID;
                TContrasena.Text = Cadena.Password;
                // Any string without Integrated Security=true selects SQL Server authentication.
                CAutenticacion.SelectedIndex = Cadena.IntegratedSecurity ? 0 : 1;
            }
        }

        private void CAutenticacion_SelectedIndexChanged(object sender, EventArgs e)
        {
            TUsuario.Enabled = TContrasena.Enabled = (CAutenticacion.SelectedIndex == 1);
        }
    }
}
