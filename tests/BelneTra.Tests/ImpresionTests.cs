using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BelneTra.Controles.Grid;
using Xunit;

namespace BelneTra.Tests
{
    /// <summary>
    /// Pages are drawn on bitmaps (no printer is needed). Each page is read back as the run of
    /// colours down the right edge: H header, W white row, O orange row, | a border line.
    /// </summary>
    public class ImpresionTests : IDisposable
    {
        const int Renglones = 150;
        const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;

        readonly Form Ventana = new Form();
        readonly SmartGrid Tabla;
        readonly List<CondicionMarcado> Colores = new List<CondicionMarcado>();

        public ImpresionTests()
        {
            DataTable T = new DataTable();
            T.Columns.Add("Nombre");
            T.Columns.Add("Clave");
            T.Columns.Add("Cantidad", typeof(int));
            for (int i = 0; i < Renglones; i++) T.Rows.Add(i == 1 ? "Eva" : "N" + i, "x", i);
            Tabla = ExportacionTests.NuevaTabla(Ventana, T);
            Tabla.Grid.Columns["Clave"].Visible = false;
            for (int i = 0; i < Renglones; i++)
                Colores.Add(i == 1 ? ExportacionTests.Regla("Eva", Color.Orange, Color.Navy) : new CondicionMarcado());
        }

        public void Dispose()
        {
            Ventana.Dispose();
        }

        static PrintDocument Documento()
        {
            PrintDocument D = new PrintDocument();
            D.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);
            return D;
        }

        /// <summary>Draws one page on a bitmap and reads it back; Bordes counts the dark runs along the header.</summary>
        static string Pagina(Rectangle Area, Func<Graphics, bool> Dibuja, out bool Mas, out int Bordes)
        {
            using (Bitmap B = new Bitmap(Area.Right + 40, Area.Bottom + 40))
            {
                using (Graphics g = Graphics.FromImage(B)) Mas = Dibuja(g);
                StringBuilder S = new StringBuilder();
                for (int y = Area.Top; y < Area.Bottom; y++)
                {
                    int C = B.GetPixel(Area.Right - 3, y).ToArgb();
                    char L = C == Color.LightGray.ToArgb() ? 'H' : C == Color.White.ToArgb() ? 'W' : C == Color.Orange.ToArgb() ? 'O' : C == 0 ? ' ' : '|';
                    if (S.Length == 0 || S[S.Length - 1] != L) S.Append(L);
                }
                Func<int, bool> Negro = x => B.GetPixel(x, Area.Top + 1).ToArgb() == Color.Black.ToArgb();
                Bordes = 0;
                for (int x = Area.Left - 3; x < Area.Right + 3; x++)
                    if (Negro(x) && !Negro(x - 1)) Bordes++;
                return S.ToString().Trim();
            }
        }

        static List<string> Paginas(Rectangle Area, Func<Graphics, bool> Dibuja)
        {
            List<string> L = new List<string>();
            bool Mas = true;
            int Bordes;
            while (Mas && L.Count < 50)
            {
                L.Add(Pagina(Area, Dibuja, out Mas, out Bordes));
                Assert.Equal(3, Bordes);
            }
            return L;
        }

        static int Filas(IEnumerable<string> Paginas)
        {
            return Paginas.Sum(p => p.Count(c => c == 'W' || c == 'O'));
        }

        [Fact]
        public void PrintPageDibujaTodasLasPaginasConTitulosYColorDeRegla()
        {
            PrintDocument PDoc = (PrintDocument)typeof(SmartGrid).GetField("PDoc", Privado).GetValue(Tabla);
            PDoc.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);
            Tabla.Printer.InitializeForPrint(Tabla.Grid, PDoc);
            Tabla.Printer.SetFormatColors(Colores);
            MethodInfo PrintPage = typeof(SmartGrid).GetMethod("PDoc_PrintPage", Privado);
            Rectangle Area = PDoc.DefaultPageSettings.Bounds;

            List<string> L = Paginas(Area, g =>
            {
                PrintPageEventArgs e = new PrintPageEventArgs(g, Area, Area, PDoc.DefaultPageSettings);
                PrintPage.Invoke(Tabla, new object[] { PDoc, e });
                return e.HasMorePages;
            });
            Assert.InRange(L.Count, 2, 10);
            Assert.All(L, p => Assert.StartsWith("|H|W", p));
            Assert.StartsWith("|H|W|O|W|", L[0]);
            Assert.Equal(1, L.Sum(p => p.Count(c => c == 'O')));
            Assert.Equal(Renglones, Filas(L));
            // Every page but the last is full: no page holds fewer rows than the next one.
            Assert.True(L.Take(L.Count - 1).All(p => p.Length >= L.Last().Length));
        }

        [Fact]
        public void CadaImpresionEmpiezaEnElPrimerRenglon()
        {
            GridPrinter P = new GridPrinter();
            PrintDocument D = Documento();
            Rectangle Area = D.DefaultPageSettings.Bounds;
            P.InitializeForPrint(Tabla.Grid, D);
            P.SetFormatColors(Colores);
            bool Mas;
            int Bordes;
            string Primera = Pagina(Area, P.DrawDataGridView, out Mas, out Bordes);
            Assert.True(Mas);

            // Printing the same document again (as the preview's print button does) starts over.
            typeof(PrintDocument).GetMethod("OnBeginPrint", Privado).Invoke(D, new object[] { new PrintEventArgs() });
            Assert.Equal(Primera, Pagina(Area, P.DrawDataGridView, out Mas, out Bordes));

            // A new document starts at the first row and forgets the colours.
            P.InitializeForPrint(Tabla.Grid, Documento());
            List<string> L = Paginas(Area, P.DrawDataGridView);
            Assert.Equal(Renglones, Filas(L));
            Assert.DoesNotContain(L, p => p.Contains("O"));
        }
    }
}
