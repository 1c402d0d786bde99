using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BelneTra.BD;
using BelneTra.Comunicacion.FTP;
using BelneTra.Comunicacion.Mail;
using BelneTra.Depuracion;
using Xunit;
using static BelneTra.Tests.Ayuda;

namespace BelneTra.Tests
{
    /// <summary>
    /// Servidores SMTP (python3-aiosmtpd, que exige STARTTLS con un certificado propio) y FTP (python3-pyftpdlib)
    /// en 127.0.0.1 durante las pruebas.
    /// </summary>
    public class ServidoresCorreoFtp : IDisposable
    {
        public readonly int PuertoSmtp = PuertoLibre(), PuertoFtp = PuertoLibre();
        public readonly string Buzon = Path.Combine(Path.GetTempPath(), "buzon_" + Guid.NewGuid().ToString("N"));
        public readonly string CarpetaFtp = Path.Combine(Path.GetTempPath(), "ftp_" + Guid.NewGuid().ToString("N"));
        public string Certificado { get { return Buzon + ".crt"; } }
        readonly Process Smtp, Ftp;

        public ServidoresCorreoFtp()
        {
            Directory.CreateDirectory(CarpetaFtp);
            Process.Start("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -keyout " + Buzon + ".key -out " + Certificado)
                .WaitForExit();
            ConfiaEn(Certificado);
            // Mono's SmtpClient speaks TLS 1.0 alone after STARTTLS: the server takes it, refuses mail before STARTTLS
            // and logs in the password "x" alone
            Smtp = Inicia("-c \"import ssl, sys, signal; from aiosmtpd.controller import Controller; from aiosmtpd.handlers import Mailbox; "
                + "from aiosmtpd.smtp import AuthResult; c = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER); c.minimum_version = ssl.TLSVersion.TLSv1; "
                + "c.set_ciphers('DEFAULT:@SECLEVEL=0'); c.load_cert_chain(sys.argv[2], sys.argv[3]); Controller(Mailbox(sys.argv[4]), "
                + "hostname='127.0.0.1', port=int(sys.argv[1]), tls_context=c, require_starttls=True, authenticator=lambda s, ses, env, mec, "
                + "datos: AuthResult(success=datos.password == b'x')).start(); signal.pause()\" " + PuertoSmtp + " " + Certificado + " " + Buzon + ".key " + Buzon, PuertoSmtp);
            Ftp = Inicia("-m pyftpdlib -i 127.0.0.1 -p " + PuertoFtp + " -w -u u -P p -d " + CarpetaFtp, PuertoFtp);
        }

        static Process Inicia(string argumentos, int puerto)
        {
            Process p = Process.Start(new ProcessStartInfo("/usr/bin/python3", argumentos)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Both streams are read and discarded so a full pipe can never stall the server.
            p.OutputDataReceived += delegate { };
            p.ErrorDataReceived += delegate { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            // Up to 100 tries 100 ms apart, about 10 s, until the port accepts connections.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", puerto)) return p; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("No arranca: python3 " + argumentos);
        }

        /// <summary>Adjuntos (nombre, contenido) de los correos recibidos desde la ultima llamada</summary>
        public List<KeyValuePair<string, byte[]>> Adjuntos()
        {
            List<KeyValuePair<string, byte[]>> adjuntos = new List<KeyValuePair<string, byte[]>>();
            string nuevos = Path.Combine(Buzon, "new");
            if (!Directory.Exists(nuevos))
                return adjuntos;
            foreach (string correo in Directory.GetFiles(nuevos))
            {
                // One match per part: the "name=" parameter, the rest of that part's headers up to
                // the blank line, then the base64 body. A later "filename=" header line is
                // consumed inside the same match.
                foreach (Match m in Regex.Matches(File.ReadAllText(correo), "name=\"?([^\"\\r\\n;]+)\"?[^\\n]*\\r?\\n(?:[^\\r\\n]+\\r?\\n)*\\r?\\n([A-Za-z0-9+/=\\r\\n]+)"))
                    adjuntos.Add(new KeyValuePair<string, byte[]>(m.Groups[1].Value, Convert.FromBase64String(m.Groups[2].Value)));
                // The Maildir "new" file is removed so the next call returns only mail that
                // arrived since.
                File.Delete(correo);
            }
            return adjuntos;
        }

        public void Dispose()
        {
            Smtp.Kill();
            Ftp.Kill();
            Directory.Delete(CarpetaFtp, true);
            File.Delete(Certificado);
            File.Delete(Buzon + ".key");
            if (Directory.Exists(Buzon))
                Directory.Delete(Buzon, true);
        }
    }

    public class BitacoraTests : IClassFixture<ServidoresCorreoFtp>, IDisposable
    {
        // La biblioteca recibe rutas al modo de Windows; las pruebas usan las de la plataforma
        const string Carpeta = "LOGS\\BITACORA\\";
        static readonly string Local = Path.Combine("LOGS", "BITACORA");
        static string En(string nombre) { return Path.Combine(Local, nombre); }
        readonly ServidoresCorreoFtp Servidores;

        public BitacoraTests(ServidoresCorreoFtp servidores)
        {
            Servidores = servidores;
            Directory.CreateDirectory(Local);
            // The servers are shared by the whole class; this drains mail left by earlier tests so
            // each test counts only its own.
            Servidores.Adjuntos();
        }

        public void Dispose()
        {
            Directory.Delete(Local, true);
            // LOGS is removed only when no other test left anything in it.
            if (Directory.GetFileSystemEntries("LOGS").Length == 0)
                Directory.Delete("LOGS");
        }

        static string[] Contenido(byte[] zip)
        {
            using (ZipArchive z = new ZipArchive(new MemoryStream(zip)))
                return z.Entries.Select(e => e.Name).ToArray();
        }

        static string TextoDe(byte[] zip, string entrada)
        {
            using (ZipArchive z = new ZipArchive(new MemoryStream(zip)))
            using (StreamReader r = new StreamReader(z.GetEntry(entrada).Open()))
                return r.ReadToEnd();
        }

        /// <summary>Cierra el dialogo de error abierto con Aceptar, marcando o no "No volver a mostrar errores"</summary>
        static bool CierraDialogo(bool noVolverAMostrar)
        {
            ItHappens dialogo = Application.OpenForms.OfType<ItHappens>().FirstOrDefault();
            if (dialogo == null)
                return false;
            dialogo.Controls.OfType<CheckBox>().First().Checked = noVolverAMostrar;
            dialogo.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
            return true;
        }

        /// <summary>Corre una forma cuyo manejador de Paint lanza una excepcion no atrapada, con el escuchador administrando las excepciones</summary>
        static void FallaEnFormulario(EscuchadorEventos escuchador)
        {
            escuchador.AdministrarExcepciones(false, true);
            try
            {
                using (Form forma = new Form())
                using (System.Windows.Forms.Timer reloj = new System.Windows.Forms.Timer())
                {
                    bool lanzada = false;
                    forma.Paint += delegate
                    {
                        // Only the first paint throws, so repaints after the dialog don't raise it
                        // again.
                        if (lanzada)
                            return;
                        lanzada = true;
                        throw new InvalidOperationException("Fallo al pintar");
                    };
                    int intentos = 0;
                    reloj.Interval = 200;
                    reloj.Tick += delegate
                    {
                        // Closes any open error dialog each tick. The form closes once the
                        // exception is thrown and no dialog remains, or after 25 ticks (about 5 s)
                        // if Paint never ran.
                        if (!CierraDialogo(false) && (lanzada || ++intentos > 25))
                        {
                            reloj.Stop();
                            forma.Close();
                        }
                    };
                    reloj.Start();
                    Application.Run(forma);
                }
            }
            finally
            {
                // Delegates compare by target and method, so rebuilding them from the listener's
                // handler names removes the ones it hooked. Later tests in this process then don't
                // reach this listener.
                Application.ThreadException -= (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler), escuchador, "ThreadExceptionHandler");
                AppDomain.CurrentDomain.UnhandledException -= (UnhandledExceptionEventHandler)Delegate.CreateDelegate(typeof(UnhandledExceptionEventHandler), escuchador, "UnhandledException");
            }
        }

        [Fact]
        public void LogFile_EscribeEncabezadoYRegistrosConHorasDe24()
        {
            // El reloj local se pone por la tarde (Etc/GMT-N es UTC+N)
            string zona = Environment.GetEnvironmentVariable("TZ");
            // Picks the whole-hour UTC offset that makes the local hour 15, so a 24-hour clock
            // shows 15 where a 12-hour one would show 03. UTC 03h gives 12, so Etc/GMT-12; UTC 20h
            // gives 19, which is over 14, so -5 and Etc/GMT+5.
            int desfase = (15 - DateTime.UtcNow.Hour + 24) % 24;
            // Keeps the offset within +14..-9, a range where every Etc/GMT name exists.
            if (desfase > 14)
                desfase -= 24;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (desfase > 0 ? "-" : "+") + Math.Abs(desfase));
            // The local zone is cached, so the new TZ only applies after clearing; the cache is
            // cleared again once TZ is restored.
            TimeZoneInfo.ClearCachedData();
            LogFile log;
            try
            {
                log = new LogFile(Carpeta + "sesion", "Pruebas", "2.1");
                for (int i = 1; i <= 11; i++)
                    log.AgregaRecord("mensaje " + i);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zona);
                TimeZoneInfo.ClearCachedData();
            }
            Assert.Equal(Carpeta + "SESION.BRG", log.Archivo);
            // El registro 11 pasa la capacidad de 10 y vacia la cola al archivo
            string[] lineas = File.ReadAllLines(log.Archivo);
            // Header plus eleven records: the eleventh pushes the queue past ten and writes
            // everything out.
            Assert.Equal(12, lineas.Length);
            Assert.StartsWith(log.Sesion + "|Pruebas|2.1|" + Process.GetCurrentProcess().Id + "|", lineas[0]);
            // 15 or 16, since the hour may roll over between setting TZ and writing.
            Assert.Matches(@"^\d{8} 1[5-6]:\d\d:\d\d$", log.Sesion);
            Assert.Matches(@"^1[5-6]:\d\d:\d\d\.\d\d\|mensaje 1\|Info\|\|\|0$", lineas[1]);
            Assert.Equal("20241231 23:59:58", CidString.FechaToANSI(new DateTime(2024, 12, 31, 23, 59, 58)));

            log.AgregaRecord("falla", Severity.Error, "Forma.cs", "Void Guardar", 42);
            // After the flush the queue is empty, so this record stays in memory until
            // VaciaInformacion.
            Assert.Equal(12, File.ReadAllLines(log.Archivo).Length);
            log.VaciaInformacion();
            Assert.EndsWith("|falla|Error|Forma.cs|Void Guardar|42", File.ReadAllLines(log.Archivo).Last());
        }

        [Fact]
        public void EventListener_EnviaPorCorreoElZipConLaBitacoraTrasUnError()
        {
            EventListener escuchador = new EventListener(Carpeta + "app", "Pruebas", "1.0");
            escuchador.FijaComunicacion("127.0.0.1", Servidores.PuertoSmtp, "Errores", "app@prueba.local", "soporte@prueba.local", "", "", "x", "Reporte");
            escuchador.GuardaMensaje("inicio");
            escuchador.GuardaMensajeError("no hay conexion");
            escuchador.TerminaEscuchar();

            KeyValuePair<string, byte[]> zip = Servidores.Adjuntos().Single();
            Assert.EndsWith(".zip", zip.Key);
            Assert.Equal(new[] { "APP.BRG" }, Contenido(zip.Value));
            Assert.Contains("|no hay conexion|Error|", TextoDe(zip.Value, "APP.BRG"));
            // After sending, the log file is gone from its folder.
            Assert.False(File.Exists(En("APP.BRG")));
        }

        [Fact]
        public void EventListener_SinErroresNoEnviaNada()
        {
            EventListener escuchador = new EventListener(Carpeta + "app", "Pruebas", "1.0");
            escuchador.FijaComunicacion("127.0.0.1", Servidores.PuertoSmtp, "Errores", "app@prueba.local", "soporte@prueba.local", "", "", "x", "Reporte");
            escuchador.GuardaMensajeAdvertencia("disco casi lleno");
            escuchador.TerminaEscuchar();

            Assert.Empty(Servidores.Adjuntos());
            // The record names the caller: this file and this method
            Assert.Contains("|disco casi lleno|Warn|", File.ReadAllText(En("APP.BRG")));
            Assert.Contains("BitacoraTests.cs|Void EventListener_SinErroresNoEnviaNada|", File.ReadAllText(En("APP.BRG")));
            // With nothing sent, no zip is left behind.
            Assert.Empty(Directory.GetFiles(Local, "*.zip"));
        }

        [Fact]
        public void EscuchadorEventos_AtrapaLaExcepcionYEnviaFotoYBitacoraPorCorreo()
        {
            EscuchadorEventos escuchador = new EscuchadorEventos(Carpeta + "app", "Pruebas", "1.0");
            escuchador.FijaComunicacion("127.0.0.1", Servidores.PuertoSmtp, "Errores", "app@prueba.local", "soporte@prueba.local", "", "", "x", "Reporte");
            FallaEnFormulario(escuchador);
            escuchador.TerminaEscuchar();

            byte[] zip = Servidores.Adjuntos().Single().Value;
            // The capture comes before the log in the archive.
            Assert.Equal(new[] { "Img_1.gif", "APP.BRG" }, Contenido(zip));
            Assert.Contains("|Fallo al pintar|Error|", TextoDe(zip, "APP.BRG"));
        }

        [Fact]
        public void EscuchadorEventos_AtrapaLaExcepcionYEnviaFotoYBitacoraPorFtp()
        {
            EscuchadorEventos escuchador = new EscuchadorEventos(Carpeta + "app", "Pruebas", "1.0");
            escuchador.FijaComunicacion("127.0.0.1", "u", "p", "", Servidores.PuertoFtp);
            FallaEnFormulario(escuchador);
            escuchador.TerminaEscuchar();

            string subido = Directory.GetFiles(Servidores.CarpetaFtp, "Pruebas_*.zip").Single();
            byte[] zip = File.ReadAllBytes(subido);
            File.Delete(subido);
            Assert.Equal(new[] { "Img_1.gif", "APP.BRG" }, Contenido(zip));
            Assert.Contains("|Fallo al pintar|Error|", TextoDe(zip, "APP.BRG"));
        }

        /// <summary>
        /// El programa del proceso hijo: su bitacora tiene un nombre sin carpeta y un hilo de trabajo falla mientras el
        /// hilo principal contesta el dialogo de error
        /// </summary>
        public static int ProgramaConHilo()
        {
            ConfiaEn(Environment.GetEnvironmentVariable("CERTIFICADO_SMTP"));
            EscuchadorEventos escuchador = new EscuchadorEventos("HILO", "Pruebas", "1.0");
            escuchador.FijaComunicacion("127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("PUERTO_SMTP")), "Errores", "app@prueba.local", "soporte@prueba.local", "", "", "x", "Reporte");
            escuchador.AdministrarExcepciones(false, true);
            System.Windows.Forms.Timer reloj = new System.Windows.Forms.Timer();
            reloj.Interval = 200;
            reloj.Tick += delegate
            {
                ItHappens dialogo = Application.OpenForms.OfType<ItHappens>().FirstOrDefault();
                if (dialogo != null)
                    dialogo.BeginInvoke((MethodInvoker)delegate { CierraDialogo(false); });
            };
            reloj.Start();
            // An exception left unhandled on a worker thread ends the process, so this program
            // runs as a child process rather than inside the test runner.
            new Thread(() => { throw new InvalidOperationException("Servidor de precios no responde"); }).Start();
            Application.Run();
            return 0;
        }

        [Fact]
        public void EscuchadorEventos_ErrorEnOtroHiloLlegaALaBitacoraYAlCorreo()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "hilo_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            try
            {
                ProcessStartInfo programa = new ProcessStartInfo("mono", Programa(carpeta, typeof(BitacoraTests).GetMethod("ProgramaConHilo")))
                { UseShellExecute = false, WorkingDirectory = carpeta, RedirectStandardError = true };
                // Lets the child find the test and library assemblies.
                programa.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
                programa.EnvironmentVariables["PUERTO_SMTP"] = Servidores.PuertoSmtp.ToString();
                programa.EnvironmentVariables["CERTIFICADO_SMTP"] = Servidores.Certificado;
                // Su error no atrapado va a su salida de errores, que se lee y se deja
                using (Process p = Process.Start(programa))
                {
                    // Standard error is read to the end before waiting, so a full pipe can't keep
                    // the child from exiting.
                    p.StandardError.ReadToEnd();
                    Assert.True(p.WaitForExit(60000));
                }

                byte[] zip = Servidores.Adjuntos().Single().Value;
                Assert.Equal(new[] { "Img_1.gif", "HILO.BRG" }, Contenido(zip));
                Assert.Contains("|Servidor de precios no responde|Error|", TextoDe(zip, "HILO.BRG"));
                // Sin carpeta en el nombre, la foto y el zip quedan junto a la bitacora
                Assert.Single(Directory.GetFiles(carpeta, "Pruebas_*.zip"));
            }
            finally
            {
                Directory.Delete(carpeta, true);
            }
        }

        [Fact]
        public void EscuchadorEventos_DejaDeMostrarErroresSoloSiSeMarcaLaCasilla()
        {
            EscuchadorEventos escuchador = new EscuchadorEventos(Carpeta + "app", "Pruebas", "1.0");
            escuchador.Comunicacion = MetodoDeComunicacion.None;
            int dialogos = 0;
            using (System.Windows.Forms.Timer reloj = new System.Windows.Forms.Timer())
            {
                reloj.Interval = 100;
                // El segundo dialogo marca "No volver a mostrar errores en esta sesion"
                reloj.Tick += delegate { if (CierraDialogo(dialogos == 1)) dialogos++; };
                reloj.Start();
                escuchador.GuardaMensajeError("primero");
                escuchador.GuardaMensajeError("segundo");
                escuchador.GuardaMensajeError("tercero");
            }
            // The third error shows no dialog because the second one had the box checked.
            Assert.Equal(2, dialogos);
        }

        [Fact]
        public void EscuchadorEventos_FotoFallidaSeRegistraYReusaElNumero()
        {
            EscuchadorEventos escuchador = new EscuchadorEventos(Carpeta + "app", "Pruebas", "1.0");
            escuchador.Comunicacion = MetodoDeComunicacion.None;
            escuchador.FotoEnExcepcion = true;
            // Una carpeta con el nombre de la foto impide guardarla
            Directory.CreateDirectory(En("Img_1.gif"));
            escuchador.ObtenPantalla();
            escuchador.VaciaInformacion();
            // The failed capture is logged as an error.
            Assert.Contains("|Error|", File.ReadAllText(En("APP.BRG")));

            Directory.Delete(En("Img_1.gif"));
            escuchador.ObtenPantalla();
            // The number the failed capture used is taken again, so the file is still Img_1.gif.
            Assert.True(File.Exists(En("Img_1.gif")));
        }

        [Fact]
        public void Mailer_Y_MailSender_EnvianConAdjunto()
        {
            File.WriteAllText(En("REPORTE.TXT"), "datos del reporte");
            Mailer.SendMail("127.0.0.1", Servidores.PuertoSmtp, "Reporte", "app@prueba.local", "soporte@prueba.local", "copia@prueba.local", "", "x", "Adjunto", En("REPORTE.TXT"));
            MailSender.SendMail(new InformacionMail("app@prueba.local", "soporte@prueba.local", "Adjunto", "Reporte", En("REPORTE.TXT")),
                "127.0.0.1", Servidores.PuertoSmtp, "x");

            List<KeyValuePair<string, byte[]>> adjuntos = Servidores.Adjuntos();
            Assert.Equal(2, adjuntos.Count);
            // Both messages carry the file bytes unchanged.
            Assert.All(adjuntos, a => Assert.Equal("datos del reporte", System.Text.Encoding.UTF8.GetString(a.Value)));
        }
    }
}
