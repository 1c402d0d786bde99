/*
 * Exercises the filter boxes a SmartGrid places over its columns: text typed in them, the strip's
 * layout, copying filters, operators and table base filters, on-demand refresh, error reporting
 * and rebinding. Each test shows a 700x500 form holding a 500x376 SmartGrid bound to six Personas
 * rows, with message-box errors off. As the assertions show, a box keeps the rows whose column
 * contains its text, ignoring case, with numbers treated as text and quotes and wildcards taken
 * literally. Nombres reads the names in display order, and that order is what the tests compare.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BelneTra.Controles.Grid;
using BelneTra.Controles.Grid.GridViewExtensions;
using BelneTra.Controles.Grid.GridViewExtensions.GridFilters;
using Xunit;
using static BelneTra.Tests.Ayuda;

namespace BelneTra.Tests
{
    /// <summary>
    /// The filter boxes over the SmartGrid's columns (Id, Nombre, Ciudad), typed into as a user does.
    /// </summary>
    public class FiltrosTests : IDisposable
    {
        readonly Form Ventana = new Form();
        readonly SmartGrid Sg;

        public FiltrosTests()
        {
            // The form is big enough for the 500x376 grid, whose pixel bounds the layout test
            // checks exactly.
            Ventana.Size = new Size(700, 500);
            Ventana.Show();
            Sg = NuevaRejilla();
        }

        public void Dispose() { Ventana.Dispose(); }

        static DataTable Personas()
        {
            // The table name matters: BaseFilters is keyed by it in
            // OperadorOrYFiltroBaseDeLaTabla.
            DataTable t = new DataTable("Personas");
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("Nombre", typeof(string));
            t.Columns.Add("Ciudad", typeof(string));
            // Ids 1, 12 and 21 contain "1" for the numeric test. The names with ', %, [ and *
            // check literal matching.
            t.Rows.Add(1, "Ana", "Lima");
            t.Rows.Add(2, "Juan", "Quito");
            t.Rows.Add(12, "Mariana", "Lima");
            t.Rows.Add(21, "O'Neil", "Cusco");
            t.Rows.Add(3, "Paz 100%", "Quito");
            t.Rows.Add(4, "Luz [*]", "Lima");
            return t;
        }

        SmartGrid NuevaRejilla()
        {
            SmartGrid g = new SmartGrid();
            g.Size = new Size(500, 376);
            // A rejected filter opens no message box unless a test turns this mode on itself.
            g.MessageErrorMode = FilterErrorModes.Off;
            Ventana.Controls.Add(g);
            g.DataSource = Personas();
            // Pending messages are processed after binding, before any test reads the filter
            // boxes.
            Application.DoEvents();
            return g;
        }

        /// <summary>
        /// GetGridFilters is indexed by column position, and the filter's control is cast to a
        /// TextBox.
        /// </summary>
        static TextBox Caja(SmartGrid g, int col) { return (TextBox)g.GetGridFilters()[col].FilterControl; }
        TextBox Caja(int col) { return Caja(Sg, col); }

        static string Nombres(SmartGrid g)
        {
            List<string> n = new List<string>();
            // The rows are read in the grid's current order, so the joined string reflects both
            // filtering and order.
            foreach (DataGridViewRow r in g.Grid.Rows) n.Add((string)r.Cells["Nombre"].Value);
            return string.Join(",", n);
        }
        string Nombres() { return Nombres(Sg); }

        /// <summary>Red pixels of the top-left cell, as the grid paints it.</summary>
        static int Rojos(DataGridView g)
        {
            // Column and row -1 give the top-left header cell. The whole grid is drawn to a
            // bitmap, and only exact Color.Red pixels inside that cell are counted.
            Rectangle r = g.GetCellDisplayRectangle(-1, -1, false);
            int n = 0;
            using (Bitmap b = new Bitmap(g.Width, g.Height))
            {
                g.DrawToBitmap(b, new Rectangle(0, 0, g.Width, g.Height));
                for (int x = r.Left; x < r.Right; x++)
                    for (int y = r.Top; y < r.Bottom; y++)
                        if (b.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()) n++;
            }
            return n;
        }

        [Fact]
        public void EscribirEnUnaCajaFiltraYMarcaElContador()
        {
            int despues = 0;
            Sg.AfterFiltersChanged += delegate { despues++; };
            Assert.Equal(3, Sg.GetGridFilters().Count);
            // The box sits inside a strip, and the strip sits inside the SmartGrid.
            Assert.Same(Sg, Caja(1).Parent.Parent);

            Caja(1).Text = "ana";
            // "ana" matches "Ana" and "Mariana" regardless of case, and the change raises
            // AfterFiltersChanged once.
            Assert.Equal("Ana,Mariana", Nombres());
            Assert.Equal(1, despues);
            DataGridViewCell esquina = Sg.Grid.TopLeftHeaderCell;
            // The corner shows how many rows are left, in red bold while a filter is active and in
            // black with "6" once cleared.
            Assert.Equal("2", esquina.Value);
            Assert.Equal(Color.Red, esquina.Style.ForeColor);
            Assert.True(esquina.Style.Font.Bold);
            Assert.True(Rojos(Sg.Grid) > 0, "the counter is drawn in red");

            Caja(1).Text = "";
            Assert.Equal(6, Sg.Grid.RowCount);
            Assert.Equal("6", esquina.Value);
            Assert.Equal(Color.Black, esquina.Style.ForeColor);
        }

        [Fact]
        public void FiltrosOcultaYMuestraLaFranjaYLaRejillaTomaSuEspacio()
        {
            // The menu's Filtros option, as the user clicks it.
            Action filtros = () => { ClickEnEncabezado(Sg, 1); Campo<ToolStripItem>(Sg, "BFilter").PerformClick(); };
            Control franja = Caja(0).Parent;
            // With the strip on top (0 to 24), the grid starts at 25 and is 350 high.
            Assert.Equal(new Rectangle(0, 25, 500, 350), Sg.Grid.Bounds);
            Assert.Equal(new Rectangle(0, 0, 500, 24), franja.Bounds);
            Assert.True(franja.Visible);

            filtros();
            Assert.Equal(FilterPosition.Off, Sg.FilterBoxPosition);
            // When the strip is Off, the grid takes the whole 500x376.
            Assert.Equal(new Rectangle(0, 0, 500, 376), Sg.Grid.Bounds);
            Assert.False(franja.Visible);
            filtros();
            Assert.Equal(new Rectangle(0, 25, 500, 350), Sg.Grid.Bounds);
            Assert.True(franja.Visible);

            // Below the grid, and the toggle comes back to Bottom.
            Sg.FilterBoxPosition = FilterPosition.Bottom;
            // With the strip at the bottom, the grid is 351 high and the strip starts at 352.
            Assert.Equal(new Rectangle(0, 0, 500, 351), Sg.Grid.Bounds);
            Assert.Equal(new Rectangle(0, 352, 500, 24), franja.Bounds);
            filtros();
            // Two toggles go Off and then back to Bottom, so the toggle remembers the earlier
            // position instead of defaulting to the top.
            filtros();
            Assert.Equal(FilterPosition.Bottom, Sg.FilterBoxPosition);
            Assert.Equal(new Rectangle(0, 352, 500, 24), franja.Bounds);
        }

        [Fact]
        public void LasCajasSiguenALasColumnasAlCambiarAnchoOcultarYDesplazar()
        {
            Sg.Grid.Columns[0].Width = 150;
            // Each box starts where the previous column ends: the 150-wide first column puts box 1
            // 150 pixels to the right.
            Assert.Equal(Caja(0).Left + 150, Caja(1).Left);
            Assert.Equal(150, Caja(0).Width);
            Sg.Grid.Columns[1].Visible = false;
            Sg.Grid.Refresh();
            Assert.False(Caja(1).Visible);
            // A hidden column's box is hidden, and the next box moves into its place.
            Assert.Equal(Caja(0).Right, Caja(2).Left);
            Sg.Grid.Columns[1].Visible = true;
            // The 400-wide third column makes the grid wider than its 500 pixels, so it can scroll
            // horizontally.
            Sg.Grid.Columns[2].Width = 400;
            int antes = Caja(0).Left;
            // The user drags the scroll bar past the first column.
            ScrollBar barra = (ScrollBar)typeof(DataGridView).GetProperty("HorizontalScrollBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sg.Grid, null);
            Application.DoEvents();
            barra.Value = 150;
            typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(barra,
                new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, 0, 150, ScrollOrientation.HorizontalScroll) });
            Sg.Grid.Refresh();
            // Scrolling 150 pixels takes the 150-wide first column out of view, so its box hides
            // and box 1 moves to where box 0 was.
            Assert.False(Caja(0).Visible);
            Assert.Equal(antes, Caja(1).Left);
        }

        [Fact]
        public void GetFiltersYSetFiltersDanLasMismasFilasEnOtraRejilla()
        {
            // "[*" must match literally. Together with "lima", only "Luz [*]" is left.
            Caja(1).Text = "[*";
            Caja(2).Text = "lima";
            string[] filtros = Sg.GetFilters();
            Assert.Equal("Luz [*]", Nombres());

            SmartGrid otra = NuevaRejilla();
            // The copied strings restore both the box texts and the rows, and a box with no filter
            // stays empty.
            otra.SetFilters(filtros);
            Assert.Equal("Luz [*]", Nombres(otra));
            Assert.Equal("[*", Caja(otra, 1).Text);
            Assert.Equal("", Caja(otra, 0).Text);
        }

        [Fact]
        public void ComillasYComodinesSeBuscanTalCual()
        {
            // The user types ', % and * as they are, and each finds only the name that contains
            // that character.
            Caja(1).Text = "o'n";
            Assert.Equal("O'Neil", Nombres());
            Caja(1).Text = "%";
            Assert.Equal("Paz 100%", Nombres());
            Caja(1).Text = "*";
            Assert.Equal("Luz [*]", Nombres());
        }

        [Fact]
        public void UnaColumnaNumericaSeFiltraComoTexto()
        {
            Caja(0).Text = "1";
            // "1" matches Ids 1, 12 and 21 but not 2, 3 or 4.
            Assert.Equal("Ana,Mariana,O'Neil", Nombres());
        }

        [Fact]
        public void OperadorOrYFiltroBaseDeLaTabla()
        {
            // With Or, rows matching either box stay: "juan" or "cusco".
            Sg.Operator = LogicalOperators.Or;
            Caja(1).Text = "juan";
            Caja(2).Text = "cusco";
            Assert.Equal("Juan,O'Neil", Nombres());

            // The base filter is stored under the table name and read back through
            // CurrentTableBaseFilter. It is combined with And by default, so of Juan (2) and
            // O'Neil (21) only Juan is kept.
            Sg.BaseFilters["Personas"] = "Id < 20";
            Assert.Equal("Id < 20", Sg.CurrentTableBaseFilter);
            Sg.RefreshFilters();
            Assert.Equal("Juan", Nombres());
            Sg.BaseFilterOperator = LogicalOperators.Or;
            // Joined with Or, "Id = 1" adds Ana to the boxes' Juan and O'Neil. Disabling the base
            // filter brings back just the boxes' result.
            Sg.CurrentTableBaseFilter = "Id = 1";
            Sg.RefreshFilters();
            Assert.Equal("Ana,Juan,O'Neil", Nombres());
            Sg.BaseFilterEnabled = false;
            Sg.RefreshFilters();
            Assert.Equal("Juan,O'Neil", Nombres());
        }

        [Fact]
        public void EnModoOnDemandSoloRefreshFiltersAplicaYClearFiltersVacia()
        {
            // In OnDemand mode typing does not filter: the six rows stay until RefreshFilters.
            Sg.AutoRefreshMode = RefreshMode.OnDemand;
            Caja(2).Text = "quito";
            Assert.Equal(6, Sg.Grid.RowCount);
            Sg.RefreshFilters();
            Assert.Equal("Juan,Paz 100%", Nombres());
            // ClearFilters empties the boxes, and the next RefreshFilters brings back all six
            // rows.
            Sg.ClearFilters();
            Assert.Equal("", Caja(2).Text);
            Sg.RefreshFilters();
            Assert.Equal(6, Sg.Grid.RowCount);
        }

        [Fact]
        public void UnFiltroRechazadoSeInformaComoDicenLosModos()
        {
            // Console output goes to a StringWriter, and the finally block restores the real
            // console for later tests.
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try {
                // In Detailed mode the console message includes the rejected filter text "Id >".
                Sg.ConsoleErrorMode = FilterErrorModes.Detailed;
                Sg.CurrentTableBaseFilter = "Id >";
                Sg.RefreshFilters();
                Assert.Contains("Id >", salida.ToString());

                // General: a notice without the filter, on the console and in a message box.
                salida.GetStringBuilder().Clear();
                // In General mode the message box is captured by Responde, which records its
                // title, expected to be "Filter".
                Sg.ConsoleErrorMode = FilterErrorModes.General;
                Sg.MessageErrorMode = FilterErrorModes.General;
                string aviso = null;
                using (new Responde<Form>(f => aviso = f.Text))
                    Sg.RefreshFilters();
                Assert.Equal("Filter", aviso);
                Assert.NotEqual("", salida.ToString().Trim());
                Assert.DoesNotContain("Id >", salida.ToString());
            } finally {
                Console.SetOut(consola);
            }
        }

        [Fact]
        public void AlCambiarLosDatosLosFiltrosSeRehacenYKeepFiltersLosConserva()
        {
            // GridFilterBound is raised for each column as the data is bound, and a handler may
            // replace the filter through e.GridFilter. Here "Id" gets an EmptyGridFilter.
            // GridFilterUnbound is raised for the old columns.
            List<string> conectados = new List<string>(), desconectados = new List<string>();
            Sg.GridFilterBound += (s, e) => {
                conectados.Add(e.ColumnName);
                if (e.ColumnName == "Id") e.GridFilter = new EmptyGridFilter();
            };
            Sg.GridFilterUnbound += (s, e) => desconectados.Add(e.ColumnName);
            // This filter is set before rebinding, so the test can check that KeepFilters carries
            // it over.
            Caja(2).Text = "lima";

            DataTable t = Personas();
            // The handler does not touch the Image column "Foto", yet it is expected to get an
            // EmptyGridFilter as well.
            t.Columns.Add("Foto", typeof(Image));
            Sg.KeepFilters = true;
            Sg.DataSource = t;
            Application.DoEvents();
            Assert.Equal("Id,Nombre,Ciudad", string.Join(",", desconectados.ToArray()));
            // Only the first four bound events are compared.
            Assert.Equal("Id,Nombre,Ciudad,Foto", string.Join(",", conectados.GetRange(0, 4).ToArray()));
            GridFilterCollection filtros = Sg.GetGridFilters();
            Assert.IsType<EmptyGridFilter>(filtros[0]);
            Assert.IsType<EmptyGridFilter>(filtros[3]);
            // With KeepFilters on, the "lima" text survives the new source and filters its rows.
            Assert.Equal("lima", Caja(2).Text);
            Assert.Equal("Ana,Mariana,Luz [*]", Nombres());

            Sg.KeepFilters = false;
            // With KeepFilters off, rebinding empties the boxes and shows all six rows.
            Sg.DataSource = Personas();
            Assert.Equal("", Caja(2).Text);
            Assert.Equal(6, Sg.Grid.RowCount);
        }
    }
}
