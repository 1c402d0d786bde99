using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BelneTra.Controles.Grid;
using Xunit;

namespace BelneTra.Tests
{
    public class ExportacionTests : IDisposable
    {
        const string SS = "urn:schemas-microsoft-com:office:spreadsheet";
        static readonly DateTime F1 = new DateTime(2024, 1, 2), F2 = new DateTime(2024, 3, 4, 10, 30, 0);

        readonly Form Ventana = new Form();
        readonly SmartGrid Tabla;
        readonly string Carpeta = Path.Combine(Path.GetTempPath(), "EXPORTA_" + Guid.NewGuid().ToString("N"));

        public ExportacionTests()
        {
            Directory.CreateDirectory(Carpeta);
            DataTable T = new DataTable();
            T.Columns.Add("Nombre");
            T.Columns.Add("Cantidad", typeof(int));
            T.Columns.Add("Fecha", typeof(DateTime));
            T.Columns.Add("Nota");
            T.Columns.Add("Clave");
            T.Rows.Add("Ana", 5, F1, "uno, dos", "x1");
            T.Rows.Add("Luis <b>&", 12, F2, null, "x2");
            T.Rows.Add("Eva", 7, F1, "tres", "x3");
            Tabla = NuevaTabla(Ventana, T);
            Tabla.Grid.Columns["Clave"].Visible = false;
        }

        /// <summary>A SmartGrid on a shown form, bound to the table.</summary>
        internal static SmartGrid NuevaTabla(Form F, DataTable T)
        {
            SmartGrid G = new SmartGrid();
            G.Dock = DockStyle.Fill;
            F.Controls.Add(G);
            F.Show();
            G.DataSource = T;
            Application.DoEvents();
            return G;
        }

        /// <summary>A rule colouring the rows whose first column is exactly the text.</summary>
        internal static CondicionMarcado Regla(string Texto, Color Fondo, Color Letra)
        {
            CondicionMarcado R = new CondicionMarcado();
            R.Categoria = TipoCondicion.Texto;
            R.ComparacionTexto = ComparadoresTexto.Igual;
            R.CampoAComparar = 0;
            R.CampoComparador1 = R.CampoComparador2 = -1;
            R.ValorComparacion1 = Texto;
            R.FormatoRegistro = Formato.Especial;
            R.Fondo = Fondo;
            R.Letra = Letra;
            return R;
        }

        public void Dispose()
        {
            Ventana.Dispose();
            Directory.Delete(Carpeta, true);
        }

        string Exporta(string Extension)
        {
            string Archivo = Path.Combine(Carpeta, "tabla" + Extension);
            using (Exporter X = new Exporter(Tabla.Grid, Archivo))
                Assert.Equal(DialogResult.OK, X.ShowDialog());
            return Archivo;
        }

        static XmlNamespaceManager Espacios(XmlDocument D)
        {
            XmlNamespaceManager N = new XmlNamespaceManager(D.NameTable);
            N.AddNamespace("ss", SS);
            N.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
            return N;
        }

        static string Atributo(XmlNode Nodo, string Nombre)
        {
            XmlAttribute A = Nodo.Attributes[Nombre, SS];
            return A == null ? null : A.Value;
        }

        /// <summary>Interior and font colour of the style a cell names.</summary>
        static string Colores(XmlDocument D, XmlNode Celda)
        {
            XmlNode S = D.SelectSingleNode("//ss:Style[@ss:ID='" + Atributo(Celda, "StyleID") + "']", Espacios(D));
            return Atributo(S.SelectSingleNode("ss:Interior", Espacios(D)), "Color") + "/" + Atributo(S.SelectSingleNode("ss:Font", Espacios(D)), "Color");
        }

        [Fact]
        public void MenuExportaXlsConTitulosTiposYColorDeRegla()
        {
            Tabla.Marcados.Add(Regla("Eva", Color.Orange, Color.Navy));
            Tabla.GridLines = true;
            string Archivo = Path.Combine(Carpeta, "menu.xls");
            // Fills the save dialog with the file name and accepts it.
            Timer Reloj = new Timer();
            Reloj.Interval = 300;
            Reloj.Tick += delegate
            {
                Form Dialogo = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Ventana && !(f is Exporter));
                if (Dialogo == null) return;
                Reloj.Stop();
                Control Nombre = Todos(Dialogo).First(c => c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList);
                Nombre.Text = Archivo;
                ((Button)Dialogo.AcceptButton).PerformClick();
            };
            Reloj.Start();
            ToolStripMenuItem BXport = (ToolStripMenuItem)typeof(SmartGrid).GetField("BXport", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tabla);
            BXport.PerformClick();
            Reloj.Dispose();

            XmlDocument D = new XmlDocument();
            D.Load(Archivo);
            XmlNamespaceManager N = Espacios(D);
            XmlNode Hoja = D.SelectSingleNode("/ss:Workbook/ss:Worksheet[@ss:Name='Info']", N);
            XmlNodeList Filas = Hoja.SelectNodes("ss:Table/ss:Row", N);
            Assert.Equal(5, Filas.Count);
            XmlNodeList Titulo = Filas[0].SelectNodes("ss:Cell", N);
            Assert.Equal(new[] { "2", "1" }, new[] { Atributo(Titulo[0], "MergeAcross"), Atributo(Titulo[1], "MergeAcross") });
            Assert.Equal("Registros: 3", Titulo[1].InnerText);
            Assert.Equal("2", Hoja.SelectSingleNode("x:WorksheetOptions/x:SplitHorizontal", N).InnerText);
            Assert.Equal(new[] { "Nombre", "Cantidad", "Fecha", "Nota" }, Filas[1].SelectNodes("ss:Cell", N).Cast<XmlNode>().Select(c => c.InnerText));

            XmlNodeList Datos = Filas[3].SelectNodes("ss:Cell", N);
            Assert.Equal(4, Datos.Count);
            Assert.Equal(new[] { "String", "Number", "DateTime" }, Datos.Cast<XmlNode>().Take(3).Select(c => Atributo(c.FirstChild, "Type")));
            Assert.Equal("12", Datos[1].InnerText);
            Assert.Equal("2024-03-04T10:30:00.000", Datos[2].InnerText);
            Assert.False(Datos[3].HasChildNodes);
            Assert.Equal("#FFFFFF/#000000", Colores(D, Datos[0]));
            Assert.Equal("#FFA500/#000080", Colores(D, Filas[4].FirstChild));
            Assert.Equal(4, D.SelectNodes("//ss:Style[@ss:ID='" + Atributo(Datos[0], "StyleID") + "']/ss:Borders/ss:Border", N).Count);
        }

        static IEnumerable<Control> Todos(Control Padre)
        {
            foreach (Control C in Padre.Controls)
            {
                yield return C;
                foreach (Control H in Todos(C)) yield return H;
            }
        }

        [Fact]
        public void SinListaDeColoresXlsYHtmlSalenEnBlancoYNegro()
        {
            XmlDocument D = new XmlDocument();
            D.Load(Exporta(".xls"));
            XmlNodeList Filas = D.SelectNodes("//ss:Row", Espacios(D));
            Assert.Equal(5, Filas.Count);
            Assert.Equal("#FFFFFF/#000000", Colores(D, Filas[4].FirstChild));

            string Html = File.ReadAllText(Exporta(".html"));
            Assert.Equal(5, Html.Split(new[] { "<tr>" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Exportacion HTML - Registros: 3", Html);
            Assert.Contains(">Luis &lt;b&gt;&amp;</td>", Html);
            Assert.Contains("bgcolor=\"#FFFFFF\" style=\"font-size: 12px;color: #000000;\" >Eva<", Html);
            Assert.Contains("style=\"font-weight:bold;font-size: 12px;color: #000000;\" >Nota<", Html);
            Assert.DoesNotContain("x2", Html);
        }

        [Fact]
        public void CsvCitaLasComasYDejaVaciosLosNulos()
        {
            string[] Lineas = File.ReadAllLines(Exporta(".csv"));
            Assert.Equal(new[] { "Nombre,Cantidad,Fecha,Nota", "Ana,5," + F1 + ",\"uno, dos\"", "Luis <b>&,12," + F2 + ",", "Eva,7," + F1 + ",tres" }, Lineas);
        }

        [Fact]
        public void TxtSeparaPorTabuladores()
        {
            string[] Lineas = File.ReadAllLines(Exporta(".TXT"));
            Assert.Equal(new[] { "Nombre\tCantidad\tFecha\tNota", "Ana\t5\t" + F1 + "\tuno, dos", "Luis <b>&\t12\t" + F2 + "\t", "Eva\t7\t" + F1 + "\ttres" }, Lineas);
        }
    }
}
