using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace BelneTra.Tests
{
    /// <summary>What the tests share: fields of a shown form, a user's click, free ports, programs of their own.</summary>
    static class Ayuda
    {
        const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>A control or value a form holds in a private field, as the user sees it on screen.</summary>
        public static T Campo<T>(object o, string nombre) { return (T)o.GetType().GetField(nombre, Privado).GetValue(o); }

        public static int PuertoLibre()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        /// <summary>The local SMTP server's own certificate (a PEM file) is the one this process trusts over TLS.</summary>
        public static void ConfiaEn(string certificado)
        {
            string propio = new X509Certificate2(certificado).GetCertHashString();
            ServicePointManager.ServerCertificateValidationCallback = (s, c, cadena, errores) => c.GetCertHashString() == propio;
        }

        /// <summary>
        /// Writes Programa.exe in the folder: a program whose Main is the public static method given (no arguments,
        /// it returns the exit code), for the jobs that run as a program of their own.
        /// </summary>
        public static string Programa(string carpeta, MethodInfo cuerpo)
        {
            AssemblyBuilder ensamblado = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Programa"), AssemblyBuilderAccess.Save, carpeta);
            TypeBuilder tipo = ensamblado.DefineDynamicModule("Programa", "Programa.exe").DefineType("P");
            MethodBuilder main = tipo.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), Type.EmptyTypes);
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Call, cuerpo);
            il.Emit(OpCodes.Ret);
            tipo.CreateType();
            ensamblado.SetEntryPoint(main, PEFileKinds.WindowApplication);
            ensamblado.Save("Programa.exe");
            return Path.Combine(carpeta, "Programa.exe");
        }

        /// <summary>A mouse click at (x, y) of the control, as the window system hands it in: button down, then up.</summary>
        public static void Click(Control c, int x, int y, MouseButtons boton)
        {
            int abajo = boton == MouseButtons.Right ? 0x204 : 0x201;
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", Privado);
            foreach (int msj in new[] { abajo, abajo + 1 })
                wndProc.Invoke(c, new object[] { Message.Create(c.Handle, msj, (IntPtr)(msj == abajo ? (abajo == 0x201 ? 1 : 2) : 0), (IntPtr)((y << 16) | x)) });
            Application.DoEvents();
        }

        /// <summary>A right click on the header of the column, which opens the SmartGrid's menu.</summary>
        public static ContextMenuStrip ClickEnEncabezado(BelneTra.Controles.Grid.SmartGrid g, int columna)
        {
            System.Drawing.Rectangle r = g.Grid.GetCellDisplayRectangle(columna, -1, false);
            Click(g.Grid, r.X + r.Width / 2, r.Y + r.Height / 2, MouseButtons.Right);
            return Campo<ContextMenuStrip>(g, "MenuContextual");
        }
    }

    /// <summary>
    /// Answers the next modal form T from a timer once it is shown: the actions work it as a user does, and
    /// it is closed if they leave it open. Dispose after the dialog: it throws what the actions threw.
    /// </summary>
    sealed class Responde<T> : IDisposable where T : Form
    {
        readonly Timer Reloj = new Timer();
        Exception Error;

        public Responde(Action<T> acciones)
        {
            Reloj.Interval = 50;
            Reloj.Tick += delegate
            {
                T f = Application.OpenForms.OfType<T>().LastOrDefault(o => o.Visible && o.Modal);
                if (f == null) return;
                Reloj.Stop();
                try { acciones(f); } catch (Exception ex) { Error = ex; }
                if (f.Visible && (Error != null || f.DialogResult == DialogResult.None)) f.Close();
            };
            Reloj.Start();
        }

        public void Dispose()
        {
            Reloj.Dispose();
            if (Error != null) ExceptionDispatchInfo.Capture(Error).Throw();
        }
    }
}
