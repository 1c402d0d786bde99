using System;
using System.Net.Mail;
using System.Net;



namespace BelneTra.BD
{
    /// <summary>
    /// Clase para el envio de correos de servicio
    /// </summary>
    public class Mailer
    {
        /// <summary>
        /// envia un mensaje
        /// </summary>
        /// <param name="SMTP">SMTP que se utilizara</param>
        /// <param name="Puerto">Puerto a utilizar</param>
        /// <param name="Asunto">Asunto del mensaje</param>
        /// <param name="De">Email del emisor</param>
        /// <param name="Para">Email del Receptor</param>
        /// <param name="ConCopia">Email de quien le llegara copia del mensaje</param>
        /// <param name="ConCopiaOculta">Email de quien le llegara copia oculta del mensaje</param>
        /// <param name="Contrasena">Contraseña del emisor</param>
        /// <param name="Mensaje">Mensaje a enviar</param>
        /// <param name="Adjunto">Ruta del archivo a adjuntar</param>
        public static void SendMail(string SMTP, int Puerto, string Asunto, string De, string Para, string ConCopia, string ConCopiaOculta, string Contrasena, string Mensaje, string Adjunto)
        {
            using (MailMessage msg = new MailMessage())
            { 
                // Para, De, CC and BCC are parsed as addresses by MailMessage; an empty or
                // malformed value throws before any connection is made.
                msg.To.Add(Para);
                // Adjunto must name an existing, readable file; the attachment is opened here.
                msg.Attachments.Add(new Attachment(Adjunto));
                msg.From = new MailAddress(De);
                msg.Subject = Asunto;
                msg.Body = Mensaje;
                if (!String.IsNullOrEmpty(ConCopia))
                            msg.CC.Add(ConCopia);
                if (!String.IsNullOrEmpty(ConCopiaOculta))
                            msg.Bcc.Add(ConCopiaOculta);
                SmtpClient Cliente = new SmtpClient(SMTP, Puerto);
                // The sender address doubles as the SMTP user name; STARTTLS keeps the password
                // off the wire in clear text.
                Cliente.Credentials = new NetworkCredential(De, Contrasena);
                Cliente.EnableSsl = true;
                try
                {
                    Cliente.Send(msg);
                }
                catch (Exception ex)
                {
                    // Rethrowing with "throw ex" resets the exception's stack trace to this line.
                    throw ex;
                }
                finally
                {
                    Cliente.Dispose();
                }
            
            }    
        }


        /// <summary>
        /// envia un mensaje
        /// </summary>
        /// <param name="Data">Parametros del correo</param>
        /// <param name="SMTP">SMTP que se utilizara</param>
        /// <param name="Puerto">Puerto a utilizar</param>
        /// <param name="Contrasena">Contraseña del emisor</param>
        public static void SendMail(MailInfo Data, string SMTP, int Puerto, string Contrasena)
        {
            using (MailMessage msg = new MailMessage())
            {
                msg.To.Add(Data.Para);
                msg.Attachments.Add(new Attachment(Data.Adjunto));
                msg.From = new MailAddress(Data.De);
                msg.Subject = Data.Asunto;
                msg.Body = Data.Mensaje;
                if (!String.IsNullOrEmpty(Data.ConCopia))
                    msg.CC.Add(Data.ConCopia);
                if (!String.IsNullOrEmpty(Data.ConCopiaOculta))
                    msg.Bcc.Add(Data.ConCopiaOculta);
                SmtpClient Cliente = new SmtpClient(SMTP, Puerto);
                Cliente.Credentials = new NetworkCredential(Data.De, Contrasena);
                Cliente.EnableSsl = true;
                try
                {
                    Cliente.Send(msg);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Cliente.Dispose();
                }

            }

        }

        /// <summary>
        /// envia un mensaje
        /// </summary>
        /// <param name="Data">Parametros del correo</param>
        /// <param name="Cred">Servicios y credenciales</param>
        public static void SendMail(MailInfo Data, Credential Cred)
        {
            using (MailMessage msg = new MailMessage())
            {
                msg.To.Add(Data.Para);
                msg.Attachments.Add(new Attachment(Data.Adjunto));
                msg.From = new MailAddress(Data.De);
                msg.Subject = Data.Asunto;
                msg.Body = Data.Mensaje;
                if (!String.IsNullOrEmpty(Data.ConCopia))
                    msg.CC.Add(Data.ConCopia);
                if (!String.IsNullOrEmpty(Data.ConCopiaOculta))
                    msg.Bcc.Add(Data.ConCopiaOculta);
                SmtpClient Cliente = new SmtpClient(Cred.Smtp, Cred.Puerto);
                Cliente.Credentials = new NetworkCredential(Data.De, Cred.Contrasena);
                Cliente.EnableSsl = true;
                try
                {
                    Cliente.Send(msg);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Cliente.Dispose();
                }

            }

        }
    }
}
