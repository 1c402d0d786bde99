namespace BelneTra.Comunicacion.FTP
{
    /// <summary>
    /// Descripción breve de InformacionFTP.
    /// </summary>
    public class InformacionFTP
    {
        /// <summary>
        /// A plain holder with no validation: any field may be null or empty, and nothing here
        /// connects.
        /// </summary>
        private string _servidor;
        private string _usuario;
        /// <summary>
        /// The password is kept as a plain string for as long as this object lives.
        /// </summary>
        private string _password;
        private string _ruta;
        private int   _puerto;

        /// <summary>
        /// Contiene el servidor a utilizar
        /// </summary>
        public string Servidor
        {
            get
            {
                return _servidor;
            }
            set
            {
                _servidor=value;
            }
        }
        /// <summary>
        /// Contiene el usuario utilizado para la conexión
        /// </summary>
        public string Usuario
        {
            get
            {
                return _usuario;
            }
            set
            {
                _usuario=value;
            }
        }
        /// <summary>
        /// Contiene el password utlizado para la conexión
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password=value;
            }
        }
        /// <summary>
        /// Contiene la ruta de donde se localizarán o se escribirán los archivos
        /// </summary>
        public string Ruta
        {
            get
            {
                return _ruta;
            }
            set
            {
                _ruta=value;
            }
        }

        /// <summary>
        /// Contiene el puerto del Servidor FTP
        /// </summary>
        public int Puerto
        {
            get
            {
                return _puerto;
            }
            set
            {
                _puerto=value;
            }
        }
        /// <summary>
        /// COnstructor sin parámetros
        /// </summary>
        public InformacionFTP()
        {
            // 21 is the standard FTP control port, so callers only set Puerto for servers on
            // another port.
            _puerto=21;
        }

        /// <param name="servidor">Servidor al cual se realizará la conexión</param>
        /// <param name="usuario">Usuario para la conexión</param>
        /// <param name="password">Password para la conexión</param>
        /// <param name="ruta">Ruta de origen o destino para los archivos a transferir</param>
        public InformacionFTP(string servidor,string usuario,string password,string ruta)
        {
            _password=password;
            _ruta=ruta;
            _servidor=servidor;
            _usuario=usuario;
            // This constructor also fixes the port at 21; use the five-argument one for a
            // different port.
            _puerto=21;
        }

        /// <param name="servidor">Servidor al cual se realizará la conexión</param>
        /// <param name="usuario">Usuario para la conexión</param>
        /// <param name="password">Password para la conexión</param>
        /// <param name="ruta">Ruta de origen o destino para los archivos a transferir</param>
        /// <param name="puerto">Puerto del Servidor FTP</param>
        public InformacionFTP(string servidor,string usuario,string password,string ruta,int puerto)
        {
            _password=password;
            // Any int is accepted, including 0 or negative values; only the caller limits the
            // range.
            _puerto=puerto;
            _ruta=ruta;
            _servidor=servidor;
            _usuario=usuario;
        }
        
    }
}
