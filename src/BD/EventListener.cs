using System;
using System.Diagnostics;
using System.IO;

namespace BelneTra.BD
{
    /// <summary>
    /// Grabador de eventos de sistema
    /// </summary>
    public class EventListener
    {
        /// <summary>
        /// Archivo del registro
        /// </summary>
        private LogFile AReg;
        /// <summary>
        /// Nombre de la clase que origina el evento
        /// </summary>
        private string Clase;
        /// <summary>
        /// Nombre del metodo que origina el evento
        /// </summary>
        private string Metodo;
        /// <summary>
        /// Numero de linea en el código donde sucede el evento
        /// </summary>
        private int Linea;

        #region Envio de Mensajes
        
        private MailInfo _datosMailInfo;
        private Credential _credencial;
        /// <summary>
        /// Variable para indicar si la sesion finalizo con algun error que envie el correo
        /// </summary>
        private Boolean PendingSend = false;
        #endregion

        #region Constructores

        /// <summary>
        /// Crear un Escuchador de la informacion del sistema
        /// </summary>
        /// <param name="areg">Archivo de registro a utilizar</param>
        public EventListener(LogFile areg)
        {
            AReg = areg;
        }

        /// <summary>
        /// Crear un Escuchador de la informacion del sistema
        /// </summary>
        /// <param name="Archivo">Archivo a donde guardara la informacion</param>
        public EventListener(string Archivo)
        {
            // The file name is passed through as given; LogFile appends ".brg" and upper-cases it,
            // so Archivo may differ from the string given here.
            AReg = new LogFile(Archivo, "Deafult", "1_0");
        }

        /// <summary>
        /// Crear un Escuchador de la informacion del sistema
        /// </summary>
        /// <param name="Archivo">Archivo a donde guardara la informacion</param>
        /// <param name="application">Nombre de la aplicacion</param>
        /// <param name="version">Nombre de la version de la aplicacion</param>
        public EventListener(string Archivo, string application, string version)
        {
            AReg = new LogFile(Archivo, application, version);
        }

        #endregion

        #region Mensajes

        /// <summary>
        /// Almacena un mensaje de informacion
        /// </summary>
        /// <param name="Mensaje"></param>
        public void GuardaMensaje(string Mensaje)
        {
            GuardaMensaje(Mensaje, Severity.Informacion);
        }

        /// <summary>
        /// Almacena un mensaje con la informacion deseada
        /// </summary>
        /// <param name="Mensaje">Mensaje a almacenar</param>
        /// <param name="Gravedad">Gravedad del mensaje</param>
        public void GuardaMensaje(string Mensaje, Severity Gravedad)
        {
            // Only warnings and errors capture a stack trace and fill Clase, Metodo and Linea; the
            // other severities store empty class and method and line 0.
            switch (Gravedad)
            {
                case Severity.Informacion:
                    AReg.AgregaRecord(Mensaje, Gravedad);
                    break;
                case Severity.Advertencia:
                    // The trace is taken here, so its first frames belong to this class;
                    // ObtenTrazaDeEjecucion skips frames to reach the caller.
                    ObtenTrazaDeEjecucion(new StackTrace(true));
                    System.Diagnostics.Trace.WriteLine(String.Format("Warning: {0}", Mensaje));
                    Console.WriteLine(String.Format("Warning: {0}", Mensaje));

                    AReg.AgregaRecord(Mensaje, Gravedad, Clase, Metodo, Linea);
                    break;
                case Severity.Error:
                    // Set before anything can throw, so even if the record fails to be written the
                    // session is still marked for mailing at TerminaEscuchar.
                    PendingSend = true;
                    
                    ObtenTrazaDeEjecucion(new StackTrace(true));
                    System.Diagnostics.Trace.WriteLine(String.Format("Error: {0}", Mensaje));
                    Console.WriteLine(String.Format("Error: {0}", Mensaje));

                    AReg.AgregaRecord(Mensaje, Gravedad, Clase, Metodo, Linea);
                    break;
                case Severity.Depuracion:
                    AReg.AgregaRecord(Mensaje, Gravedad);
                    System.Diagnostics.Trace.WriteLine(String.Format("Debug: {0}", Mensaje));
                    break;
                default:
                    AReg.AgregaRecord(Mensaje, Gravedad);
                    break;
            }
        }

        /// <summary>
        /// Guarda un mensaje de que hubo un error
        /// </summary>
        /// <param name="Mensaje">Mensaje con la informacion del error</param>
        public void GuardaMensajeError(string Mensaje)
        {
            GuardaMensaje(Mensaje, Severity.Error);
        }

        /// <summary>
        /// Guarda un mensaje de un error de depuracion
        /// </summary>
        /// <param name="Mensaje">Lo que se anoto en el codigo</param>
        public void GuardaMensajeDepuracion(string Mensaje)
        {
            GuardaMensaje(Mensaje, Severity.Depuracion);
        }

        /// <summary>
        /// Guarda un mensaje de advertencia en el registro
        /// </summary>
        /// <param name="Mensaje">Anotacion de la advertencia</param>
        public void GuardaMensajeAdvertencia(string Mensaje)
        {
            GuardaMensaje(Mensaje, Severity.Advertencia);
        }

        #endregion

        /// <summary>
        /// Fija el Archivo, nombre de la clase, metodo y linea con la informacion de la traza
        /// </summary>
        /// <param name="MyTraza">Traza con la informacion de la aplicacion</param>
        private void ObtenTrazaDeEjecucion(StackTrace MyTraza)
        {
            // Walks the frames until it has seen one of this class, then stops at the next frame
            // of another class that has a file name. If no such frame exists, sf ends as the last
            // frame examined.
            int frames = MyTraza.FrameCount;
            int count = 0;
            StackFrame sf = null;

            for (int i = 0; i < frames; i++)
            {
                sf = MyTraza.GetFrame(i);
                if (count > 0)
                {
                    if (sf.GetMethod().DeclaringType != typeof(EventListener) && sf.GetFileName() != null)
                    {
                        //En este punto sf es el frame donde fue llamada la excepcion
                        break;
                    }
                }
                else
                    if (sf.GetMethod().DeclaringType == typeof(EventListener))
                    {
                        // En este punto de la pila de traza estan los frames del valor devuelto
                        // por la funcion que arroja la excepcion
                        count++;
                    }
            }
            // Any failure (no frames, no file name, no "(" in the method text) is swallowed and
            // leaves Clase, Metodo and Linea with the values from the previous call.
            try
            {
                Clase = sf.GetFileName();
                // Keeps only the file name after the last backslash, e.g. "C:\src\Form1.cs" gives
                // "Form1.cs".
                Clase = Clase.Substring(Clase.LastIndexOf("\\") + 1);
                Metodo = sf.GetMethod().ToString();
                // Cuts the parameter list, e.g. "Void Guardar(Int32)" gives "Void Guardar".
                Metodo = Metodo.Substring(0, Metodo.LastIndexOf("("));
                Linea = sf.GetFileLineNumber();
            }

            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Termina el escuchar
        /// </summary>
        public void TerminaEscuchar()
        {
            // Flushes queued records first so the log on disk is complete before it is zipped and
            // deleted.
            AReg.VaciaInformacion();

            if (PendingSend)
            {
                // Sesion holds colons ("yyyyMMdd HH:mm:ss"), which are not allowed in Windows file
                // names, so they become underscores, e.g. "20240101 03_15_00".
                String ZipFile = AReg.RutaArchivo + AReg.Aplicacion + "_" + AReg.Sesion.Replace(":", "_") + ".zip";
                // Every Img_*.gif in the log folder is taken, not only those from this session.
                // "." names the folder of a log with no folder of its own, the current one.
                string[] ImagenesErr = Directory.GetFiles((AReg.RutaArchivo + ".").Replace('\\', Path.DirectorySeparatorChar), "Img_*.gif", SearchOption.TopDirectoryOnly);

                // Intenta comprimir si se a escrito algo en el registro de errores
                string eFile = AReg.Archivo.Replace('\\', Path.DirectorySeparatorChar);

                string[] FilesToCompress = new string[ImagenesErr.Length + 1];

                for (int i = 0; i < ImagenesErr.Length; i++)
                    FilesToCompress[i] = ImagenesErr[i];
                // The log file always goes in the last slot, after the images.
                FilesToCompress[FilesToCompress.Length - 1] = eFile;

                Compresor.Comprimir(FilesToCompress, ZipFile, false, 9);

                // Sources are deleted after compression whether or not it succeeded; a file that
                // cannot be deleted is skipped silently.
                for (int i = 0; i < FilesToCompress.Length; i++)
                {
                    try
                    {
                        File.Delete(FilesToCompress[i]);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Envia mensaje de error
                _datosMailInfo.Adjunto = ZipFile;
                // Requires FijaComunicacion to have been called beforehand; otherwise
                // _datosMailInfo is null here. Send errors propagate to the caller.
                Mailer.SendMail(_datosMailInfo, _credencial);

            }

        }

        /// <summary>
        /// Fija los datos de comunicacion
        /// </summary>
        /// <param name="mailInfo"></param>
        /// <param name="ICred"></param>
        public void FijaComunicacion(MailInfo mailInfo, Credential ICred)
        {
            _datosMailInfo = mailInfo;
            _credencial = ICred;

        }

        /// <summary>
        /// Fija los datos de envio de correo
        /// </summary>
        /// <param name="SMTP"></param>
        /// <param name="Puerto"></param>
        /// <param name="Asunto"></param>
        /// <param name="De"></param>
        /// <param name="Para"></param>
        /// <param name="ConCopia"></param>
        /// <param name="ConCopiaOculta"></param>
        /// <param name="Contrasena"></param>
        /// <param name="Mensaje"></param>
        public void FijaComunicacion(string SMTP, int Puerto, string Asunto, string De, string Para, string ConCopia, string ConCopiaOculta, string Contrasena, string Mensaje)
        {
            // The attachment starts empty; TerminaEscuchar fills it with the zip path just before
            // sending.
            _datosMailInfo = new MailInfo(De, Para, Mensaje, Asunto, "", ConCopia, ConCopiaOculta);
            _credencial = new Credential(SMTP, Contrasena, Puerto);
        }
    }
}
