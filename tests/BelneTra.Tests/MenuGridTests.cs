/*
 * Drives a SmartGrid shown in a real Form through its column-header menu and checks what each
 * option does to the grid and its dialogs. Every test starts from the same four-row table built in
 * the constructor. Opcion opens the header menu for a column and clicks one item. Responde is
 * given a handler that reads and sets controls of the window the item opens, by their names. Two
 * tests call Condicion, CondicionMarcado and the collections' type descriptors directly, without
 * the menu, and Dispose disposes the form after each test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using BelneTra.Controles.Grid;
using Xunit;
using static BelneTra.Tests.Ayuda;

namespace BelneTra.Tests
{
    /// <summary>
    /// The SmartGrid header menu: search, columns, conditional colouring, summaries, options.
    /// Every grid has its first column (Id) hidden, so a visible position differs from the index.
    /// </summary>
    public class MenuGridTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance of the class for each test, so each test gets its own Form
        /// and SmartGrid.
        /// </summary>
        readonly Form Ventana = new Form();
        readonly SmartGrid Sg = new SmartGrid();

        public MenuGridTests()
        {
            DataTable t = new DataTable("Datos");
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("Nombre", typeof(string));
            t.Columns.Add("Importe", typeof(double));
            t.Rows.Add(1, "Ana", 10.0);
            t.Rows.Add(2, "Juan", 20.0);
            t.Rows.Add(3, "Mariana", 30.0);
            // Luis has no Importe, so summaries and numeric rules meet a DBNull cell, while 10, 20
            // and 30 give sums and bounds that are easy to check.
            t.Rows.Add(4, "Luis", DBNull.Value);
            Ventana.StartPosition = FormStartPosition.Manual;
            Ventana.Location = new Point(0, 0);
            Ventana.Size = new Size(600, 400);
            Sg.Dock = DockStyle.Fill;
            Ventana.Controls.Add(Sg);
            Ventana.Show();
            Sg.DataSource = t;
            Sg.Grid.Columns["Id"].Visible = false;
            // Mono sorts a column on a right click of its header too: the rows keep their order here.
            foreach (DataGridViewColumn c in Sg.Grid.Columns) c.SortMode = DataGridViewColumnSortMode.NotSortable;
            // Lets pending window messages run, so the grid has its columns and layout before any
            // test clicks on it.
            Application.DoEvents();
        }

        public void Dispose() { Ventana.Dispose(); }

        /// <summary>A right click on the column's header, then a click on the menu's option.</summary>
        void Opcion(int columna, string opcion)
        {
            ClickEnEncabezado(Sg, columna);
            Campo<ToolStripItem>(Sg, opcion).PerformClick();
        }

        /// <summary>
        /// Index of the only selected row, or -1 when none or several are selected; a failed search
        /// shows up as -1.
        /// </summary>
        int Seleccionada { get { return Sg.Grid.SelectedRows.Count == 1 ? Sg.Grid.SelectedRows[0].Index : -1; } }

        [Fact]
        public void Buscar_PrimeroYSiguienteEnLaColumnaClickeada()
        {
            // Records, in order, the column the search window proposes and the selected row after
            // each press, to compare with one expected list.
            List<string> vistos = new List<string>();
            using (new Responde<Buscador>(b => {
                vistos.Add(Campo<ComboBox>(b, "CBColumna").Text);
                Campo<TextBox>(b, "TBuscar").Text = "AN";
                Campo<Button>(b, "BPrimero").PerformClick();
                vistos.Add(Seleccionada.ToString());
                Campo<Button>(b, "BSiguiente").PerformClick();
                vistos.Add(Seleccionada.ToString());
                Campo<Button>(b, "BSiguiente").PerformClick();
                vistos.Add(Seleccionada.ToString());
                Campo<Button>(b, "BSiguiente").PerformClick();
                // Nothing more: the last hit stays selected and the window says so.
                vistos.Add(Seleccionada + " " + Campo<Label>(b, "LEstado").Text);
                // CExacta switches to whole-value matching, and case is still ignored.
                Campo<CheckBox>(b, "CExacta").Checked = true;
                Campo<TextBox>(b, "TBuscar").Text = "juan";
                Campo<Button>(b, "BPrimero").PerformClick();
                vistos.Add(Seleccionada.ToString());
                Campo<TextBox>(b, "TBuscar").Text = "jua";
                Campo<Button>(b, "BPrimero").PerformClick();
                vistos.Add(Seleccionada + " " + Campo<Label>(b, "LEstado").Text);
            }))
                Opcion(1, "BSearch");
            // With AN, case is ignored and the text may sit inside a name, so the hits are Ana
            // (0), Juan (1) and Mariana (2) but not Luis, and the fourth press stays on 2. The
            // exact search for juan then finds row 1, but jua is no whole name, so nothing is
            // selected (-1).
            Assert.Equal(new[] { "Nombre", "0", "1", "2", "2 No hay mas registros que coincidan", "1", "-1 No se encontro ningun registro" }, vistos);
            // The window is reused and gets the newly clicked column.
            using (new Responde<Buscador>(b => { vistos.Add(Campo<ComboBox>(b, "CBColumna").Text); Campo<Button>(b, "BCerrar").PerformClick(); }))
                Opcion(2, "BSearch");
            Assert.Equal("Importe", vistos[vistos.Count - 1]);
        }

        [Fact]
        public void Columnas_ElSelectorOcultaYMuestra()
        {
            bool[] marcadas = null;
            // The list holds every column, hidden Id included, checked by its current visibility:
            // false, true, true.
            using (new Responde<ColumnSelector>(c => {
                CheckedListBox l = Campo<CheckedListBox>(c, "LColumnas");
                marcadas = new[] { l.GetItemChecked(0), l.GetItemChecked(1), l.GetItemChecked(2) };
                // Checking Id and unchecking Importe, then accepting, swaps which of the two is
                // shown.
                l.SetItemChecked(0, true);
                l.SetItemChecked(2, false);
                Campo<Button>(c, "BAceptar").PerformClick();
            }))
                Opcion(1, "BColumns");
            Assert.Equal(new[] { false, true, true }, marcadas);
            Assert.True(Sg.Grid.Columns["Id"].Visible);
            Assert.True(Sg.Grid.Columns["Nombre"].Visible);
            Assert.False(Sg.Grid.Columns["Importe"].Visible);
            // Cancel changes nothing.
            using (new Responde<ColumnSelector>(c => Campo<CheckedListBox>(c, "LColumnas").SetItemChecked(2, true)))
                Opcion(1, "BColumns");
            // Importe stays hidden because that handler never clicks BAceptar.
            Assert.False(Sg.Grid.Columns["Importe"].Visible);
        }

        [Fact]
        public void Marcado_ReglasDelMarcadorPintanSusFilas()
        {
            string propuesta = null;
            int reglas = 0;
            using (new Responde<Marcador>(m => {
                ComboBox col = Campo<ComboBox>(m, "CBColumna"), comp = Campo<ComboBox>(m, "CBComparador");
                ComboBox fmt = Campo<ComboBox>(m, "CBFormato");
                TextBox v1 = Campo<TextBox>(m, "TValor1");
                ListBox lista = Campo<ListBox>(m, "LReglas");
                propuesta = col.Text + " " + comp.Items.Count;
                // The comparer combo's items follow the ComparadoresNumericos order, so an enum
                // value serves as its index; opened from Importe, the window proposed that column
                // with 7 comparers.
                comp.SelectedIndex = (int)ComparadoresNumericos.Mayor;
                v1.Text = "15";
                fmt.SelectedIndex = (int)Formato.Rojo;
                Campo<Button>(m, "BAgregar").PerformClick();
                // Item 0 of the column combo is Nombre; the Luis row's colours below show that
                // this rule compared names.
                col.SelectedIndex = 0;
                comp.SelectedIndex = (int)ComparadoresTexto.Igual;
                v1.Text = "ana";
                fmt.SelectedIndex = (int)Formato.Especial;
                Campo<Panel>(m, "PFondo").BackColor = Color.Yellow;
                Campo<Panel>(m, "PLetra").BackColor = Color.Blue;
                Campo<Button>(m, "BAgregar").PerformClick();
                // Selecting rule 1 and pressing BModificar changes its value from ana to luis.
                // BAgregar then adds a third rule from the same fields, and BEliminar removes it,
                // which leaves two rules.
                lista.SelectedIndex = 1;
                v1.Text = "luis";
                Campo<Button>(m, "BModificar").PerformClick();
                Campo<Button>(m, "BAgregar").PerformClick();
                lista.SelectedIndex = 2;
                Campo<Button>(m, "BEliminar").PerformClick();
                reglas = lista.Items.Count;
                Campo<Button>(m, "BAceptar").PerformClick();
            }))
                Opcion(2, "BMark");
            Assert.Equal("Importe 7", propuesta);
            Assert.Equal(2, reglas);
            // Expected result: 10 fails > 15; 20 and 30 get Rojo, whose letter is white; Luis has
            // no Importe and gets the yellow and blue of Nombre = luis, with case ignored.
            Sg.Grid.Refresh();
            Application.DoEvents();
            DataGridViewRowCollection filas = Sg.Grid.Rows;
            Assert.NotEqual(Color.Red, filas[0].DefaultCellStyle.BackColor);
            Assert.Equal(Color.Red, filas[1].DefaultCellStyle.BackColor);
            Assert.Equal(Color.White, filas[2].DefaultCellStyle.ForeColor);
            Assert.Equal(Color.Yellow, filas[3].DefaultCellStyle.BackColor);
            Assert.Equal(Color.Blue, filas[3].DefaultCellStyle.ForeColor);
            // Export and print take one entry per row from GetFormatFor(row, false).
            MethodInfo formato = typeof(SmartGrid).GetMethod("GetFormatFor", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(int), typeof(bool) }, null);
            // A row that no rule matches gets White on Black from this call.
            CondicionMarcado f0 = (CondicionMarcado)formato.Invoke(Sg, new object[] { 0, false });
            CondicionMarcado f2 = (CondicionMarcado)formato.Invoke(Sg, new object[] { 2, false });
            Assert.Equal(new[] { Color.White, Color.Black, Color.Red, Color.White }, new[] { f0.Fondo, f0.Letra, f2.Fondo, f2.Letra });
            // A rule on another column takes that column's value as its bound; local rules come first.
            CondicionMarcado g = new CondicionMarcado();
            // CampoAComparar 2 is Importe and CampoComparador1 0 is Id. Row 0 passes 10 > 1 and
            // turns green, while row 1 (20 > 2) keeps the red of the rule made in the window.
            g.CampoAComparar = 2; g.CampoComparador1 = 0; g.ComparacionNumerica = ComparadoresNumericos.Mayor;
            g.FormatoRegistro = Formato.Verde;
            Sg.Marcados.Add(g);
            Assert.Equal(Color.Green, ((CondicionMarcado)formato.Invoke(Sg, new object[] { 0, false })).Fondo);
            Assert.Equal(Color.Red, ((CondicionMarcado)formato.Invoke(Sg, new object[] { 1, false })).Fondo);
            // A row that no rule matches any more has the grid's own colours again.
            filas[1].Cells["Importe"].Value = 1.0;
            Sg.Grid.Refresh();
            Application.DoEvents();
            DataGridViewCellStyle propio = Sg.Grid.RowTemplate.DefaultCellStyle;
            Assert.Equal(new[] { propio.BackColor, propio.ForeColor }, new[] { filas[1].DefaultCellStyle.BackColor, filas[1].DefaultCellStyle.ForeColor });
        }

        [Fact]
        public void Sumarizar_CadaOperacionBajoLaColumnaClickeada()
        {
            ToolStripComboBox op = Campo<ToolStripComboBox>(Sg, "OpcSum");
            DataGridViewColumn imp = Sg.Grid.Columns["Importe"], nom = Sg.Grid.Columns["Nombre"];
            List<string> textos = new List<string>();
            // Opening and closing the menu on Importe makes it the column that RefreshSum writes
            // under.
            ClickEnEncabezado(Sg, 2).Close();
            for (int i = 0; i <= 4; i++)
            {
                // Index 0 leaves the plain header. Indexes 1 to 4 give Suma 60, Prom 20 (60 / 3,
                // not 60 / 4), Min 10 and Max 30.
                op.SelectedIndex = i;
                Campo<ToolStripMenuItem>(Sg, "RefreshSum").PerformClick();
                textos.Add(imp.HeaderText);
            }
            // The expected texts are formatted like the grid's, with two decimals in the current
            // culture, so the decimal mark matches.
            string F(double v) { return v.ToString("F"); }
            // The average is over the numbers only, the empty cell left out.
            Assert.Equal(new[] { "Importe", "Importe\nSuma:" + F(60), "Importe\nProm:" + F(20), "Importe\nMin:" + F(10), "Importe\nMax:" + F(30) }, textos);
            // The row holds both lines and the 2 pixels Mono's painting takes off.
            Assert.True(Sg.Grid.ColumnHeadersHeight >= TextRenderer.MeasureText(imp.HeaderText, Sg.Grid.ColumnHeadersDefaultCellStyle.Font).Height + 2);
            Assert.Equal("Nombre", nom.HeaderText);
            ClickEnEncabezado(Sg, 1).Close();
            // Min on the text column Nombre gives ? instead of a number, and Importe keeps its own
            // Max line, so each column holds its own summary.
            op.SelectedIndex = 3;
            Campo<ToolStripMenuItem>(Sg, "RefreshSum").PerformClick();
            Assert.Equal("Nombre\nMin:?", nom.HeaderText);
            Assert.Equal("Importe\nMax:" + F(30), imp.HeaderText);
        }

        [Fact]
        public void Marcados_UnaPropiedadPorReglaEnElDisenador()
        {
            CondicionMarcado a = new CondicionMarcado(), b = new CondicionMarcado();
            Sg.Marcados.Add(a);
            Sg.Marcados.Add(b);
            // The collection's type descriptor gives one property per rule, named # followed by
            // the rule's index, so two rules give #0 and #1.
            PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(Sg.Marcados);
            Assert.Equal(2, pds.Count);
            // Equal rules still get their own line and value.
            Assert.Equal("#1", pds[1].Name);
            Assert.Same(b, pds[1].GetValue(Sg.Marcados));
            Assert.Same(a, pds["#0"].GetValue(Sg.Marcados));
            PropertyDescriptor marcados = TypeDescriptor.GetProperties(Sg)["Marcados"];
            // In a property grid the Marcados property shows fixed text and can expand into those
            // per-rule properties.
            Assert.Equal("Condiciones de Marcado", marcados.Converter.ConvertToString(Sg.Marcados));
            Assert.True(marcados.Converter.GetPropertiesSupported());
            // ColeccionCondiciones names its items the same way.
            ColeccionCondiciones filtros = new ColeccionCondiciones();
            filtros.Add(new Condicion());
            Assert.Equal("#0", TypeDescriptor.GetProperties(filtros)[0].Name);
        }

        [Fact]
        public void Condicion_ComparadoresTextoYNumericos()
        {
            // With case ignored, EmpiezaCon finds MAR at the start of Mariana and TerminaCon finds
            // ANA at its end.
            Condicion t = new Condicion(0, -1, -1, ComparadoresNumericos.Igual, ComparadoresTexto.EmpiezaCon, false, TipoCondicion.Texto);
            Assert.True(t.Actuar("Mariana", "MAR", null));
            t.ComparacionTexto = ComparadoresTexto.TerminaCon;
            Assert.True(t.Actuar("Mariana", "ANA", null));
            t.ComparacionTexto = ComparadoresTexto.NoContiene;
            // Mariana holds ria from its third letter, so NoContiene fails. An empty value fails
            // as well, even though it holds no x.
            Assert.False(t.Actuar("Mariana", "RIA", null));
            Assert.False(t.Actuar("", "x", null));
            t.ComparacionTexto = ComparadoresTexto.Igual;
            t.SensibilidadMayusculas = true;
            Assert.False(t.Actuar("Ana", "ana", null));
            Assert.True(t.Actuar("Ana", "Ana", null));

            Condicion n = new Condicion(0, -1, -1, ComparadoresNumericos.Entre, ComparadoresTexto.Igual, false, TipoCondicion.Numerica);
            // Entre includes its lower bound: 10 lies in 10 to 20, and 21 does not.
            Assert.True(n.Actuar("10", "10", "20"));
            Assert.False(n.Actuar("21", "10", "20"));
            n.ComparacionNumerica = ComparadoresNumericos.Menor;
            Assert.True(n.Actuar("9", "10", null));
            // An empty bound makes Menor false even for 9.
            Assert.False(n.Actuar("9", "", null));
            n.ComparacionNumerica = ComparadoresNumericos.Diferente;
            Assert.False(n.Actuar("7", "7", null));

            // A preset gives its own colours; Especial gives Fondo and Letra.
            CondicionMarcado m = new CondicionMarcado();
            m.Categoria = TipoCondicion.Texto; m.ComparacionTexto = ComparadoresTexto.Contiene;
            m.FormatoRegistro = Formato.Amarillo; m.Fondo = Color.Pink;
            Color fon, let;
            // Contiene ignores case here, so B is found in abc; Amarillo then gives yellow on navy
            // and passes over the pink Fondo.
            Assert.True(m.Actuar("abc", "B", null, out fon, out let));
            Assert.Equal(new[] { Color.Yellow, Color.Navy }, new[] { fon, let });
            m.FormatoRegistro = Formato.Especial;
            m.Actuar("abc", "b", null, out fon, out let);
            Assert.Equal(Color.Pink, fon);
        }

        [Fact]
        public void Menu_OpcionesVisiblesYEventosDeEdicion()
        {
            // BSearch is hidden through Busqueda, BXtra1 and BMod are never turned on, and BXtra2
            // takes the first text of its OpcionAH.
            Sg.Busqueda.Visible = false;
            Sg.BotonExtra2 = new OpcionAH("Enviar", "Enviar filas", null, true);
            Sg.BotonAgregar.Visible = true;
            Sg.BotonEliminar.Visible = true;
            ContextMenuStrip propio = new ContextMenuStrip();
            Sg.ContextMenuStrip = propio;
            // The header menu is opened first on Nombre and then on Importe; while it is open the
            // grid's ContextMenuStrip is null.
            ClickEnEncabezado(Sg, 1).Close();
            ContextMenuStrip menu = ClickEnEncabezado(Sg, 2);
            Assert.True(menu.Visible);
            Assert.Null(Sg.ContextMenuStrip);
            Func<string, bool> ver = n => Campo<ToolStripItem>(Sg, n).Available;
            Assert.Equal(new[] { true, false, true, true, true, false, true, true, false, true },
                new[] { ver("BXport"), ver("BSearch"), ver("BSummarize"), ver("Sep1"), ver("BXtra2"), ver("BXtra1"), ver("Sep2"), ver("BAdd"), ver("BMod"), ver("BDel") });
            Assert.Equal("Enviar", Campo<ToolStripItem>(Sg, "BXtra2").Text);
            // The menu opens at the right edge of the clicked header, not of the one at its position.
            Rectangle r = Sg.Grid.GetCellDisplayRectangle(2, -1, false);
            Assert.Equal(Sg.Grid.PointToScreen(new Point(r.Right - 4, 0)).X, menu.Left);
            menu.Close();
            // A right click elsewhere gives the control's own menu back.
            Rectangle celda = Sg.Grid.GetCellDisplayRectangle(1, 0, false);
            Click(Sg.Grid, celda.X + 2, celda.Y + 2, MouseButtons.Right);
            Assert.Same(propio, Sg.ContextMenuStrip);

            // Each handler logs its name, and the Antes handlers return deja. With false, the
            // matching Despues never runs (AA, MA, EA alone); with true, each pair follows (AA AD,
            // MA MD, EA ED).
            List<string> log = new List<string>();
            bool deja = false;
            Sg.OnAgregarAntes += () => { log.Add("AA"); return deja; };
            Sg.OnAgregarDespues += () => { log.Add("AD"); return true; };
            Sg.OnModificarAntes += f => { log.Add("MA" + f); return deja; };
            Sg.OnModificarDespues += f => { log.Add("MD" + f); return true; };
            Sg.OnEliminarAntes += rs => { log.Add("EA" + rs.Count); return deja; };
            // Sorting makes the log read 1,3 whatever order the rows arrive in.
            Sg.OnEliminarDespues += rs => { rs.Sort(); log.Add("ED" + string.Join(",", rs)); return true; };
            // The extra button passes the two selected rows, hence X2.
            Sg.OnBotonExtra2 += rs => log.Add("X" + rs.Count);
            Sg.Grid.ClearSelection();
            Sg.Grid.Rows[1].Selected = true;
            Sg.Grid.Rows[3].Selected = true;
            foreach (bool d in new[] { false, true })
            {
                deja = d;
                foreach (string b in new[] { "BAdd", "BMod", "BDel" }) Campo<ToolStripItem>(Sg, b).PerformClick();
            }
            Campo<ToolStripItem>(Sg, "BXtra2").PerformClick();
            // The modify events must get the row at SelectedRows[0], read from the grid rather
            // than taken to be 1 or 3.
            string mod = "M" + Sg.Grid.SelectedRows[0].Index;
            Assert.Equal(new[] { "AA", mod.Replace("M", "MA"), "EA2", "AA", "AD", mod.Replace("M", "MA"), mod.Replace("M", "MD"), "EA2", "ED1,3", "X2" }, log);
        }
    }
}
