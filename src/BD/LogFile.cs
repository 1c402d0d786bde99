using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Collections.Generic;

namespace BelneTra.BD
{
    /// <summary>
    /// Archivo de registro
    /// </summary>
    public class LogFile
    {
        #region Variables

        /// <summary>
        /// Aplicacion
        /// </summary>
        private string _Aplicacion;

        /// <summary>
        /// Obtiene o fija la aplicacion a la que hace referencia la informacion del log
        /// </summary>
        public string Aplicacion
        {
            get { return _Aplicacion; }
            set { _Aplicacion = value; }
        }

        /// <summary>
        /// Version del programa
        /// </summary>
        private string _Version;

        /// <summary>
        /// Version del programa que hace referencia la informacion
        /// </summary>
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// Identificacion de la sesion
        /// </summary>
        private string _Sesion;

        /// <summary>
        /// Obtiene la sesion
        /// </summary>
        public string Sesion
        {
            get { return _Sesion; }
        }

        /// <summary>
        /// Capacidad del archivo
        /// </summary>
        private int _Capacidad = 10;

        /// <summary>
        /// Capacidad de la cola de informacion
        /// </summary>
        public int Capacidad
        {
            get { return _Capacidad; }
            set { _Capacidad = value; }
        }

        /// <summary>
        /// Nombre del archivo del Registro
        /// </summary>
        private string _Archivo;

        /// <summary>
        /// Envia la propiedad de la ruta del archivo
        /// </summary>
        public string Archivo
        {
            get { return _Archivo; }
        }

        /// <summary>
        /// Coleccion de Records
        /// </summary>
        private Queue<Record> Records;

        #region Informacion de la sesiòn
        /// <summary>
        /// Nombre de la persona que trabaja
        /// </summary>
        private string Usuario;

        /// <summary>
        /// Identificador del proceso
        /// </summary>
        private int _pID;
        /// <summary>
        /// Identificador de proceso
        /// </summary>
        public int Proceso
        {
            get { return _pID; }
        }

        /// <summary>
        /// Nombre del proceso
        /// </summary>
        private string _pName;
        /// <summary>
        /// Nombre del proceso
        /// </summary>
        public string NombreProceso
        {
            get { return _pName; }
        }

        /// <summary>
        /// Maquina que esta presentando el error
        /// </summary>
        private string _MachineName;

        /// <summary>
        /// Obtiene el nombre del equipo
        /// </summary>
        public string NombrePC
        {
            get { return _MachineName; }
        }

        /// <summary>
        /// Domain en el cual se presenta el problema
        /// </summary>
        private string _ADomain;

        /// <summary>
        /// Obtiene el dominio
        /// </summary>
        public string Dominio
        {
            get { return _ADomain; }
        }
        #endregion

        /// <summary>
        /// Nombre del archivo
        /// </summary>
        public string NombreArchivo
        {
            get
            {
                // Text after the last backslash; with no backslash, LastIndexOf returns -1 and the
                // whole path is returned.
                return Archivo.Substring(Archivo.LastIndexOf("\\") + 1);
            }
        }

        /// <summary>
        /// Ruta donde esta al archivo
        /// </summary>
        public string RutaArchivo
        {
            get
            {
                // With a backslash at index 0 the folder is "\\" (root of the current drive); with
                // none it is an empty string, the current folder.
                if ( Archivo.LastIndexOf("\\") >= 0 )
                    return Archivo.Substring(0 , Archivo.LastIndexOf("\\") + 1);
                    else
                    return "";
            }
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Crear un archivo de registro de errores en tiempo de ejecucion
        /// </summary>
        /// <param name="Archivo">Direccion en donde se almacenara la informacion del error</param>
        public LogFile(string Archivo)
        {
            Records = new Queue<Record>();
            Usuario = WindowsIdentity.GetCurrent().Name.ToString();
            _Archivo = Archivo;
            Aplicacion = "No Especificada";
            Version = "1.0";
            _Sesion = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");

            IniciaRecord();
        }

        /// <summary>
        /// Crear un archivo de registro de errores en tiempo de ejecucion
        /// </summary>
        /// <param name="Archivo">Direccion en donde se almacenara la informacion del error</param>
        /// <param name="Aplicacion">Nombre de la aplicacion</param>
        /// <param name="Version">Version de la informacion</param>
        public LogFile(string Archivo, string Aplicacion, string Version)
        {
            Records = new Queue<Record>();
            Usuario = WindowsIdentity.GetCurrent().Name.ToString();
            _Archivo = Archivo;
            this.Aplicacion = Aplicacion;
            this.Version = Version;
            _Sesion = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");

            IniciaRecord();

        }
        #endregion

        #region Inicio y fin de la informacion
        /// <summary>
        /// Inicia la informacion del Record a ser grabada
        /// </summary>
        private void IniciaRecord()
        {
            _pID = Process.GetCurrentProcess().Id;
            _pName = Process.GetCurrentProcess().ProcessName;
            _MachineName = System.Environment.MachineName;
            _ADomain = AppDomain.CurrentDomain.FriendlyName;

            // The check is on "brg" without the dot, so a name like "logbrg" is kept unchanged.
            if (!_Archivo.EndsWith("brg", StringComparison.CurrentCultureIgnoreCase))
                _Archivo += ".brg";

            // The path is upper-cased after the extension is added, so Archivo always ends in
            // ".BRG" or "BRG".
            _Archivo = Archivo.ToUpper();

            // Opened with append=false: an existing file with this name is overwritten, and every
            // LogFile starts with just the header line.
            StreamWriter MyFile = new StreamWriter(Archivo, false);

            // Header line: Sesion|Aplicacion|Version|Proceso|NombreProceso|NombrePC|Dominio.
            MyFile.WriteLine(string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}" , Sesion , Aplicacion , Version , Proceso.ToString() , NombreProceso , NombrePC , Dominio));
            MyFile.Close();

        }

        /// <summary>
        /// Vacia la informacion contenida en la memoria a un archivo para su almacenamiento
        /// </summary>
        public void VaciaInformacion()
        {
            // Opened in append mode so the header written at construction and earlier flushes are
            // kept.
            using (StreamWriter MyFile = new StreamWriter(Archivo, true))
            {
                while (Records.Count > 0)
                {
                    Record r = Records.Dequeue();
                    MyFile.WriteLine(r.ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// Agrega un registro al final del archivo
        /// </summary>
        /// <param name="Mensaje">Informacion de Mensaje</param>
        public void AgregaRecord(string Mensaje)
        {
            AgregaRecord(Mensaje, Severity.Informacion);
        }

        /// <summary>
        /// Agrega un registro al final del archivo de Regisro de Errores
        /// </summary>
        /// <param name="Mensaje">Informacion del registro</param>
        /// <param name="Gravedad">Gravedad para este registro</param>
        public void AgregaRecord(string Mensaje, Severity Gravedad)
        {
            // Records without a source get empty class and method and line 0.
            AgregaRecord(Mensaje, Gravedad, "", "", 0);
        }

        /// <summary>
        /// Agrega un registro al final del archivo de Regisro de Errores
        /// </summary>
        /// <param name="Mensaje">Informacion del registro</param>
        /// <param name="Gravedad">Gravedad para este registro</param>
        /// <param name="Clase">Clase que origina el error</param>
        /// <param name="Metodo">Funcion que provoco el error</param>
        /// <param name="Linea">Numero de linea donde sucedio el error</param>
        public void AgregaRecord(string Mensaje, Severity Gravedad, string Clase, string Metodo, int Linea)
        {
            Records.Enqueue(new Record(Mensaje, Gravedad, Clase, Metodo, Linea));

            // The flush happens once the queue exceeds Capacidad; with the default 10, the 11th
            // record triggers writing all 11. A Capacidad of 0 or less flushes on every record.
            if (Records.Count > Capacidad)
                VaciaInformacion();
        }
    }

    /// <summary>
    /// Registro que almacenara la informacion deseada
    /// </summary>
    public class Record
    {
        #region Variables

        /// <summary>
        /// Severidad de la informacion
        /// </summary>
        private Severity _Tipo;

        /// <summary>
        /// Mensaje de la informacion
        /// </summary>
        private string _Mensaje;

        /// <summary>
        /// Clase que origina el registro
        /// </summary>
        private string _Clase;

        /// <summary>
        /// Método que origina el registro
        /// </summary>
        private string _Metodo;

        /// <summary>
        /// Numero de linea del codigo que origina el registro
        /// </summary>
        private int _Linea;

        /// <summary>
        /// Momento en el que se genera el Record
        /// </summary>
        private DateTime _Momento;

        /// <summary>
        /// Obtiene el tipo del mensaje
        /// </summary>
        public string Tipo
        {
            get
            {
                switch (_Tipo)
                {
                    case Severity.Informacion:
                        return "Info";
                    case Severity.Advertencia:
                        return "Warn";
                    case Severity.Error:
                        return "Error";
                    case Severity.Depuracion:
                        return "Debug";
                    default:
                        return "???";
                }
            }
        }

        /// <summary>
        /// Obtiene o fija el mensaje de la informacion del RECORD
        /// </summary>
        public string Mensaje
        {
            get { return _Mensaje; }
            set { _Mensaje = value; }
        }

        /// <summary>
        /// Obtiene o fija la clase
        /// </summary>
        public string Clase
        {
            get { return _Clase; }
            set { _Clase = value; }
        }
        /// <summary>
        /// Obtiene o fija el método que generó el registro
        /// </summary>
        public string Metodo
        {
            get { return _Metodo; }
            set { _Metodo = value; }
        }
        /// <summary>
        /// Obtiene o fija el numero de linea del registro
        /// </summary>
        public int Linea
        {
            get { return _Linea; }
            set { _Linea = value; }
        }
        /// <summary>
        /// Momento en el que se genero el Record
        /// </summary>
        public DateTime Momento
        {
            get { return _Momento; }
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Inicia un registro de informacion
        /// </summary>
        public Record()
        {
            _Momento = DateTime.Now;
        }

        /// <summary>
        /// Inicia la informacion de un record a partir de un mensaje
        /// </summary>
        /// <param name="mensaje">Mensaje que sera guardado</param>
        public Record(string mensaje)
        {
            _Mensaje = mensaje;
            _Momento = DateTime.Now;
        }

        /// <summary>
        /// Inicia la informacion de un record a partir de un mensaje
        /// </summary>
        /// <param name="mensaje">Mensaje que sera guardado</param>
        public Record(string mensaje, Severity tipo)
        {
            _Mensaje = mensaje;
            _Tipo = tipo;
            _Momento = DateTime.Now;
        }

        /// <summary>
        /// Inicia la informacion de un record a partir de un mensaje
        /// </summary>
        /// <param name="mensaje">Mensaje que sera guardado</param>
        /// <param name="tipo">Tipo de mensaje</param>
        /// <param name="clase">Clase que origino el error</param>
        /// <param name="metodo">Metodo de la clase que origino el error</param>
        /// <param name="linea">Linea del codigo donde se dio el error</param>
        public Record(string mensaje, Severity tipo, string clase, string metodo, int linea)
        {
            _Clase = clase;
            _Linea = linea;
            _Mensaje = mensaje;
            _Metodo = metodo;
            _Tipo = tipo;
            _Momento = DateTime.Now;
        }
        #endregion

        /// <summary>
        /// Obtiene la informacion en forma de cadena
        /// </summary>
        /// <returns>Momento|Mensaje|Tipo|Clase|Método|Linea</returns>
        public override string ToString()
        {
            // Momento keeps only the time with a 24-hour clock and no date, e.g. 15:04:05.123
            // prints as "15:04:05.12"; the date is only in the file header.
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}", Momento.ToString("HH:mm:ss.ff"), Mensaje, Tipo, Clase, Metodo, Linea.ToString());
        }
    }

    #region Acceso al correo
    /// <summary>
    /// Almacena la informacion necesaria para el enviar los mails
    /// </summary>
    public class MailInfo
    {
        /// <summary>
        /// Asunto del mensaje
        /// </summary>
        private string _Asunto;

        /// <summary>
        /// Obtiene o fija el Asunto
        /// </summary>
        public string Asunto
        {
            get { return _Asunto; }
            set { _Asunto = value; }
        }


        /// <summary>
        /// Quien lo envia
        /// </summary>
        private string _De;
        
        /// <summary>
        /// Obtiene o fija el correo quien envia el mensaje
        /// </summary>
        public string De
        {
            get { return _De; }
            set { _De = value; }
        }

        /// <summary>
        /// Variable donde se guardara el nombre del correo que debe recibir el mensaje
        /// </summary>
        private string _Para;
        /// <summary>
        /// Obtiene o fija la direccion de Email del recipiente
        /// </summary>
        public string Para
        {
            get { return _Para; }
            set { _Para = value; }
        }

        /// <summary>
        /// Lugar donde se almacenará la dirección de correo de la persona a la que se le enviara copia
        /// </summary>
        private string _ConCopia;

        /// <summary>
        /// Obtiene o fija la persona que debe ser notificada
        /// </summary>
        public string ConCopia
        {
            get { return _ConCopia; }
            set { _ConCopia = value; }
        }

        /// <summary>
        /// Lugar donde se almacenara la dirección de correo de la persona a la que se le copiara oculta el mensaje
        /// </summary>
        private string _ConCopiaOculta;

        /// <summary>
        /// Obtiene o fija la copia oculta del mensaje
        /// </summary>
        public string ConCopiaOculta
        {
            get { return _ConCopiaOculta; }
            set { _ConCopiaOculta = value; }
        }

        /// <summary>
        /// Mensaje a mandar en el correo
        /// </summary>
        private string _Mensaje;

        /// <summary>
        /// Obtiene o fija el mensaje
        /// </summary>
        public string Mensaje
        {
            get { return _Mensaje; }
            set { _Mensaje = value; }
        }

        /// <summary>
        /// Lugar donde se guardara el adjunto del mensaje
        /// </summary>
        private string _Adjunto;

        /// <summary>
        /// Obtiene o fija el objeto adjunto al mensaje
        /// </summary>
        public string Adjunto
        {
            get { return _Adjunto; }
            set { _Adjunto = value; }
        }

        #region Constructores
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public MailInfo()
        {

        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="de">Informacion del remitente</param>
        /// <param name="para">Informacion de a quien se le manda</param>
        /// <param name="mensaje">Mensaje que se envia</param>
        /// <param name="asunto">Asunto que se enviará</param>
        public MailInfo(string de, string para, string mensaje, string asunto)
        {
            this._De = de;
            this._Para = para;
            this._Mensaje = mensaje;
            this._Asunto = asunto;
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="de">Informacion del remitente</param>
        /// <param name="para">Informacion de a quien se le manda</param>
        /// <param name="mensaje">Mensaje que se envia</param>
        /// <param name="asunto">Asunto que se enviará</param>
        /// <param name="adjunto">Ruta del archivo a adjuntar</param>
        public MailInfo(string de, string para, string mensaje, string asunto , string adjunto)
        {
            this._De = de;
            this._Para = para;
            this._Mensaje = mensaje;
            this._Adjunto = adjunto;
            this._Asunto = asunto;
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="de">Informacion del remitente</param>
        /// <param name="para">Informacion de a quien se le manda</param>
        /// <param name="mensaje">Mensaje que se envia</param>
        /// <param name="asunto">Asunto que se enviará</param>
        /// <param name="adjunto">Ruta del archivo a adjuntar</param>
        /// <param name="conCopia">Direccion de correo de la persona a notificar copia</param>
        /// <param name="conCopiaOculta">Direccion de correo de la persona a notificar copia oculta</param>
        public MailInfo(string de, string para, string mensaje, string asunto, string adjunto, string conCopia, string conCopiaOculta)
        {
            this._Adjunto = adjunto;
            this._Asunto = asunto;
            this._ConCopia = conCopia;
            this._ConCopiaOculta = conCopiaOculta;
            this._De = de;
            this._Mensaje = mensaje;
            this._Para = para;
 
        }

        #endregion
    }

    /// <summary>
    /// Intermediario de credenciales
    /// </summary>
    public class Credential
    {
        #region Variables

        /// <summary>
        /// Smtp para el envio del correo
        /// </summary>
        private string _smtp;

        /// <summary>
        /// Direccion del SMTP para envio de correo
        /// </summary>
        public string Smtp
        {
            get { return _smtp; }
            set { _smtp = value; }
        }


        /// <summary>
        /// Contraseña de la cuenta de envio de correo
        /// </summary>
        private string _contrasena;

        /// <summary>
        /// Obtiene o fija la contraseña para el servicio de correo
        /// </summary>
        public string Contrasena
        {
            get { return _contrasena; }
            set { _contrasena = value; }
        }

        /// <summary>
        /// Puerto por el que saldra
        /// </summary>
        private int _puerto;
        /// <summary>
        /// Puerto por donde saldra el mensaje
        /// </summary>
        public int Puerto
        {
            get { return _puerto; }
            set { _puerto = value; }
        }
        #endregion

        #region Constructores

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public Credential()
        {

        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="smtp">Direccion del smtp para el envio de correo</param>
        /// <param name="contrasena">Contraseña de la cuenta</param>
        /// <param name="puerto">Puerto por donde saldra el mensaje</param>
        public Credential(string smtp, string contrasena, int puerto)
        {
            _smtp = smtp;
            _puerto = puerto;
            _contrasena = contrasena;
        }
        #endregion
    }
    #endregion

}
