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
    /// Pages are printed on bitmaps (no printer is needed). Each page is read back as the run of
    /// colours down the right edge: H header, W white row, O orange row, | a border line.
    /// </summary>
    public class ImpresionTests : IDisposable
    {
        const int Renglones = 150;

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

        /// <summary>A document whose pages the GridPrinter draws, as a program using it prints.</summary>
        static PrintDocument Documento(GridPrinter P)
        {
            PrintDocument D = new PrintDocument();
            D.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);
            D.PrintPage += (s, e) => e.HasMorePages = P.DrawDataGridView(e.Graphics);
            return D;
        }

        /// <summary>
        /// Prints the document as PrintDocument.Print does, raising its BeginPrint and then PrintPage for each
        /// page, on bitmaps: Print itself wants an installed printer. Each page is read back by Lee.
        /// </summary>
        static List<string> Imprime(PrintDocument D)
        {
            const BindingFlags Protegido = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(PrintDocument).GetMethod("OnBeginPrint", Protegido).Invoke(D, new object[] { new PrintEventArgs() });
            Rectangle Area = D.DefaultPageSettings.Bounds;
            List<string> L = new List<string>();
            bool Mas = true;
            while (Mas && L.Count < 50)
                using (Bitmap B = new Bitmap(Area.Right + 40, Area.Bottom + 40))
                {
                    using (Graphics g = Graphics.FromImage(B))
                    {
                        PrintPageEventArgs e = new PrintPageEventArgs(g, Area, Area, D.DefaultPageSettings);
                        typeof(PrintDocument).GetMethod("OnPrintPage", Protegido).Invoke(D, new object[] { e });
                        Mas = e.HasMorePages;
                    }
                    int Bordes;
                    L.Add(Lee(B, Area, out Bordes));
                    Assert.Equal(3, Bordes);
                }
            return L;
        }

        /// <summary>Reads a printed page back; Bordes counts the dark runs along the header.</summary>
        static string Lee(Bitmap B, Rectangle Area, out int Bordes)
        {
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

        static int Filas(IEnumerable<string> Paginas)
        {
            return Paginas.Sum(p => p.Count(c => c == 'W' || c == 'O'));
        }

        [Fact]
        public void PrintPageDibujaTodasLasPaginasConTitulosYColorDeRegla()
        {
            PrintDocument PDoc = (PrintDocument)typeof(SmartGrid).GetField("PDoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tabla);
            PDoc.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40);
            Tabla.Printer.InitializeForPrint(Tabla.Grid, PDoc);
            Tabla.Printer.SetFormatColors(Colores);

            List<string> L = Imprime(PDoc);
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
            PrintDocument D = Documento(P);
            P.InitializeForPrint(Tabla.Grid, D);
            P.SetFormatColors(Colores);
            List<string> Primera = Imprime(D);
            // Printing the same document again (the preview, then the printer) starts over.
            Assert.Equal(Primera, Imprime(D));

            // A new document starts at the first row and forgets the colours.
            D = Documento(P);
            P.InitializeForPrint(Tabla.Grid, D);
            List<string> L = Imprime(D);
            Assert.Equal(Renglones, Filas(L));
            Assert.DoesNotContain(L, p => p.Contains("O"));
        }
    }
}
