using System;
using System.Windows.Forms;
using System.Diagnostics;
using BelneTra.Comunicacion;
using BelneTra.Imagenes;
using BelneTra.Comunicacion.Mail;
using BelneTra.Comunicacion.FTP;
using BelneTra.BD;

namespace BelneTra.Depuracion
{
    /// <summary>
    /// Proporciona la posibilidad de control la excepciones a bajo nivel, y registrar la información que se produce a lo largo del tiempo
    /// en caso de que algun evento importante se produzca (Excepción, mensaje importante, etc.), 
    /// Esta información puede ser enviada por diferentes metodos de comunicacion (mail,FTP)
    /// </summary>
    public class EscuchadorEventos
    {
        /// <summary>
        /// This is the log every method writes to. All constructors set it, and the methods use it
        /// without a null check.
        /// </summary>
        LogFile AReg;
        CapturadorDePantallas Capturador;
        bool _detenerEnExcepcion=false;
        bool _fotoEnExcepcion = false;
        MetodoDeComunicacion _comunicacion = MetodoDeComunicacion.None;
        /// <summary>
        /// Counter used to name screenshots Img_1.gif, Img_2.gif and so on.
        /// </summary>
        int TotalFotos = 0;
        string Clase;
        string Metodo;
        int Linea;
        // Pending tells is something goes wrong and there are any information to send
        bool PendingSend = false;
        InformacionMail DatosMail;
        CredencialEnvio Credencial;
        InformacionFTP DatosFTP;
        bool MostrarExcepciones = true;
        
        /// <summary>
        /// Indica si se debera abortar la aplicacion en caso de alguna excepcion
        /// </summary>
        public bool DetenerEnExcepcion
        {
            get { return (_detenerEnExcepcion); }
            set { _detenerEnExcepcion = value; }
        }
        /// <summary>
        /// Indica si se debera tomar una fotografia del desktop al ocurrir una excepcion, esta fotografia sera anexada a la información enviada
        /// </summary>
        public bool FotoEnExcepcion
        {
            get { return (_fotoEnExcepcion); }
            set { _fotoEnExcepcion = value; }
        }
        /// <summary>
        /// Capacidad del buffer del escuchador de excepciones, si el número de excepciones son superiores al buffer la información será guardada
        /// de nuevo en el archivo para liberar el espacio usado
        /// </summary>
        public int BufferSize
        {
            get { if (AReg != null) return (AReg.Capacidad); else return (0); }
            set { if (AReg != null) AReg.Capacidad = value; }
        }
        /// <summary>
        /// Establece cual será el método de comunicación a utilizar para enviar la información
        /// </summary>
        public MetodoDeComunicacion Comunicacion
        {
            get { return (_comunicacion); }
            set { _comunicacion = value; }
        }

        public EscuchadorEventos(LogFile areg)
        {
            AReg = areg;
        }
        public EscuchadorEventos(string Archivo)
        {
            AReg = new LogFile(Archivo, "Deafult", "1_0");
        }
        public EscuchadorEventos(string Archivo, string application, string version)
        {
            AReg = new LogFile(Archivo, application, version);
        }
        /// <summary>
        /// Comienza a escuchar la información almacenandola para posteriormente enviarla, se puede controlar cuando se deberá detener la 
        /// aplicacion y si se tomaran fotografias
        /// </summary>
        /// <param name="DetenerEnExcepcion">Indica si se desea detener la aplicacion en caso de que se produzca una excepcion no administrada</param>
        /// <param name="FotoEnExcepcion">Indica si se debe tomar una fotografia del estado actual del sistema al ocurrir una excepcion para ser anexada a la informacion</param>
        public void AdministrarExcepciones(bool DetenerEnExcepcion, bool FotoEnExcepcion)
        {
            this.DetenerEnExcepcion = DetenerEnExcepcion;
            this.FotoEnExcepcion = FotoEnExcepcion;
            // Application.ThreadException receives exceptions from Windows Forms UI-thread
            // handlers, and AppDomain.UnhandledException receives those from other threads. Each
            // call adds another subscription, so calling this twice handles every exception twice.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ThreadExceptionHandler);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);
        }
        /// <summary>
        /// Administrador de Errores 
        /// </summary>
        private void ThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // Marks that TerminaEscuchar must zip and send the evidence.
            PendingSend = true;
            // The screenshot is taken before the dialog opens, so it shows the screen at the
            // moment of the error rather than the dialog.
            if (FotoEnExcepcion)
                ObtenPantalla();
            ObtenTrazaDeEjecucion(new StackTrace(true));
            System.Diagnostics.Trace.WriteLine(String.Format("Error: {0}", e.Exception.Message));
            Console.WriteLine(String.Format("Error: {0}", e.Exception.Message));

            if (MostrarExcepciones)
            {
                // Abort requests shutdown. Any other result adopts the user's choice about future
                // dialogs, and once that choice is false, no later error shows a dialog.
                using (ItHappens Excep = new ItHappens(e.Exception.Message))
                {
                    DialogResult Opcion = Excep.ShowDialog();
                    // Si desea abortar establece la propiedad
                    if (Opcion == DialogResult.Abort)
                        this._detenerEnExcepcion = true;
                    // Declara de forma global si se mostraran o no los eventos
                    else
                        this.MostrarExcepciones = Excep.SeguirMostrandoExcepciones;
                }
            }

            // The entry is logged after the dialog, so it is written even when the user chooses
            // Abort. Application.Exit follows.
            AReg.AgregaRecord(e.Exception.Message, Severity.Error);
            // Si por defecto se tiene que abortar de forma inmediata lo hace
            if (DetenerEnExcepcion)
                Application.Exit();
        }
        /// <summary>
        /// Administrador de Excepciones no Previstas
        /// </summary>
        private void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            PendingSend = true;
            if(FotoEnExcepcion)
                ObtenPantalla();
            ObtenTrazaDeEjecucion(new StackTrace(true));
            System.Diagnostics.Trace.WriteLine(String.Format("Error: {0}", ((Exception)e.ExceptionObject).Message));
            Console.WriteLine(String.Format("Error: {0}", ((Exception)e.ExceptionObject).Message));
            
            if (MostrarExcepciones)
            {
                using (ItHappens Excep = new ItHappens(((Exception)e.ExceptionObject).Message))
                {
                    DialogResult Opcion = Excep.ShowDialog();
                    // Si desea abortar establece la propiedad
                    if (Opcion == DialogResult.Abort)
                        this._detenerEnExcepcion = true;
                    // Declara de forma global si se mostraran o no los eventos
                    else
                        this.MostrarExcepciones = Excep.SeguirMostrandoExcepciones;
                }
            }

            AReg.AgregaRecord(((Exception)e.ExceptionObject).Message, Severity.Error);
            // When the runtime ends the program after this event, the record is written and the
            // report zipped and sent now, or they would be lost with it.
            if (e.IsTerminating)
                TerminaEscuchar();
            // Si por defecto se tiene que abortar de forma inmediata lo hace
            if (DetenerEnExcepcion)
                Application.Exit();
        }
        /// <summary>
        /// Toma una fotografia del Desktop y la guarda con un nombre en particular dentro de la ruta especificada
        /// </summary>
        public void ObtenPantalla()
        {
            // Incremented before capture so that names start at Img_1.gif. On failure it is
            // decremented, so the next capture reuses the number. Names must keep the "Img_*.gif"
            // form that TerminaEscuchar searches for.
            TotalFotos++;
            try
            {
                if (Capturador == null)
                    Capturador = new CapturadorDePantallas();
                Capturador.Capturar(CapturadorDePantallas.TipoDeCaptura.PrimaryScreen,
                    String.Format("{0}Img_{1}.gif", AReg.RutaArchivo, TotalFotos.ToString()),
                    AdministradorDeFormatos.Formatos.imgGIF, 1.0f,
                    false, false);
            }
            catch (Exception e)
            {
                // Se anota directo: GuardaMensajeError volveria a pedir la foto y se repetiria sin fin
                AReg.AgregaRecord(e.Message, Severity.Error);
                TotalFotos--;
            }
        }
        /// <summary>
        /// Guarda un mensaje bajo la clasificacion de Información
        /// </summary>
        /// <param name="Mensaje">Información a escribir</param>
        public void GuardaMensaje(string Mensaje)
        {
            GuardaMensaje(Mensaje, Seriedad.Informacion);
        }
        /// <summary>
        /// Guarda un mensaje con la clasificación especificada
        /// </summary>
        /// <param name="Mensaje">Información a escribir</param>
        /// <param name="Gravedad">Tipo de mensaje a manejar</param>
        public void GuardaMensaje(string Mensaje, Seriedad Gravedad)
        {
            // Informacion and Depuracion are logged without a location. Advertencia and Error
            // refresh Clase, Metodo and Linea from the current stack first, so their entries carry
            // a file, a method and a line.
            switch (Gravedad)
            {
                case Seriedad.Informacion:
                    AReg.AgregaRecord(Mensaje, (Severity)Gravedad);
                    break;
                case Seriedad.Advertencia:
                    ObtenTrazaDeEjecucion(new StackTrace(true));
                    Trace.WriteLine(String.Format("Error: {0}", Mensaje));
                    Console.WriteLine(String.Format("Warning: {0}", Mensaje));
                    AReg.AgregaRecord(Mensaje, (Severity)Gravedad, Clase, Metodo, Linea);
                    break;
                case Seriedad.Error:
                    // Follows the same sequence as the exception handlers: flag for sending,
                    // screenshot, location, dialog, log, then optional exit.
                    PendingSend = true;
                    if (FotoEnExcepcion)
                        ObtenPantalla();
                    ObtenTrazaDeEjecucion(new StackTrace(true));
                    Trace.WriteLine(String.Format("Error: {0}", Mensaje));
                    Console.WriteLine(String.Format("Error: {0}", Mensaje));
                    if (MostrarExcepciones)
                    {
                        using (ItHappens Excep = new ItHappens(Mensaje))
                        {
                            DialogResult Opcion = Excep.ShowDialog();
                            // Si desea abortar establece la propiedad
                            if (Opcion == DialogResult.Abort)
                                this._detenerEnExcepcion = true;
                            // Declara de forma global si se mostraran o no los eventos
                            else
                                this.MostrarExcepciones = Excep.SeguirMostrandoExcepciones;
                        }
                    }
                    AReg.AgregaRecord(Mensaje, (Severity)Gravedad, Clase, Metodo, Linea);
                    // Si por defecto se tiene que abortar de forma inmediata lo hace
                    if (DetenerEnExcepcion)
                        Application.Exit();
                    break;
                case Seriedad.Depuracion:
                    AReg.AgregaRecord(Mensaje, (Severity)Gravedad);
                    Trace.WriteLine(String.Format("Debug: {0}", Mensaje));
                    break;                
                default:
                    AReg.AgregaRecord(Mensaje, (Severity)Gravedad);
                    break;
            }
        }
        /// <summary>
        /// Guarda un mensaje con Gravedad de Error
        /// </summary>
        /// <param name="Mensaje">Información a escribir</param>
        public void GuardaMensajeError(string Mensaje)
        {
            GuardaMensaje(Mensaje, Seriedad.Error);
        }
        /// <summary>
        /// Guarda un mensaje con Gravedad de Depuracion
        /// </summary>
        /// <param name="Mensaje">Información a escribir</param>
        public void GuardaMensajeDepuracion(string Mensaje)
        {
            GuardaMensaje(Mensaje, Seriedad.Depuracion);
        }
        /// <summary>
        /// Guarda un mensaje con Gravedad de Advertencia
        /// </summary>
        /// <param name="Mensaje">Información a escribir</param>
        public void GuardaMensajeAdvertencia(string Mensaje)
        {
            GuardaMensaje(Mensaje, Seriedad.Advertencia);
        }
        /// <summary>
        /// Obtiene la ultima traza de ejecución que se tuvo, en esta traza obtiene el nombre de la clase que la produjo, el metodo y la linea
        /// de ejecución
        /// </summary>
        /// <param name="MyTraza">Instancia de la clase traza que se obtendra al ocurrir el evento</param>
        private void ObtenTrazaDeEjecucion(StackTrace MyTraza)
        {
            // Toma varios eventos posteriores hasta que encuentre un evento donde el nombre de arhcivo sea diferente al declarado
            // como EscuchadorEventos, tipico de haber una excepcion no capturada en un evento gui.
            int trazaTotal = MyTraza.FrameCount;
            // Walks the frames, skipping until the first one of this class, then takes the next one
            // of another class that has file information. For example, frames [EscuchadorEventos.cs,
            // none, Program.cs] give Program.cs. If no frame qualifies, the last frame examined is used.
            int trazaEventos = 0;
            StackFrame Atrapado = null;
            for (int indTraza = 0; indTraza < trazaTotal; indTraza++)
            {
                Atrapado = MyTraza.GetFrame(indTraza);
                if (trazaEventos > 0)
                {
                    if(Atrapado.GetMethod().DeclaringType != typeof(EscuchadorEventos) && Atrapado.GetFileName() != null)
                        break;
                    continue;
                }
                else if (Atrapado.GetMethod().DeclaringType == typeof(EscuchadorEventos))
                {
                    trazaEventos++;
                    continue;
                }
                else
                    continue;
            }
            try
            {
                // If the chosen frame has no file name, Clase is left null and Split throws, so
                // Metodo and Linea keep their earlier values. With an empty stack, Atrapado is
                // null and all three keep their earlier values.
                Clase = Atrapado.GetFileName();
                string[] ElementosClase = Clase.Split(new char[] { '\\' });
                // Keeps only the file name, so "C:\src\Form1.cs" becomes "Form1.cs".
                Clase = ElementosClase[ElementosClase.Length - 1];
                Metodo = Atrapado.GetMethod().ToString();
                // Drops the parameter list, so "Void Guardar(System.String)" becomes "Void
                // Guardar". GetFileLineNumber gives 0 when no line information is available.
                Metodo = Metodo.Substring(0, Metodo.LastIndexOf("("));
                Linea = Atrapado.GetFileLineNumber();
            }
            catch (Exception e)
            { } // Sigue con una traza previa
        }
        /// <summary>
        /// Vacia todo el contenido de la bitacora de sesion hasta ese punto a archivo y libera espacio de memoria
        /// </summary>
        public void VaciaInformacion()
        {
            AReg.VaciaInformacion();
        }
        /// <summary>
        /// Se encarga de enviar y terminar la sesion actual de escuchador de eventos, se vacía la información y se envia por el medio
        /// de transporte y formato previamente especificado.
        /// </summary>
        public void TerminaEscuchar()
        {
            // Flushes the log first so the file on disk is complete before it is zipped. Nothing
            // is zipped or sent unless an error has been recorded since the listener was created.
            AReg.VaciaInformacion();
            if (PendingSend)
            {
                // Nombre de la informacion zip
                string NombreArchivo = AReg.RutaArchivo + AReg.Aplicacion + "_" + AReg.Sesion.Replace(":","_") + ".zip";
                // Lista de archivos a comprimir
                // "." names the folder of a log with no folder of its own, the current one.
                string[] Imagenes = System.IO.Directory.GetFiles((AReg.RutaArchivo + ".").Replace('\\', System.IO.Path.DirectorySeparatorChar), "Img_*.gif", System.IO.SearchOption.TopDirectoryOnly);
                // Takes every Img_*.gif in the log folder, including any left there earlier, and
                // puts the log file last in the list. The zip name replaces ':' in the session
                // text because Windows file names cannot contain it.
                string InfoBitacora = AReg.Archivo.Replace('\\', System.IO.Path.DirectorySeparatorChar);
                // Union de ambas direcciones
                string[] Archivos = new string[Imagenes.Length + 1];
                for (int x = 0; x < Imagenes.Length; x++)
                    Archivos[x] = Imagenes[x];
                Archivos[Archivos.Length - 1] = InfoBitacora;
                //Comprime toda la informacion en un archivo zip
                Compresor.Comprimir(Archivos, NombreArchivo, false, 9);
                // Elimina los archivos generados anteriormente
                for (int x = 0; x < Archivos.Length; x++)
                {
                    try
                    {
                        // Each file is deleted after zipping. A failed delete is ignored and
                        // leaves that file in place.
                        System.IO.File.Delete(Archivos[x]);
                    }
                    catch (Exception e)
                    {
                        // No hagas nada, pude que no exista el archivo, sea temporal o no se disponga de privilegios
                    }
                }
                switch (this.Comunicacion)
                {
                    // Enviar por Mail
                    case MetodoDeComunicacion.Mail:
                        // Needs DatosMail and Credencial from FijaComunicacion. Setting
                        // Comunicacion directly leaves them unset.
                        DatosMail.Adjunto = NombreArchivo;
                        MailSender.SendMail(DatosMail, Credencial);
                        break;
                    // Enviar por FTP
                    case MetodoDeComunicacion.FTP:
                        // The using block disposes the client even if login or upload throws. The
                        // zip is not deleted after sending.
                        using (Comunicacion.FTP.Cliente EnviadorFTP = new Cliente())
                        {
                            EnviadorFTP.Servidor_FTP = DatosFTP.Servidor;
                            EnviadorFTP.Puerto_FTP = DatosFTP.Puerto;
                            EnviadorFTP.Usuario_FTP = DatosFTP.Usuario;
                            EnviadorFTP.Password_FTP = DatosFTP.Password;
                            EnviadorFTP.Ruta_FTP = DatosFTP.Ruta;
                            EnviadorFTP.Firmarse();
                            EnviadorFTP.SubirArchivo_FTP(NombreArchivo);
                            EnviadorFTP.AbortarConexion_FTP();
                        }
                        break;
                    // Sin Metodo de Envio
                    case MetodoDeComunicacion.None:
                        break;
                }
            }
        }
        /// <summary>
        /// Indica como se debera enviar los datos de Escuchador por medio de Correo Electronico
        /// </summary>
        /// <param name="IMail">Datos de Mail</param>
        /// <param name="ICred">Datos de Acceso al Protocolo</param>
        public void FijaComunicacion(InformacionMail IMail, Comunicacion.Mail.CredencialEnvio ICred)
        {
            // The last FijaComunicacion call decides the method. Settings stored earlier for the
            // other method stay in place but unused.
            this.Comunicacion = MetodoDeComunicacion.Mail;
            DatosMail = IMail;
            Credencial = ICred;
        }
        /// <summary>
        /// Indica como se debera enviar los datos de Escuchador por medio de Correo Electronico
        /// </summary>
        public void FijaComunicacion(string SMTP, int Puerto, string Asunto, string De, string Para, string ConCopia, string ConCopiaOculta, string Contrasena,
            string Mensaje)
        {
            this.Comunicacion = MetodoDeComunicacion.Mail;
            DatosMail = new InformacionMail(De, Para, Mensaje, Asunto, "", ConCopia, ConCopiaOculta);
            Credencial = new CredencialEnvio(SMTP, Contrasena, Puerto);
        }
        /// <summary>
        /// Indica como se debera enviar los datos de Escuchador por medio de FTP
        /// </summary>
        /// <param name="IFTP">Datos de Acceso a FTP</param>
        public void FijaComunicacion(InformacionFTP IFTP)
        {
            this.Comunicacion = MetodoDeComunicacion.FTP;
            DatosFTP = IFTP;
        }
        /// <summary>
        /// Indica como se debera enviar los datos de Escuchador por medio de FTP
        /// </summary>
        public void FijaComunicacion(string servidor, string usuario, string password, string ruta, int puerto)
        {
            this.Comunicacion = MetodoDeComunicacion.FTP;
            DatosFTP = new InformacionFTP(servidor, usuario, password, ruta, puerto);
        }
    }
}
