/*
 * Windows Forms tests for the label printing window, the AdvertenciaMSN banner, the Tag-driven
 * form validator, the progress window, the Propiedades settings file and the property-grid view of
 * a table's fields. The constructor creates a fresh temporary folder for each test, and Dispose
 * deletes it with its contents. Inner controls and fields are read by name through Campo. Dialogs
 * that open during a using block of Responde are handed to its callback. Espera keeps the message
 * loop running so that worker callbacks and timers can run before the asserts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using BelneTra.Controles;
using BelneTra.Controles.Etiquetas;
using BelneTra.Entrada;
using Xunit;
using static BelneTra.Tests.Ayuda;

namespace BelneTra.Tests
{
    public class ControlesTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format gives every test instance its own folder name.
        /// </summary>
        readonly string Dir = Path.Combine(Path.GetTempPath(), "controles-" + Guid.NewGuid().ToString("N"));

        public ControlesTests() { Directory.CreateDirectory(Dir); }

        public void Dispose() { Directory.Delete(Dir, true); }

        /// <summary>
        /// Espera polls listo every 20 ms and calls DoEvents so queued UI messages and timer ticks
        /// are processed. It returns silently once time runs out, which leaves the failure to the
        /// assert that follows it.
        /// </summary>
        static void Espera(Func<bool> listo, int ms)
        {
            DateTime fin = DateTime.Now.AddMilliseconds(ms);
            while (!listo() && DateTime.Now < fin) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        /// <summary>
        /// Etiqueta builds a label from a template path and parallel lists of names and values. The
        /// values list may be shorter than the names list.
        /// </summary>
        static NiceEtiqueta Etiqueta(string archivo, string[] variables, string[] valores)
        {
            NiceEtiqueta e = new NiceEtiqueta();
            e.NiceFile = archivo;
            e.Variables.AddRange(variables);
            e.Values.AddRange(valores);
            return e;
        }

        [Fact]
        public void NicePrinter_ImprimeCadaEtiquetaPorCopiasEnLaImpresoraElegida()
        {
            string plantilla = Path.Combine(Dir, "caja.lbl");
            File.WriteAllText(plantilla, "Codigo\nNombre=Sin nombre\n");
            List<NiceEtiqueta> lista = new List<NiceEtiqueta>();
            // "Extra" is not in the template; the second label gives no Nombre, so it keeps "Uno".
            lista.Add(Etiqueta(plantilla, new[] { "Codigo", "Nombre", "Extra" }, new[] { "A1", "Uno", "x" }));
            lista.Add(Etiqueta(plantilla, new[] { "Codigo", "Nombre" }, new[] { "B2" }));
            int enviadas = 0, terminadas = 0;
            using (NicePrinter np = new NicePrinter(lista))
            {
                np.OnSendLabel += delegate { enviadas++; };
                np.OnFinishLabels += delegate { terminadas++; };
                np.Show();
                // Showing the window writes a preview bitmap next to the template, with the
                // extension changed to .bmp.
                string bmp = Path.Combine(Dir, "caja.bmp");
                Espera(() => File.Exists(bmp), 5000);
                Assert.True(File.Exists(bmp));
                // No_Etiquetas shows the number of labels in the list, which is 2.
                Assert.Equal(2m, Campo<NumericUpDown>(np, "No_Etiquetas").Value);
                ComboBox impresoras = Campo<ComboBox>(np, "Printers");
                // "PDF" is added to the printer list and selected, so every print goes to that
                // name.
                impresoras.SelectedIndex = impresoras.Items.Add("PDF");
                Campo<NumericUpDown>(np, "No_Copias").Value = 2;
                Campo<Button>(np, "Send_Labels").PerformClick();
                BackgroundWorker bg = Campo<BackgroundWorker>(np, "BGWorker");
                // The test waits for both the finish event and an idle worker before it checks
                // that the progress bar reached 100.
                Espera(() => terminadas == 1 && !bg.IsBusy, 10000);
                Application.DoEvents();
                Assert.Equal(100, Campo<ProgressBar>(np, "Progreso").Value);
                np.Close();
                // Closing the window deletes the preview bitmap.
                Assert.False(File.Exists(bmp));
            }
            // Two labels times two copies gives four send events, but only one finish event.
            Assert.Equal(4, enviadas);
            Assert.Equal(1, terminadas);
            // Each log line holds, separated by tabs, the printer, the template, the Codigo and
            // Nombre pairs joined by ';', and a count of 1. Every copy gets its own line, in label
            // order.
            string uno = "PDF\t" + plantilla + "\tCodigo=A1;Nombre=Uno\t1";
            string dos = "PDF\t" + plantilla + "\tCodigo=B2;Nombre=Uno\t1";
            Assert.Equal(new[] { uno, uno, dos, dos }, File.ReadAllLines(plantilla + ".impresiones.txt"));
        }

        [Fact]
        public void NicePrinter_UnaFallaSeAvisaYSinPlantillaNoSeImprime()
        {
            string plantilla = Path.Combine(Dir, "falla.lbl");
            File.WriteAllText(plantilla, "Codigo\n");
            // The print log is a folder, so the first print fails
            Directory.CreateDirectory(plantilla + ".impresiones.txt");
            List<NiceEtiqueta> lista = new List<NiceEtiqueta> { Etiqueta(plantilla, new[] { "Codigo" }, new[] { "A1" }) };
            string aviso = null;
            using (NicePrinter np = new NicePrinter(lista, false))
            {
                np.Show();
                Application.DoEvents();
                Button enviar = Campo<Button>(np, "Send_Labels");
                // The error message box that appears during the click is caught, and its caption
                // is kept. The button stays disabled while the send runs and is enabled again
                // after the failure.
                using (new Responde<Form>(f => aviso = f.Text))
                {
                    enviar.PerformClick();
                    Assert.False(enviar.Enabled);
                    Espera(() => aviso != null, 10000);
                }
                Assert.Equal("Error de Impresion", aviso);
                Assert.True(enviar.Enabled);
                np.Close();
                // With no preview file the template and the engine are released too
                Assert.Null(Campo<object>(np, "LabelIntf"));
                Assert.Null(Campo<object>(np, "Nice"));
            }

            // A label with an empty template path leaves the send button disabled.
            lista[0] = Etiqueta("", new[] { "Codigo" }, new[] { "A1" });
            using (NicePrinter np = new NicePrinter(lista))
            {
                np.Show();
                Application.DoEvents();
                Assert.False(Campo<Button>(np, "Send_Labels").Enabled);
            }
        }

        [Fact]
        public void AdvertenciaMSN_MuestraCadaTipoYSeCierraSola()
        {
            // The banner stays hidden until Show. The icon width follows the banner height: 48 at
            // the default height, 24 at 30 and 16 at 20. An exception shows its message as the
            // banner's Text.
            AdvertenciaMSN aviso = new AdvertenciaMSN();
            using (Form f = new Form())
            {
                f.Controls.Add(aviso);
                f.Show();
                Assert.False(aviso.Visible);
                aviso.AutoClose = -1;
                aviso.Show("Guardado");
                Assert.True(aviso.Visible);
                Assert.Equal("Guardado", Campo<Label>(aviso, "MessageLabel").Text);
                Assert.Equal(48, aviso.Imagen.Width);
                aviso.Height = 30;
                aviso.Show("Cuidado", WarningType.Warning);
                Assert.Equal(24, aviso.Imagen.Width);
                aviso.Height = 20;
                aviso.Show(new InvalidOperationException("Fallo"));
                Assert.Equal("Fallo", aviso.Text);
                Assert.Equal(16, aviso.Imagen.Width);
                // A negative AutoClose never starts the timer; the red X hides the banner.
                Assert.False(Campo<Timer>(aviso, "Cronos").Enabled);
                Click(Campo<Label>(aviso, "CloseLabel"), 2, 2, MouseButtons.Left);
                Assert.False(aviso.Visible);

                // With AutoClose 1 the banner hides itself within the five-second wait, and Cronos
                // is stopped afterwards.
                aviso.AutoClose = 1;
                aviso.TipoMensaje = WarningType.Error;
                aviso.Show();
                Assert.True(aviso.Visible);
                Espera(() => !aviso.Visible, 5000);
                Assert.False(aviso.Visible);
                Assert.False(Campo<Timer>(aviso, "Cronos").Enabled);

                // With AutoClose 0 the timer runs until the banner goes with its form.
                aviso.AutoClose = 0;
                aviso.Show();
            }
            // Once the form is disposed, the timer is no longer enabled.
            Assert.False(Campo<Timer>(aviso, "Cronos").Enabled);
        }

        [Fact]
        public void ValidadorDeFormularios_RevisaCadaOperacionPorElTag()
        {
            using (Form f = new Form())
            {
                // After the field name, the Tag's '|' parts list the operations (I, U, D) for
                // which the box is required, must be an integer, or may be a decimal. The
                // lowercase "iu" still counts for Insert.
                TextBox nombre = new TextBox { Tag = "Nombre|iu" };
                TextBox edad = new TextBox { Tag = "Edad||IU" };
                TextBox peso = new TextBox { Tag = "Peso|||U" };
                TextBox cantidad = new TextBox { Tag = "Cantidad|I|" };
                UserControl uc = new UserControl();
                TextBox codigo = new TextBox { Tag = "Codigo|D" };
                uc.Controls.Add(codigo);
                ComboBox pais = new ComboBox { Tag = "Pais|I" };
                GroupBox grupo = new GroupBox();
                TextBox zona = new TextBox { Tag = "Zona|I" };
                grupo.Controls.Add(zona);
                // Zona sits in a GroupBox and Codigo in a UserControl, so the validator must
                // search nested controls.
                f.Controls.AddRange(new Control[] { nombre, edad, peso, cantidad, uc, pais, grupo });
                ValidadorDeFormularios v = new ValidadorDeFormularios();
                Assert.NotNull(v.IconoError);
                Assert.True(v.ValidateForm(Operation.Insert));   // no form yet: nothing is checked
                v.Dad = f;
                // ErrorSender holds one message per control, and each call to ValidateForm
                // rewrites those messages.
                ErrorProvider err = Campo<ErrorProvider>(v, "ErrorSender");

                Assert.False(v.ValidateForm(Operation.Insert));
                Assert.Equal("NOMBRE es un dato obligatorio, introduzca valor", err.GetError(nombre));
                Assert.Equal("CANTIDAD es un dato obligatorio, introduzca valor", err.GetError(cantidad));
                // A ComboBox gets its own wording, "seleccione/introduzca", while text boxes get
                // "introduzca".
                Assert.Equal("PAIS es un dato obligatorio, seleccione/introduzca valor", err.GetError(pais));
                Assert.Equal("ZONA es un dato obligatorio, introduzca valor", err.GetError(zona));
                // Codigo is required only for Delete, so Insert leaves it without an error.
                Assert.Equal("", err.GetError(codigo));

                nombre.Text = "Ana"; cantidad.Text = "3"; pais.Text = "MX"; zona.Text = "Norte";
                edad.Text = "4.5";
                Assert.False(v.ValidateForm(Operation.Insert));
                Assert.Equal("", err.GetError(nombre));
                // Edad is not required but must be an integer on Insert, so "4.5" fails and "40"
                // passes.
                Assert.Contains("EDAD debe estar en formato numerico y sin punto", err.GetError(edad));
                edad.Text = "40";
                Assert.True(v.ValidateForm(Operation.Insert));

                peso.Text = "abc";
                Assert.False(v.ValidateForm(Operation.Update));
                // Peso must be numeric on Update and may contain a point, so "abc" fails and
                // "70.5" passes.
                Assert.Contains("PESO debe estar en formato numerico(acepta punto", err.GetError(peso));
                peso.Text = "70.5";
                Assert.True(v.ValidateForm(Operation.Update));

                // Delete checks only the box inside the UserControl.
                nombre.Text = edad.Text = "";
                // Nombre and Edad are emptied, yet they raise no error for Delete.
                Assert.False(v.ValidateForm(Operation.Delete));
                Assert.Equal("CODIGO es un dato obligatorio, introduzca valor", err.GetError(codigo));
                codigo.Text = "7";
                Assert.True(v.ValidateForm(Operation.Delete));
            }
        }

        [Fact]
        public void ProgressWindow_PorCuentaPorcentajeYSinFin()
        {
            using (ProgressWindow pw = new ProgressWindow(250))
            {
                pw.Show();
                ProgressBar barra = Campo<ProgressBar>(pw, "Progress");
                Label texto = Campo<Label>(pw, "LabProg");
                // A position of 150 out of 250 sets the bar to 150 and the label to "150/250". A
                // negative position reads back as 0.
                pw.CurrentPos = 150;
                Assert.Equal(150, barra.Value);
                Assert.Equal("150/250", texto.Text);
                pw.CurrentPos = -3;
                Assert.Equal(0, pw.CurrentPos);
                Assert.Equal(150, barra.Value);
            }
            using (ProgressWindow pw = new ProgressWindow(250, true))
            {
                pw.Show();
                ProgressBar barra = Campo<ProgressBar>(pw, "Progress");
                // With the second argument true, a position of 125 still shows as 125 on the bar.
                pw.CurrentPos = 125;
                Assert.Equal(125, barra.Value);
            }
            using (ProgressWindow pw = new ProgressWindow())
            {
                pw.Show();
                // With no total the bar runs as a marquee, and the label shows "??" as the total.
                pw.CurrentPos = 5;
                Assert.Equal(ProgressBarStyle.Marquee, pw.ProgressStyle);
                Assert.Equal("5/??", Campo<Label>(pw, "LabProg").Text);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Propiedades_GuardaYCargaElArchivo(bool cifrado)
        {
            Propiedades p = new Propiedades { Path = Dir, FileName = "conf.txt", Crypted = cifrado };
            // Setting Servidor again replaces its value and keeps it in first place. A plain file
            // stores "name|value", and an encrypted file does not contain that text.
            p.SetValue("Servidor", "127.0.0.1");
            p.SetValue("Usuario", "ana");
            p.SetValue("Servidor", "localhost");
            p.SetValue("Filtro", "A|B");
            p.SaveData();
            string contenido = File.ReadAllText(Path.Combine(Dir, "conf.txt"));
            Assert.Equal(!cifrado, contenido.Contains("Servidor|localhost"));

            // A trailing backslash on Path gives the same file. LoadData drops Viejo, which was
            // added before the load.
            Propiedades q = new Propiedades { Path = Dir + "\\", FileName = "conf.txt", Crypted = cifrado };
            q.AddProperty("Viejo", "1");
            q.LoadData();
            Assert.Equal(new[] { "Servidor", "Usuario", "Filtro" }, q.GetProperties());
            Assert.Equal("localhost", q.GetValue("Servidor"));
            // A value that contains '|' reads back whole, and GetValue(1) reads the second
            // property by position.
            Assert.Equal("A|B", q.GetValue("Filtro"));
            Assert.Equal("ana", q.GetValue(1));

            // An empty path is the working folder
            Propiedades r = new Propiedades { Path = "", FileName = "conf-" + Path.GetFileName(Dir) + ".txt", Crypted = cifrado };
            r.SaveData();
            Assert.True(File.Exists(r.FileName));
            File.Delete(r.FileName);
        }

        [Fact]
        public void Table_MuestraSusCamposEnUnPropertyGrid()
        {
            FieldCollection campos = new FieldCollection();
            campos.Add(new Field { Name = "Codigo", FieldType = FieldType.Entero, Length = 10 });
            campos.Add(new Field { Name = "Precio", FieldType = FieldType.Flotante, Length = 12 });
            Table t = new Table("Productos", campos);
            PropertyDescriptor pd = TypeDescriptor.GetProperties(t)["Fields"];
            // The Fields converter shows a fixed caption and one property per field, named "#"
            // plus its index. Each property's DisplayName is "Name Type(Length)", and its
            // Description is "Name,Type,Length".
            Assert.Equal("Campos de la Tabla", pd.Converter.ConvertToString(t.Fields));
            PropertyDescriptorCollection props = pd.Converter.GetProperties(t.Fields);
            Assert.Equal(2, props.Count);
            Assert.Equal("Precio Flotante(12)", props["#1"].DisplayName);
            Assert.Equal("Codigo,Entero,10", props["#0"].Description);
            // GetValue returns the Field object itself, not a copy of its text.
            Assert.Same(campos[1], props["#1"].GetValue(t.Fields));
        }
    }
}
