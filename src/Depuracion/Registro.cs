using System;

namespace BelneTra.Depuracion
{
    /// <summary>
    /// Registro de depuracion con la informacion de un evento
    /// </summary>
    internal class Registro
    {
        #region Variables

        /// <summary>
        /// Seriedad del evento
        /// </summary>
        private Seriedad _Tipo;

        /// <summary>
        /// Texto del evento
        /// </summary>
        private string _Mensaje;

        /// <summary>
        /// Clase donde se genero el evento
        /// </summary>
        private string _Clase;

        /// <summary>
        /// Método donde se genero el evento
        /// </summary>
        private string _Metodo;

        /// <summary>
        /// Linea del codigo donde se genero el evento
        /// </summary>
        private int _Linea;

        /// <summary>
        /// Fecha y hora de creacion del registro
        /// </summary>
        private DateTime _Momento;

        /// <summary>
        /// Obtiene el tipo del registro como texto
        /// </summary>
        public string Tipo
        {
            get
            {
                switch (_Tipo)
                {
                    // Same mapping as Record.Tipo; unmapped Seriedad values print "???".
                    case Seriedad.Informacion:
                        return "Info";
                    case Seriedad.Advertencia:
                        return "Warn";
                    case Seriedad.Error:
                        return "Error";
                    case Seriedad.Depuracion:
                        return "Debug";
                    default:
                        return "???";
                }
            }
        }

        /// <summary>
        /// Obtiene o fija el texto del registro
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
        /// Obtiene o fija el método
        /// </summary>
        public string Metodo
        {
            get { return _Metodo; }
            set { _Metodo = value; }
        }

        /// <summary>
        /// Obtiene o fija la linea
        /// </summary>
        public int Linea
        {
            get { return _Linea; }
            set { _Linea = value; }
        }

        /// <summary>
        /// Fecha y hora de creacion del registro
        /// </summary>
        public DateTime Momento
        {
            get { return _Momento; }
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Crea un registro vacio
        /// </summary>
        public Registro()
        {
            // Momento is set only at construction and has no setter, so it always records the
            // creation time.
            _Momento = DateTime.Now;
        }

        /// <summary>
        /// Crea un registro con un texto
        /// </summary>
        /// <param name="mensaje">Texto del registro</param>
        public Registro(string mensaje)
        {
            _Mensaje = mensaje;
            _Momento = DateTime.Now;
        }

        /// <summary>
        /// Crea un registro con un texto y su seriedad
        /// </summary>
        /// <param name="mensaje">Texto del registro</param>
        /// <param name="tipo">Seriedad del registro</param>
        public Registro(string mensaje, Seriedad tipo)
        {
            _Mensaje = mensaje;
            _Tipo = tipo;
            _Momento = DateTime.Now;
        }

        /// <summary>
        /// Crea un registro completo
        /// </summary>
        /// <param name="mensaje">Texto del registro</param>
        /// <param name="tipo">Seriedad del registro</param>
        /// <param name="clase">Clase donde se genero</param>
        /// <param name="metodo">Método donde se genero</param>
        /// <param name="linea">Linea donde se genero</param>
        public Registro(string mensaje, Seriedad tipo, string clase, string metodo, int linea)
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
            // Same pipe-separated layout as Record.ToString; a "|" inside the message would shift
            // the fields for any reader splitting on it.
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}", Momento.ToString("HH:mm:ss.ff"), _Mensaje, Tipo, Clase, Metodo, Linea.ToString());
        }
    }
}
