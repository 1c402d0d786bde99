/*
 * Round-trip checks for Encriptador's text and file encryption, and for SingleApp allowing one
 * instance. Text goes through the static calls with the default key, and through an instance with
 * its own key size, hash and key; a wrong key must not give the text back. Files go through DES,
 * Triple_Des and Rijndael, encrypted by the instance and decrypted by the static call and the
 * other way round, while the instance's events report progress and size. SingleApp is checked by a
 * program run in a separate AppDomain.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using BelneTra.Seguridad;
using Xunit;

namespace BelneTra.Tests
{
    public class SeguridadTests
    {
        /// <summary>
        /// Accented letters, ñ, € and quotes check that characters outside ASCII survive the round
        /// trip.
        /// </summary>
        const string Texto = "Año 2024: código ñ € 'x'";

        [Fact]
        public void Texto_ConLlavePorDefectoYConOtra_IdaYVuelta()
        {
            string Cifrado = Encriptador.Encripta(Texto);
            Assert.NotEqual(Texto, Cifrado);
            Assert.Equal(Texto, Encriptador.Desencripta(Cifrado));

            Encriptador E = new Encriptador();
            E.KeySize_Ins = 256;
            E.HashAlgorithm_Ins = "MD5";
            string Otro = E.Obj_Encripta(Texto, "Llave propia");
            Assert.NotEqual(Cifrado, Otro);
            Assert.Equal(Texto, E.Obj_Desencripta(Otro, "Llave propia"));
        }

        [Fact]
        public void Texto_LlaveEquivocada_NoDevuelveElOriginal()
        {
            string Cifrado = Encriptador.Encripta(Texto, "Correcta");
            string Resultado;
            // A wrong key may throw CryptographicException or return other text; in both cases the
            // result must differ from Texto.
            try { Resultado = Encriptador.Desencripta(Cifrado, "Equivocada"); }
            catch (CryptographicException) { Resultado = null; }
            Assert.NotEqual(Texto, Resultado);
        }

        // The instance (with its events) and the static functions must read each other's files.
        [Theory]
        [InlineData(Algoritmo.DES)]
        [InlineData(Algoritmo.Triple_Des)]
        [InlineData(Algoritmo.Rijndael)]
        public void Archivo_CadaAlgoritmo_IdaYVuelta(Algoritmo Alg)
        {
            string Dir = Path.Combine(Path.GetTempPath(), "seg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            try
            {
                // 12345 is not a multiple of 8 or 16, so the last block is partial; seed 3 gives
                // the same data on every run.
                byte[] Datos = new byte[12345];
                new Random(3).NextBytes(Datos);
                string Origen = Path.Combine(Dir, "o.bin"), Cifrado = Path.Combine(Dir, "c.bin"), Final = Path.Combine(Dir, "f.bin");
                File.WriteAllBytes(Origen, Datos);

                Encriptador E = new Encriptador();
                int Porcentaje = -1; long Total = 0;
                // Only the last reported percentage is kept and must be 100, and the finished
                // event's first argument must equal the source's byte count.
                E.Porcentaje_Progreso += (p, o, d) => Porcentaje = p;
                E.Archivo_Encriptado += (t, o, d) => Total = t;
                // The instance calls return 1 on success; the static calls are judged only by the
                // bytes they produce.
                Assert.Equal(1, E.Obj_Encripta_Archivo(Origen, Cifrado, "Llave", Alg));
                Assert.Equal(100, Porcentaje);
                Assert.Equal(Datos.Length, Total);
                Assert.NotEqual(Datos, File.ReadAllBytes(Cifrado));
                Encriptador.Desencripta_Archivo(Cifrado, Final, "Llave", Alg);
                Assert.Equal(Datos, File.ReadAllBytes(Final));

                Encriptador.Encripta_Archivo(Origen, Cifrado, "Llave", Alg);
                Assert.Equal(1, E.Obj_Desencripta_Archivo(Cifrado, Final, "Llave", Alg));
                Assert.Equal(Datos, File.ReadAllBytes(Final));

                // The widest key size the setter takes suits every algorithm.
                E.KeySize_Ins = 256;
                Assert.Equal(1, E.Obj_Encripta_Archivo(Origen, Cifrado, "Llave de treinta y dos caracteres", Alg));
                Assert.Equal(1, E.Obj_Desencripta_Archivo(Cifrado, Final, "Llave de treinta y dos caracteres", Alg));
                Assert.Equal(Datos, File.ReadAllBytes(Final));
            }
            finally { Directory.Delete(Dir, true); }
        }

        [Fact]
        public void Archivo_OrigenInexistenteODestinoVacio_DevuelveMenosUno()
        {
            Encriptador E = new Encriptador();
            // -1 comes back for a missing source, and also for an empty destination name when the
            // source (the test assembly's own file) exists.
            Assert.Equal(-1, E.Obj_Encripta_Archivo(Path.Combine(Path.GetTempPath(), "no-existe.bin"), "x.bin"));
            Assert.Equal(-1, E.Obj_Desencripta_Archivo(typeof(SeguridadTests).Assembly.Location, ""));
        }

        // Runs as a program's Main: SingleApp names its mutex after the program's exe.
        public static int Programa()
        {
            Form Principal = new Form();
            Principal.Text = "Unica";
            bool Mostrado = false;
            System.Windows.Forms.Timer T = new System.Windows.Forms.Timer();
            T.Interval = 200;
            // After 200 ms, while Run's message loop is going, the tick records whether Principal
            // is open and then closes it, which ends Run.
            T.Tick += delegate
            {
                T.Stop();
                foreach (Form F in Application.OpenForms) Mostrado |= F == Principal;
                Principal.Close();
            };
            T.Start();
            bool Primera = SingleApp.Run(Principal);
            bool Segunda = true;
            // Run is called again on another thread and must return false.
            Thread Otra = new Thread(() => Segunda = SingleApp.Run(new Form(), false));
            Otra.Start();
            Otra.Join();
            Mutex M;
            // 0 only when the form was shown, the first Run returned true, the second returned
            // false and a mutex named Programa.exe still exists.
            return Mostrado && Primera && !Segunda && Mutex.TryOpenExisting("Programa.exe", out M) ? 0 : 1;
        }

        [Fact]
        public void SingleApp_MuestraElFormaYUnaSegundaInstanciaNo()
        {
            // The xunit domain has no entry assembly, so the program runs in its own domain.
            string Dir = Path.Combine(Path.GetTempPath(), "prog" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            string Exe = Ayuda.Programa(Dir, typeof(SeguridadTests).GetMethod("Programa"));
            // The new domain reuses the current setup. ExecuteAssembly returns Programa's result,
            // and the domain is unloaded before its directory is deleted.
            AppDomain Dominio = AppDomain.CreateDomain("Programa", null, AppDomain.CurrentDomain.SetupInformation);
            try { Assert.Equal(0, Dominio.ExecuteAssembly(Exe)); }
            finally { AppDomain.Unload(Dominio); Directory.Delete(Dir, true); }
        }
    }
}
