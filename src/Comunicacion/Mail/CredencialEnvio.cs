/*
 * Holds what is needed to send mail through a server: an Smtp string, a password and a port
 * number, as plain read-write properties. The three-argument constructor fills all of them; the
 * empty one leaves both strings null and the port 0.
 */
using System;
using System.Net.Mail;

namespace BelneTra.Comunicacion.Mail
{
    public class CredencialEnvio
    {
        private String _smtp;
        public String Smtp {
            get { return _smtp; }
            set { _smtp = value; }
        }

        private String _contrasena;
        public String Contrasena {
            get { return _contrasena; }
            set { _contrasena = value; }
        }

        private int _puerto;
        public int Puerto {
            get { return _puerto; }
            set { _puerto = value; }
        }

        #region Constructor
        public CredencialEnvio()
        {}

        public CredencialEnvio(String smtp, String contrasena, int puerto)
        {
            _smtp = smtp;
            _puerto = puerto;
            _contrasena = contrasena;
        }
        #endregion
    }
}
