/*
 * Carries one mail message as plain text fields: sender, recipient, copy and blind-copy lists,
 * subject, body and an attachment string. Each is a read-write property with no checks or parsing.
 * Three constructors fill growing subsets, and any field left out stays null, so a consumer must
 * treat null copy, blind-copy and attachment values as absent.
 */
using System;

namespace BelneTra.Comunicacion.Mail
{
    public class InformacionMail
    {
        #region Atributos/Propiedades
        private String _Asunto;
        public String Asunto {
            get { return _Asunto; }
            set { _Asunto = value; }
        }

        private String _De;
        public String De
        {
            get { return _De; }
            set { _De = value; }
        }

        private String _Para;
        public String Para {
            get { return _Para; }
            set { _Para = value; }
        }

        private String _ConCopia;
        public String ConCopia {
            get { return _ConCopia; }
            set { _ConCopia = value; }
        }

        private String _ConCopiaOculta;
        public String ConCopiaOculta {
            get { return _ConCopiaOculta; }
            set { _ConCopiaOculta = value; }
        }

        private String _Mensaje;
        public String Mensaje {
            get { return _Mensaje; }
            set { _Mensaje = value; }
        }

        private String _Adjunto;
        public String Adjunto {
            get { return _Adjunto; }
            set { _Adjunto = value; }
        }
        #endregion



        #region Constructores
        public InformacionMail()
        {}

        /// <summary>
        /// Leaves Adjunto, ConCopia and ConCopiaOculta null.
        /// </summary>
        public InformacionMail(String de, String para, String mensaje, String asunto)
        {
            _De = de;
            _Para = para;
            _Mensaje = mensaje;
            _Asunto = asunto;
        }

        /// <summary>
        /// Leaves both copy fields null; only the seven-argument constructor sets them.
        /// </summary>
        public InformacionMail(String de, String para, String mensaje, String asunto, String adjunto)
        {
            _De = de;
            _Para = para;
            _Mensaje = mensaje;
            _Adjunto = adjunto;
            _Asunto = asunto;
        }

        /// <summary>
        /// Sets every field; the assignments follow a different order from the parameters, which is
        /// harmless since each touches only its own field.
        /// </summary>
        public InformacionMail(string de, string para, string mensaje, string asunto, string adjunto, string conCopia, string conCopiaOculta)
        {
            _Adjunto = adjunto;
            _Asunto = asunto;
            _ConCopia = conCopia;
            _ConCopiaOculta = conCopiaOculta;
            _De = de;
            _Mensaje = mensaje;
            _Para = para;
        }
        #endregion
    }
}
