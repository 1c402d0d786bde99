/*
 * Sends one email through an SMTP server, with authentication and SSL switched on. The three
 * SendMail overloads follow the same steps and differ only in where the values come from: separate
 * parameters, an InformacionMail plus server settings, or an InformacionMail plus a
 * CredencialEnvio. Each builds a MailMessage with one To address, optional CC and BCC, and an
 * attachment. It then signs in with the sender address and a password, sends, and disposes the
 * client. Exceptions from sending reach the caller.
 */
using System;



namespace BelneTra.Comunicacion.Mail
{
    using System.Net;

    using System.Net.Mail;

    using System.Net.Security;

    public class MailSender
    {
        /// <summary>
        /// Envio de mail.
        /// </summary>
        public static void SendMail(

                                string SMTP,

                                int Puerto,

                                string Asunto,

                                string De,

                                string Para,

                                string ConCopia,

                                string ConCopiaOculta,

                                string Contrasena,

                                string Mensaje,

                                string Adjunto)
        {
            // The using block disposes the message after sending, which also releases any
            // attachment's file stream.
            using (MailMessage mail = new MailMessage())
            {
                mail.To.Add(Para);
                // Unlike the other overloads, this one adds the attachment with no empty check, so
                // Adjunto must name a readable file path.
                mail.Attachments.Add(new Attachment(Adjunto));
                mail.From = new MailAddress(De);
                mail.Subject = Asunto;
                mail.Body = Mensaje;

                // CC and BCC each take a single string, and null or blank values are skipped, so
                // both are optional.
                if (!string.IsNullOrEmpty(ConCopia)) mail.CC.Add(ConCopia);
                if (!string.IsNullOrEmpty(ConCopiaOculta)) mail.Bcc.Add(ConCopiaOculta);

                SmtpClient smtp = new SmtpClient(SMTP, Puerto);

                // The server must accept the From address as the account name, and STARTTLS, so
                // the password never travels in clear text.
                smtp.Credentials = new NetworkCredential(De, Contrasena);
                smtp.EnableSsl = true;


                // Any failure in Send is rethrown to the caller, and the finally block still
                // disposes the SMTP client.
                try
                {
                    smtp.Send(mail);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
                finally
                {
                    smtp.Dispose();
                }

            }


        }

        public static void SendMail(InformacionMail Data, string SMTP, int Puerto, string Contrasena)
        {
            using (MailMessage mail = new MailMessage())
            {
                mail.To.Add(Data.Para);
                // Here the attachment is optional: a null or empty Adjunto sends the mail without
                // one.
                if (!string.IsNullOrEmpty(Data.Adjunto)) mail.Attachments.Add(new Attachment(Data.Adjunto));
                mail.From = new MailAddress(Data.De);
                mail.Subject = Data.Asunto;
                mail.Body = Data.Mensaje;

                if (!string.IsNullOrEmpty(Data.ConCopia)) mail.CC.Add(Data.ConCopia);

                if (!string.IsNullOrEmpty(Data.ConCopiaOculta)) mail.Bcc.Add(Data.ConCopiaOculta);

                SmtpClient smtp = new SmtpClient(SMTP, Puerto);

                // The sender address doubles as the SMTP user name, as in the first overload.
                smtp.Credentials = new NetworkCredential(Data.De, Contrasena);
                smtp.EnableSsl = true;

                try
                {
                    smtp.Send(mail);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
                finally
                {
                    smtp.Dispose();
                }

            }


        }

        /// <summary>
        /// Same steps as the previous overload, except that the server, port and password come from
        /// Cred.
        /// </summary>
        public static void SendMail(InformacionMail Data, CredencialEnvio Cred)
        {
            using (MailMessage mail = new MailMessage())
            {
                mail.To.Add(Data.Para);
                if (!string.IsNullOrEmpty(Data.Adjunto)) mail.Attachments.Add(new Attachment(Data.Adjunto));
                mail.From = new MailAddress(Data.De);
                mail.Subject = Data.Asunto;
                mail.Body = Data.Mensaje;

                if (!string.IsNullOrEmpty(Data.ConCopia)) mail.CC.Add(Data.ConCopia);

                if (!string.IsNullOrEmpty(Data.ConCopiaOculta)) mail.Bcc.Add(Data.ConCopiaOculta);

                SmtpClient smtp = new SmtpClient(Cred.Smtp, Cred.Puerto);

                // Only the password comes from Cred; the user name is still the sender address
                // Data.De.
                smtp.Credentials = new NetworkCredential(Data.De, Cred.Contrasena);
                smtp.EnableSsl = true;

                try
                {
                    smtp.Send(mail);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
                finally
                {
                    smtp.Dispose();
                }

            }


        }
    }
}
