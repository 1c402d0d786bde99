using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneTra.BD;
using ServidorSql;
using Xunit;
using static BelneTra.Tests.Ayuda;

namespace BelneTra.Tests
{
    /// <summary>
    /// MSqlConector against the SQL Server stand-in (stubs/ServidorSql: TDS on 127.0.0.1 over an SQLite file),
    /// started on a free port for each test.
    /// </summary>
    public class MSqlConectorTests : IDisposable
    {
        // MSqlConector writes its log to "{path}\DBLog.cid" and LogFile upper-cases it: a folder in capitals.
        const string Carpeta = "MSQL8";
        /// <summary>
        /// Each test instance uses its own SQLite file.
        /// </summary>
        readonly string db = Path.Combine(Path.GetTempPath(), "msql-" + Guid.NewGuid().ToString("N") + ".db");
        readonly ServidorTds servidor;
        readonly string cadena;

        public MSqlConectorTests()
        {
            Directory.CreateDirectory(Carpeta);
            servidor = new ServidorTds(0, db);
            servidor.Iniciar();
            // The connection string takes the port the server reports in Puerto.
            cadena = "Data Source=127.0.0.1," + servidor.Puerto + ";Initial Catalog=Ventas;User ID=sa;Password=clave;Connect Timeout=5";
            // The statements are SQLite syntax, run through the server, and leave two rows with a
            // NULL photo.
            Conector().ExecuteNonQuery("CREATE TABLE cliente (id INTEGER, nombre TEXT, foto BLOB); " +
                "INSERT INTO cliente VALUES (1, 'Ana', NULL); INSERT INTO cliente VALUES (2, 'Luis', NULL)");
        }

        public void Dispose()
        {
            servidor.Detener();
            // Pooled connections to the stopped server are dropped before the file is deleted.
            SqlConnection.ClearAllPools();
            File.Delete(db);
            Directory.Delete(Carpeta, true);
        }

        /// <summary>
        /// A new connector on each call means parameters and error state never carry over between
        /// calls.
        /// </summary>
        MSqlConector Conector() { return new MSqlConector(Carpeta, "CONEXION.CID", cadena); }

        /// <summary>
        /// Convert.ToInt64 accepts whichever integer type COUNT(*) comes back as.
        /// </summary>
        long Cuenta() { return Convert.ToInt64(Conector().ExecuteScalar("SELECT COUNT(*) FROM cliente")); }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Conexion_SeGuardaSeCargaYSePrueba(bool encriptado)
        {
            Assert.True(new MSqlConector(Carpeta, "CONEXION.CID", cadena, encriptado).SaveConnection());
            // Only the plain file shows the host as readable text.
            Assert.Equal(!encriptado, File.ReadAllText(Path.Combine(Carpeta, "CONEXION.CID")).Contains("127.0.0.1"));

            // Built with an empty SqlConnection, the connector gets its connection string from the
            // file through LoadConnection.
            MSqlConector c = new MSqlConector(Carpeta, "CONEXION.CID", new SqlConnection(), encriptado);
            Assert.True(c.LoadConnection());
            Assert.Equal(cadena, c.ConnectionString);
            Assert.True(c.TestConnection());
            Assert.False(c.Error);

            // A missing file makes LoadConnection return false and sets Error.
            MSqlConector sinArchivo = new MSqlConector(Carpeta, "NADA.CID", new SqlConnection(), encriptado);
            Assert.False(sinArchivo.LoadConnection());
            Assert.True(sinArchivo.Error);
        }

        [Fact]
        public void TestConnection_SinServidorFalla()
        {
            // PuertoLibre gives a port with no server on it, and the short timeout keeps the
            // failure quick.
            MSqlConector c = new MSqlConector(Carpeta, "CONEXION.CID", "Data Source=127.0.0.1," + PuertoLibre() + ";User ID=sa;Password=x;Connect Timeout=3");
            Assert.False(c.TestConnection());
            Assert.True(c.Error);
            Assert.IsType<SqlException>(c.LastException);
            // under an automatic transaction the failed connection is reported too, not thrown
            Assert.Equal(-1, c.ExecuteNonQuery("SELECT 1", false));
            Assert.NotNull(c.LastSqlException);
        }

        [Fact]
        public void ShowConnection_EditaLaCadenaYLaGuarda()
        {
            MSqlConector c = Conector();
            // The connection is saved first, because ShowConnection's edit is later read back from
            // that file.
            c.SaveConnection();
            string servidorVisto = null;
            using (new Responde<SQLConnectForm>(f =>
            {
                // The dialog shows the server as "host,port". Only the catalog is changed before
                // accepting.
                servidorVisto = Campo<TextBox>(f, "TServidor").Text;
                Campo<TextBox>(f, "TBaseDatos").Text = "Compras";
                ((Button)f.AcceptButton).PerformClick();
            }))
                Assert.True(c.ShowConnection());
            Assert.Equal("127.0.0.1," + servidor.Puerto, servidorVisto);
            MSqlConector leido = new MSqlConector(Carpeta, "CONEXION.CID", new SqlConnection());
            Assert.True(leido.LoadConnection());
            // The new catalog is saved, and the user ID is kept.
            Assert.Equal("Compras", new SqlConnectionStringBuilder(leido.ConnectionString).InitialCatalog);
            Assert.Equal("sa", new SqlConnectionStringBuilder(leido.ConnectionString).UserID);

            using (new Responde<SQLConnectForm>(f => ((Button)f.CancelButton).PerformClick()))
                Assert.False(leido.ShowConnection());
        }

        [Fact]
        public void Execute_LlevanLosParametrosHastaElReset()
        {
            MSqlConector c = Conector();
            // Both parameters stay attached across the NonQuery, Scalar and Column calls, so Count
            // is still 2.
            c.AddParameter("@id", SqlDbType.Int, 3);
            c.AddParameter("@nombre", SqlDbType.NVarChar, "Eva");
            Assert.Equal(1, c.ExecuteNonQuery("INSERT INTO cliente (id, nombre) VALUES (@id, @nombre)", false));
            Assert.Equal(2, c.Parameters.Count);
            Assert.Equal("Eva", c.ExecuteScalar("SELECT nombre FROM cliente WHERE id = @id"));
            Assert.Equal(new List<string> { "Eva" }, c.ExecuteColumn("SELECT nombre FROM cliente WHERE id = @id AND nombre = @nombre"));

            // After Reset, Parameters is null rather than an empty collection.
            c.Reset();
            Assert.Null(c.Parameters);
            c.AddParameter("@desde", SqlDbType.BigInt, 2L);
            Assert.Equal(2, c.ExecuteTable("SELECT * FROM cliente WHERE id >= @desde ORDER BY id").Rows.Count);
            // Ids below 2 give one row (Ana), and ids from 2 give two rows (Luis and the new Eva).
            DataSet ds = c.ExecuteDataSet("SELECT id FROM cliente WHERE id < @desde; SELECT nombre FROM cliente WHERE id >= @desde", false);
            Assert.Equal(new[] { 1, 2 }, ds.Tables.Cast<DataTable>().Select(t => t.Rows.Count));
            // The reader is disposed by the using block. Its first row, ordered by id, is Luis.
            using (SqlDataReader r = c.ExecuteReader("SELECT nombre FROM cliente WHERE id >= @desde ORDER BY id"))
            {
                Assert.True(r.Read());
                Assert.Equal("Luis", r.GetString(0));
            }

            c.Reset();
            c.AddTextParameter("@texto", "Ángela");
            // With the last argument true, the empty string is expected to be stored as NULL, as
            // the DBNull check below shows.
            c.AddParameter("@vacio", DbType.String, "", true);
            // The result is the total rows affected by the two UPDATEs.
            Assert.Equal(2, c.ExecuteNonQuery("UPDATE cliente SET nombre = @texto WHERE id = 1; UPDATE cliente SET nombre = @vacio WHERE id = 2"));
            Assert.Equal("Ángela", c.ExecuteScalar("SELECT nombre FROM cliente WHERE id = 1"));
            Assert.Equal(DBNull.Value, c.ExecuteScalar("SELECT nombre FROM cliente WHERE id = 2"));
        }

        [Fact]
        public void ImagenYStreamParameter_IdaYVuelta()
        {
            MSqlConector c = Conector();
            Bitmap bmp = new Bitmap(4, 3);
            bmp.SetPixel(2, 1, Color.Red);
            // The number of tmp*.tmp files in the temp folder must be the same after the
            // conversion as before it.
            int temporales = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Length;
            c.AddStreamParameter("@foto", new MemoryStream(MSqlConector.Image2Bytes(bmp)));
            // The conversion leaves no temporary file behind
            Assert.Equal(temporales, Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Length);
            Assert.Equal(1, c.ExecuteNonQuery("UPDATE cliente SET foto = @foto WHERE id = 1"));
            c.Reset();

            // The size and the red pixel at (2,1) must come back unchanged through Image2Bytes,
            // the database and Bytes2Image.
            Image img = MSqlConector.Bytes2Image((byte[])c.ExecuteScalar("SELECT foto FROM cliente WHERE id = 1"));
            Assert.Equal(new Size(4, 3), img.Size);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)img).GetPixel(2, 1).ToArgb());
        }

        [Fact]
        public void ErrorEnTransaccionAutomatica_DejaLaTablaComoEstaba()
        {
            MSqlConector c = Conector();
            // The first INSERT is valid and the second fails on a missing table.
            string sql = "INSERT INTO cliente (id, nombre) VALUES (3, 'Eva'); INSERT INTO nada VALUES (1)";
            // With the third argument true, the failure rolls back the first INSERT too, so the
            // count stays 2. With false, the Eva row stays and the count is 3.
            Assert.Equal(-1, c.ExecuteNonQuery(sql, false, true));
            Assert.True(c.Error);
            Assert.Contains("no such table: nada", c.LastMessage);
            // LastMessage is the first line of the exception message, trimmed.
            Assert.Equal(c.LastMessage, c.LastSqlException.Message.Split('\n')[0].Trim());
            Assert.Equal(2, Cuenta());

            Assert.Equal(-1, c.ExecuteNonQuery(sql, false, false));
            Assert.Equal(3, Cuenta());

            // A failing ExecuteDataSet returns null instead of -1.
            Assert.Null(c.ExecuteDataSet("SELECT * FROM nada", false, true));
            // With the second argument true, the text runs as a stored procedure name, and the
            // server reports that it is missing.
            Assert.Equal(-1, c.ExecuteNonQuery("sp_alta", true));
            Assert.Equal("Could not find stored procedure 'sp_alta'.", c.LastMessage);
            Assert.NotNull(c.ExecuteTable("SELECT * FROM cliente"));
            // A successful call clears Error again.
            Assert.False(c.Error);

            // A Consultor's reader under its own transaction is read whole before the commit
            using (SqlConnection cx = new SqlConnection(cadena))
            {
                cx.Open();
                // Eva is present because the non-transactional INSERT above kept it.
                Assert.Equal(new[] { "Ana", "Luis", "Eva" }, new Consultor(cx).ExecuteColumn("SELECT nombre FROM cliente ORDER BY id", true));
            }
        }

        [Fact]
        public void Fill_LlenaLosControlesDosVeces()
        {
            using (Form f = new Form())
            {
                TextBox txt = new TextBox();
                ComboBox cmb = new ComboBox();
                ListBox lbx = new ListBox();
                f.Controls.AddRange(new Control[] { txt, cmb, lbx });
                MSqlConector c = Conector();

                // Fill returns the number of rows. On the combo the first item, Ana, becomes the
                // text.
                Assert.Equal(2, c.Fill(txt, "SELECT nombre FROM cliente"));
                Assert.Equal(2, c.Fill(cmb, "SELECT nombre FROM cliente ORDER BY id"));
                Assert.Equal(2, c.Fill(lbx, "SELECT nombre FROM cliente ORDER BY id"));
                Assert.Equal("Ana", cmb.Text);

                c.AddParameter("@id", SqlDbType.Int, 2);
                // The @id parameter stays in place for the next three Fills.
                Assert.Equal(1, c.Fill(txt, "SELECT nombre FROM cliente WHERE id = @id"));
                Assert.Equal(new[] { "Luis" }, txt.AutoCompleteCustomSource.Cast<string>());
                // "nombre" is displayed and "id" is the value. Convert.ToInt64 accepts whichever
                // integer type the value comes back as.
                Assert.Equal(1, c.Fill(cmb, "SELECT id, nombre FROM cliente WHERE id = @id", false, false, false, "nombre", "id"));
                Assert.Equal(2L, Convert.ToInt64(cmb.SelectedValue));
                Assert.Equal(1, c.Fill(lbx, "SELECT nombre FROM cliente WHERE id = @id"));
                Assert.Equal("Luis", lbx.Text);

                // A Fill that fails leaves the control empty, without the previous source
                Assert.Equal(-1, c.Fill(cmb, "SELECT nombre FROM nada"));
                Assert.Equal(-1, c.Fill(lbx, "SELECT nombre FROM nada"));
                Assert.Null(cmb.DataSource);
                Assert.Null(lbx.DataSource);
                Assert.Equal(0, cmb.Items.Count + lbx.Items.Count);
            }
        }
    }
}
