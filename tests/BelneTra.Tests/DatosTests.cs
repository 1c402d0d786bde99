/*
 * The constructor creates a temporary SQLite file holding the table cliente, with rows 1 Ana and 2
 * Luis. Each test then works on that file. Every Consultor comes from Nuevo and is remembered, so
 * Dispose can close its connection before deleting the folder. The tests cover saving and reading
 * a data source, every Execute overload with and without @id parameters, commit and rollback,
 * schema lookup, date helpers and the connection dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneTra.BD;
using Microsoft.Data.ConnectionUI;
using Xunit;

namespace BelneTra.Tests
{
    /// <summary>
    /// Data sources and provider-neutral SQL, run on an SQLite file through Mono.Data.Sqlite
    /// (and through ODBC with libsqliteodbc, as the connection dialog offers it).
    /// </summary>
    public class DatosTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "datos-" + Guid.NewGuid().ToString("N"));
        readonly string db;
        /// <summary>
        /// abiertos holds every Consultor handed out by Nuevo, including those created through
        /// Cuenta.
        /// </summary>
        readonly List<Consultor> abiertos = new List<Consultor>();

        public DatosTests()
        {
            Directory.CreateDirectory(dir);
            db = Path.Combine(dir, "prueba.db");
            Consultor c = Nuevo();
            c.ExecuteNonQuery("CREATE TABLE cliente (id INTEGER PRIMARY KEY, nombre TEXT)");
            c.ExecuteNonQuery("INSERT INTO cliente VALUES (1, 'Ana'); INSERT INTO cliente VALUES (2, 'Luis')");
        }

        public void Dispose()
        {
            // Only connections that are set are disposed, and then the folder is deleted
            // recursively.
            foreach (Consultor c in abiertos) if (c.Connection != null) c.Connection.Dispose();
            Directory.Delete(dir, true);
        }

        OrigenDeDatos Origen() { return new OrigenDeDatos("Mono.Data.Sqlite", "Data Source=" + db); }

        Consultor Nuevo() { return Nuevo(Origen()); }

        Consultor Nuevo(OrigenDeDatos origen)
        {
            Consultor c = new Consultor(origen);
            abiertos.Add(c);
            return c;
        }

        static List<Parametro> Id(int id) { return new List<Parametro> { new Parametro("@id", DbType.Int32, id) }; }

        /// <summary>
        /// Cuenta counts through a new Consultor, so it sees only rows that another connection has
        /// left committed.
        /// </summary>
        long Cuenta() { return Convert.ToInt64(Nuevo().ExecuteScalar("SELECT COUNT(*) FROM cliente")); }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OrigenDeDatos_SeGuardaYSeLee(bool encriptado)
        {
            string archivo = Path.Combine(dir, "origen.cfg");
            // Saving returns the data source and writes the file. Only the plain file shows the
            // provider name as text.
            Assert.NotNull(OrigenDeDatos.FijaOrigenDeDatos(Origen(), archivo, encriptado));
            Assert.Equal(!encriptado, File.ReadAllText(archivo).Contains("Mono.Data.Sqlite"));

            // The one-argument read is the one used for the encrypted file.
            OrigenDeDatos leido = encriptado ? OrigenDeDatos.ObtenOrigenDeDatos(archivo) : OrigenDeDatos.ObtenOrigenDeDatos(archivo, false);
            Assert.Equal("Mono.Data.Sqlite", leido.Proveedor);
            Assert.Equal("Data Source=" + db, leido.CadenaDeConexion);
            Assert.Equal(2L, Convert.ToInt64(Nuevo(leido).ExecuteScalar("SELECT COUNT(*) FROM cliente")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OrigenDeDatos_ArchivoIncompletoDaNull(bool encriptado)
        {
            string archivo = Path.Combine(dir, "origen.cfg");
            OrigenDeDatos.FijaOrigenDeDatos(Origen(), archivo, encriptado);
            // A file cut to its first line and an empty file both read back as null.
            File.WriteAllLines(archivo, File.ReadAllLines(archivo).Take(1));
            Assert.Null(OrigenDeDatos.ObtenOrigenDeDatos(archivo, encriptado));
            File.WriteAllText(archivo, "");
            Assert.Null(OrigenDeDatos.ObtenOrigenDeDatos(archivo, encriptado));
        }

        [Fact]
        public void ExecuteNonQuery_ConParametros()
        {
            List<Parametro> p = Id(3);
            p.Add(new Parametro("@nombre", DbType.String, "Eva"));
            // Both calls affect exactly one row, whether the last argument is false or true.
            Assert.Equal(1, Nuevo().ExecuteNonQuery(p, false, "INSERT INTO cliente VALUES (@id, @nombre)", false));
            Assert.Equal(1, Nuevo().ExecuteNonQuery(Id(3), false, "UPDATE cliente SET nombre = 'Eva Ruiz' WHERE id = @id", true));
            Assert.Equal("Eva Ruiz", Nuevo().ExecuteScalar("SELECT nombre FROM cliente WHERE id = 3"));
        }

        [Fact]
        public void ExecuteReader_ConParametro()
        {
            Consultor c = Nuevo();
            using (IDataReader r = c.ExecuteReader(Id(2), false, "SELECT nombre FROM cliente WHERE id = @id", false))
            {
                Assert.True(r.Read());
                Assert.Equal("Luis", r.GetString(0));
                Assert.False(r.Read());
            }
            // ExecuteColumn returns the first column of each row, in query order.
            Assert.Equal(new[] { "Ana", "Luis" }, c.ExecuteColumn("SELECT nombre FROM cliente ORDER BY id", true));
        }

        [Fact]
        public void ExecuteDatasetYTable_ConParametro()
        {
            DataSet ds = Nuevo().ExecuteDataset(Id(1), false, "SELECT id, nombre FROM cliente WHERE id > @id", false);
            Assert.Equal("Luis", ds.Tables[0].Rows.Cast<DataRow>().Single()["nombre"]);
            DataTable t = Nuevo().ExecuteTable(Id(2), false, "SELECT nombre FROM cliente WHERE id <> @id", true);
            Assert.Equal("Ana", t.Rows.Cast<DataRow>().Single()[0]);
            // A statement that returns no result set gives null instead of an empty table.
            Assert.Null(Nuevo().ExecuteTable("DELETE FROM cliente WHERE id = 9"));
            // On a bare connection the factory is the connection's own.
            using (DbConnection conexion = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                conexion.ConnectionString = "Data Source=" + db;
                // The Consultor is built from a connection that is configured but not opened.
                Assert.Equal(2, new Consultor(conexion).ExecuteDataset("SELECT * FROM cliente").Tables[0].Rows.Count);
            }
        }

        [Fact]
        public void ExecuteScalarYColumn_ConParametro()
        {
            Assert.Equal("Ana", Nuevo().ExecuteScalar(Id(1), false, "SELECT nombre FROM cliente WHERE id = @id", false));
            // When no row matches, the scalar result is null.
            Assert.Null(Nuevo().ExecuteScalar(Id(7), false, "SELECT nombre FROM cliente WHERE id = @id", true));
            Assert.Equal(new[] { "Luis" }, Nuevo().ExecuteColumn(Id(1), false, "SELECT nombre FROM cliente WHERE id > @id", false));
        }

        [Fact]
        public void Transaccion_SeConfirmaYSeLeeLoPedido()
        {
            Consultor c = Nuevo();
            // The result of IniciaTransaccion goes in the last argument. Cuenta then sees 3 rows
            // through its own connection, which proves the insert was committed.
            Assert.Equal(1, c.ExecuteNonQuery(Id(5), false, "INSERT INTO cliente (id, nombre) VALUES (@id, 'Eva')", c.IniciaTransaccion()));
            Assert.Equal(3L, Cuenta());

            c = Nuevo();
            Assert.Equal(new[] { "Ana", "Luis", "Eva" }, c.ExecuteColumn("SELECT nombre FROM cliente ORDER BY id", c.IniciaTransaccion()));
            c = Nuevo();
            // Each read runs inside the transaction opened on its own Consultor, including reads
            // with parameters.
            Assert.Equal(new[] { "Eva" }, c.ExecuteColumn(Id(2), false, "SELECT nombre FROM cliente WHERE id > @id", c.IniciaTransaccion()));
            c = Nuevo();
            using (IDataReader r = c.ExecuteReader("SELECT COUNT(*) FROM cliente", c.IniciaTransaccion()))
            {
                Assert.True(r.Read());
                Assert.Equal(3L, Convert.ToInt64(r[0]));
            }
            c = Nuevo();
            Assert.Equal(1, c.ExecuteTable(Id(5), false, "SELECT * FROM cliente WHERE id = @id", c.IniciaTransaccion()).Rows.Count);
        }

        [Fact]
        public void Transaccion_UnaSentenciaFallidaSeRevierte()
        {
            // The second statement fails because its table is missing, so the row with id 8 must
            // not stay.
            const string sql = "INSERT INTO cliente VALUES (8, 'Eva'); INSERT INTO noexiste VALUES (1)";
            Consultor c = Nuevo();
            Assert.ThrowsAny<Exception>(() => c.ExecuteNonQuery(sql, c.IniciaTransaccion()));
            Assert.Equal(2L, Cuenta());

            c = Nuevo();
            Assert.ThrowsAny<Exception>(() => c.ExecuteNonQuery(sql, true));
            // With true as the last argument, the same Consultor and a new one both still count 2
            // rows.
            Assert.Equal(2L, Convert.ToInt64(c.ExecuteScalar("SELECT COUNT(*) FROM cliente")));
            Assert.Equal(2L, Cuenta());
        }

        [Fact]
        public void ObtenEsquema()
        {
            Consultor c = Nuevo();
            DataTable tablas = c.ObtenEsquema("Tables");
            Assert.Contains(tablas.Rows.Cast<DataRow>(), r => "cliente".Equals(r["TABLE_NAME"]));
            // An unknown schema collection gives null instead of an exception.
            Assert.Null(c.ObtenEsquema("NoExiste"));
        }

        [Fact]
        public void FechaToIntYFechaToANSI()
        {
            // FechaToInt counts days from 1 Jan 1900, which is day 0 whatever the time. A hundred
            // years of 365 days plus 24 leap days gives 36524 for 1 Jan 2000.
            Assert.Equal(36524, Consultor.FechaToInt(2000, 1, 1));
            Assert.Equal(0, Consultor.FechaToInt(new DateTime(1900, 1, 1, 23, 59, 0)));
            // FechaToANSI writes year, month and day, a space, then 24-hour time.
            Assert.Equal("20001231 13:05:06", Consultor.FechaToANSI(new DateTime(2000, 12, 31, 13, 5, 6)));
        }

        [Fact]
        public void Dialogo_AceptarGuardaElOrigenElegido()
        {
            string archivo = Path.Combine(dir, "odbc.cfg");
            OrigenDeDatos elegido;
            using (new Responde<DataConnectionDialog>(d =>
            {
                ComboBox origenes = (ComboBox)d.Controls["dataSourceComboBox"];
                // The dialog lists six data sources, and the last one offers four providers.
                Assert.Equal(6, origenes.Items.Count);
                Assert.Equal(4, ((DataSource)origenes.Items[5]).Providers.Count);
                origenes.SelectedItem = DataSource.OdbcDataSource;
                d.Controls["connectionStringTextBox"].Text = "Driver=SQLite3;Database=" + db;
                ((Button)d.Controls["acceptButton"]).PerformClick();
            }))
                elegido = OrigenDeDatos.FijaOrigenDeDatos(archivo, false);

            // Accepting the dialog saves the chosen source and returns it, with ODBC mapped to
            // System.Data.Odbc.
            Assert.Equal("System.Data.Odbc", elegido.Proveedor);
            Consultor c = Nuevo(OrigenDeDatos.ObtenOrigenDeDatos(archivo, false));
            // Through ODBC the query uses the positional "?" placeholder, even though the
            // parameter keeps the name @id.
            Assert.Equal("Luis", c.ExecuteScalar(Id(2), false, "SELECT nombre FROM cliente WHERE id = ?", false));
            Assert.Equal(2, c.ExecuteTable("SELECT * FROM cliente").Rows.Count);
        }

        [Fact]
        public void Dialogo_CancelarNoDaOrigen()
        {
            string archivo = Path.Combine(dir, "nuevo.cfg");
            using (new Responde<DataConnectionDialog>(d => ((Button)d.Controls["cancelButton"]).PerformClick()))
                Assert.Null(OrigenDeDatos.FijaOrigenDeDatos(archivo));
            // Cancelling returns null and writes no file.
            Assert.False(File.Exists(archivo));
            // A missing file opens the dialog too.
            using (new Responde<DataConnectionDialog>(d => d.Close()))
                Assert.Null(OrigenDeDatos.ObtenOrigenDeDatos(archivo));
        }
    }
}
