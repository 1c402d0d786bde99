/*
 * Checks that a SmartGrid's visible rows are exported to XML spreadsheet (.xls), HTML, CSV and
 * tab-separated text, both through the Exporter dialog and through the grid's header menu. Each
 * test gets its own form with a grid bound to a three-row table whose "Clave" column is hidden,
 * plus a fresh temporary folder that Dispose deletes. Exporta runs an Exporter on a path and
 * expects OK. Espacios, Atributo and Colores read the spreadsheet XML by going from a cell to the
 * ss:Style it names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BelneTra.Controles.Grid;
using Xunit;
using static BelneTra.Tests.Ayuda;

namespace BelneTra.Tests
{
    public class ExportacionTests : IDisposable
    {
        /// <summary>
        /// The XPath queries register this URI under the prefix "ss", and Atributo looks attributes
        /// up in it.
        /// </summary>
        const string SS = "urn:schemas-microsoft-com:office:spreadsheet";
        /// <summary>
        /// The expected CSV and TXT lines join these dates into strings with the current culture's
        /// default DateTime format, so the exporter must write them the same way.
        /// </summary>
        static readonly DateTime F1 = new DateTime(2024, 1, 2), F2 = new DateTime(2024, 3, 4, 10, 30, 0);

        readonly Form Ventana = new Form();
        readonly SmartGrid Tabla;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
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
            // Row one has a comma in its note, which CSV must quote. Row two has markup
            // characters, which HTML must escape, and a null note, which must come out as an empty
            // field.
            T.Rows.Add("Ana", 5, F1, "uno, dos", "x1");
            T.Rows.Add("Luis <b>&", 12, F2, null, "x2");
            T.Rows.Add("Eva", 7, F1, "tres", "x3");
            Tabla = NuevaTabla(Ventana, T);
            // It is hidden after binding. The tests expect four header cells and no "x2" anywhere,
            // so only visible columns are exported.
            Tabla.Grid.Columns["Clave"].Visible = false;
        }

        /// <summary>A SmartGrid on a shown form, bound to the table.</summary>
        internal static SmartGrid NuevaTabla(Form F, DataTable T)
        {
            // The form is shown before the grid is bound, and DoEvents processes pending messages
            // before the grid is returned.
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
            // The recursive delete also removes every file the tests exported.
            Directory.Delete(Carpeta, true);
        }

        string Exporta(string Extension)
        {
            // The extension picks the format. ".TXT" in capitals is expected to give tab-separated
            // text.
            string Archivo = Path.Combine(Carpeta, "tabla" + Extension);
            using (Exporter X = new Exporter(Tabla.Grid, Archivo))
                Assert.Equal(DialogResult.OK, X.ShowDialog());
            return Archivo;
        }

        static XmlNamespaceManager Espacios(XmlDocument D)
        {
            XmlNamespaceManager N = new XmlNamespaceManager(D.NameTable);
            N.AddNamespace("ss", SS);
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
            // Finds the ss:Style whose ss:ID matches the cell's ss:StyleID and joins its Interior
            // and Font colours with "/". For orange on navy this gives "#FFA500/#000080".
            XmlNode S = D.SelectSingleNode("//ss:Style[@ss:ID='" + Atributo(Celda, "StyleID") + "']", Espacios(D));
            return Atributo(S.SelectSingleNode("ss:Interior", Espacios(D)), "Color") + "/" + Atributo(S.SelectSingleNode("ss:Font", Espacios(D)), "Color");
        }

        [Fact]
        public void MenuExportaXlsConFilasValoresYColorDeRegla()
        {
            // The rule paints the "Eva" row orange with navy letters. Only that row's colours
            // change.
            Tabla.Marcados.Add(Regla("Eva", Color.Orange, Color.Navy));
            string Archivo = Path.Combine(Carpeta, "menu.xls");
            // Types the file name in the save dialog and accepts it.
            using (new Responde<Form>(Dialogo =>
            {
                // The file name goes into the first ComboBox that accepts typed text, because
                // DropDownList combos take no free text.
                Todos(Dialogo).First(c => c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList).Text = Archivo;
                ((Button)Dialogo.AcceptButton).PerformClick();
            }))
            {
                // A right click on the first header opens the grid's menu, and the export item
                // then opens the save dialog that Responde answers.
                ClickEnEncabezado(Tabla, 0);
                Campo<ToolStripItem>(Tabla, "BXport").PerformClick();
            }

            XmlDocument D = new XmlDocument();
            D.Load(Archivo);
            XmlNamespaceManager N = Espacios(D);
            // Five rows: one before the header, the header at index 1, and the three data rows.
            XmlNodeList Filas = D.SelectNodes("/ss:Workbook/ss:Worksheet[@ss:Name='Info']/ss:Table/ss:Row", N);
            Assert.Equal(5, Filas.Count);
            Assert.Equal(new[] { "Nombre", "Cantidad", "Fecha", "Nota" }, Filas[1].SelectNodes("ss:Cell", N).Cast<XmlNode>().Select(c => c.InnerText));
            // Mono sorts the rows on the right click: each is found by its name.
            Func<string, XmlNode> Fila = Nombre => Filas.Cast<XmlNode>().Single(f => f.FirstChild.InnerText == Nombre);
            Assert.Equal("12", Fila("Luis <b>&").ChildNodes[1].InnerText);
            // Rows with no matching rule keep white on black.
            Assert.Equal("#FFFFFF/#000000", Colores(D, Fila("Luis <b>&").FirstChild));
            Assert.Equal("#FFA500/#000080", Colores(D, Fila("Eva").FirstChild));
        }

        /// <summary>
        /// Depth-first: each control comes before its own children.
        /// </summary>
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
            // No rule was added here, so the last row ("Eva") is also white on black.
            Assert.Equal("#FFFFFF/#000000", Colores(D, Filas[4].FirstChild));

            string Html = File.ReadAllText(Exporta(".html"));
            // Splitting on "<tr>" gives one more piece than there are rows, so five table rows are
            // expected.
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
            // Only the note with a comma is quoted. The null note leaves a trailing comma, and
            // "<b>&" is written unescaped.
            Assert.Equal(new[] { "Nombre,Cantidad,Fecha,Nota", "Ana,5," + F1 + ",\"uno, dos\"", "Luis <b>&,12," + F2 + ",", "Eva,7," + F1 + ",tres" }, Lineas);

            // An export that fails says so
            using (Exporter X = new Exporter(Tabla.Grid, Path.Combine(Carpeta, "no", "tabla.csv")))
                Assert.Equal(DialogResult.Abort, X.ShowDialog());
        }

        [Fact]
        public void TxtSeparaPorTabuladores()
        {
            // The comma in "uno, dos" is not quoted here, because tabs separate the fields.
            string[] Lineas = File.ReadAllLines(Exporta(".TXT"));
            Assert.Equal(new[] { "Nombre\tCantidad\tFecha\tNota", "Ana\t5\t" + F1 + "\tuno, dos", "Luis <b>&\t12\t" + F2 + "\t", "Eva\t7\t" + F1 + "\ttres" }, Lineas);
        }
    }
}
