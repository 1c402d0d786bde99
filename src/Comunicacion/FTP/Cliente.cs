using System;
using System.IO;
using System.Net;

namespace BelneTra.Comunicacion.FTP
{
    /// <summary>
    /// Cliente FTP para enviar archivos a un servidor
    /// </summary>
    public class Cliente : IDisposable
    {
        private string _servidor;
        private string _usuario;
        private string _password;
        private string _ruta;
        private int _puerto = 21;
        /// <summary>
        /// Grupo de conexiones propio de esta sesion
        /// </summary>
        private string Grupo = Guid.NewGuid().ToString();
        /// <summary>
        /// Punto de servicio de la sesion abierta, null si no hay sesion
        /// </summary>
        private ServicePoint Sesion;

        /// <summary>
        /// Servidor FTP
        /// </summary>
        public string Servidor_FTP
        {
            get { return _servidor; }
            set { _servidor = value; }
        }
        /// <summary>
        /// Usuario para la conexión
        /// </summary>
        public string Usuario_FTP
        {
            get { return _usuario; }
            set { _usuario = value; }
        }
        /// <summary>
        /// Password para la conexión
        /// </summary>
        public string Password_FTP
        {
            get { return _password; }
            set { _password = value; }
        }
        /// <summary>
        /// Ruta del servidor donde se escribiran los archivos
        /// </summary>
        public string Ruta_FTP
        {
            get { return _ruta; }
            set { _ruta = value; }
        }
        /// <summary>
        /// Puerto del servidor FTP
        /// </summary>
        public int Puerto_FTP
        {
            get { return _puerto; }
            set { _puerto = value; }
        }

        /// <summary>
        /// Crea una solicitud sobre un archivo de la ruta del servidor
        /// </summary>
        private FtpWebRequest CreaSolicitud(string Archivo, string Metodo)
        {
            string Ruta = _ruta != null ? _ruta.Trim('/') : "";
            if (Ruta.Length > 0)
                Ruta += "/";
            FtpWebRequest Solicitud = (FtpWebRequest)WebRequest.Create(String.Format("ftp://{0}:{1}/{2}{3}", _servidor, _puerto, Ruta, Archivo));
            Solicitud.Credentials = new NetworkCredential(_usuario, _password);
            Solicitud.Method = Metodo;
            Solicitud.KeepAlive = true;
            Solicitud.ConnectionGroupName = Grupo;
            return Solicitud;
        }

        /// <summary>
        /// Inicia la sesion en el servidor con el usuario y password, lanza una excepcion si no es aceptada
        /// </summary>
        public void Firmarse()
        {
            FtpWebRequest Solicitud = CreaSolicitud("", WebRequestMethods.Ftp.PrintWorkingDirectory);
            using (FtpWebResponse Respuesta = (FtpWebResponse)Solicitud.GetResponse())
                Sesion = Solicitud.ServicePoint;
        }

        /// <summary>
        /// Sube un archivo local a la ruta del servidor con su mismo nombre
        /// </summary>
        /// <param name="Archivo">Ruta del archivo local</param>
        public void SubirArchivo_FTP(string Archivo)
        {
            byte[] Datos = File.ReadAllBytes(Archivo);
            FtpWebRequest Solicitud = CreaSolicitud(Archivo.Substring(Archivo.LastIndexOfAny(new char[] { '\\', '/' }) + 1), WebRequestMethods.Ftp.UploadFile);
            Solicitud.UseBinary = true;
            Solicitud.ContentLength = Datos.Length;
            using (Stream Salida = Solicitud.GetRequestStream())
                Salida.Write(Datos, 0, Datos.Length);
            using (FtpWebResponse Respuesta = (FtpWebResponse)Solicitud.GetResponse())
                Sesion = Solicitud.ServicePoint;
        }

        /// <summary>
        /// Termina la sesion con el servidor
        /// </summary>
        public void AbortarConexion_FTP()
        {
            if (Sesion != null)
                Sesion.CloseConnectionGroup(Grupo);
            Sesion = null;
        }

        /// <summary>
        /// Termina la sesion si sigue abierta
        /// </summary>
        public void Dispose()
        {
            AbortarConexion_FTP();
        }
    }
}
