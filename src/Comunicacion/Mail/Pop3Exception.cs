/*
 * Exception type derived from ApplicationException that carries either no message or a
 * caller-supplied one, passed unchanged to the base.
 */
using System;

namespace BelneTra.Comunicacion.Mail
{
    public class Pop3Exception : ApplicationException
    {
        public Pop3Exception()
            : base()
        { 
        }
        public Pop3Exception(string ErrorMessage)
            :base(ErrorMessage)
        {        
        }
    }
}
