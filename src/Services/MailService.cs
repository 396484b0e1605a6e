/*
 * Sends two kinds of HTML notification mail over SMTP with MailKit: job applications and contact
 * requests. Each method fills a fixed HTML template by replacing bracketed tokens with
 * HTML-encoded form values. It wraps the result in a MimeMessage sent from and to the configured
 * mailbox, then connects with implicit TLS, authenticates, sends and disconnects. Settings are
 * captured once in the constructor, and a new SmtpClient is created for each message. Failures are
 * written to the console and rethrown so the caller's task faults.
 */
using Api.Models.Correo;
using Api.Settings;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Options;
using MimeKit;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Api.Services
{
    public class MailService : IMailService
    {
        private readonly MailSettings _mailSettings;

        public MailService(IOptions<MailSettings> mailSettings)
        {
            // The settings object is captured here and used for every send made by this instance.
            _mailSettings = mailSettings.Value;   
        }

        /// <summary>
        /// Any failure while building, connecting or sending is written to the console and
        /// rethrown, so the returned task faults and the caller knows the mail was not sent.
        /// </summary>
        public async Task SendEmailTrabajoAsync(Trabajo trabajo)
        {
            try
            {
                var email = new MimeMessage();
                // Sender and recipient are the same configured mailbox, so every application lands
                // in that inbox. The applicant's address appears only in the body.
                email.From.Add(new MailboxAddress(_mailSettings.DisplayName, _mailSettings.Mail));
                email.To.Add(new MailboxAddress(_mailSettings.DisplayName, _mailSettings.Mail));
                email.Subject = "Bolsa de trabajo";

                var builder = new BodyBuilder();

                // Each bracketed token is filled by the Replace chain below; a token with no
                // matching Replace would be sent literally.
                string MailText = @"<div>
                                        <p>Titulo: [Titulo]</p>
                                        <p>Subtitulo: [Subtitulo]</p>
                                        <p>Descripcion: [Descripcion]</p>
                                        <p>Nombre: [Nombre]</p>
                                        <p>Celular: [Celular]</p>
                                        <p>Correo: [Correo]</p>
                                        <p>Horario: [Horario]</p>
                                        <p>Comentarios: [Comentarios]</p>
                                    </div>";

                // HtmlEncode turns markup in form input into text, so "<b>" becomes "&lt;b&gt;". A
                // null field encodes to null, and Replace with a null value removes the token,
                // leaving a line such as "Nombre: ".
                MailText = MailText.Replace("[Nombre]", WebUtility.HtmlEncode(trabajo.Nombre))
                                    .Replace("[Celular]", WebUtility.HtmlEncode(trabajo.Celular))
                                    .Replace("[Correo]", WebUtility.HtmlEncode(trabajo.Correo))
                                    .Replace("[Horario]", WebUtility.HtmlEncode(trabajo.Horario))
                                    .Replace("[Comentarios]", WebUtility.HtmlEncode(trabajo.Comentarios))
                                    .Replace("[Titulo]", WebUtility.HtmlEncode(trabajo.Title))
                                    .Replace("[Subtitulo]", WebUtility.HtmlEncode(trabajo.Subheader))
                                    .Replace("[Descripcion]", WebUtility.HtmlEncode(trabajo.Description));

                builder.HtmlBody = MailText;
                email.Body = builder.ToMessageBody();
                // using var disposes the client when the method exits, including when an exception
                // escapes.
                using var smtp = new SmtpClient();
                // SslOnConnect starts TLS right at connect, so Port must expect implicit TLS, such
                // as 465. A port that only offers STARTTLS, such as 587, would fail the handshake.
                smtp.Connect(_mailSettings.Host, _mailSettings.Port, SecureSocketOptions.SslOnConnect);
                // The mailbox address doubles as the SMTP login name.
                smtp.Authenticate(_mailSettings.Mail, _mailSettings.Password);
                // Only the send is awaited. Connect, Authenticate and Disconnect are synchronous
                // calls that block the request thread.
                await smtp.SendAsync(email);
                // Passing true sends QUIT before the connection closes.
                smtp.Disconnect(true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // A bare throw rethrows the same exception with its stack trace, so the
                // controller's catch receives it.
                throw;
            }
        }

        public async Task SendEmailContactoAsync(Contacto contacto)
        {
            try
            {
                var email = new MimeMessage();
                // Uses the fixed display name "Portafolios" for both sender and recipient instead
                // of DisplayName from the settings.
                email.From.Add(new MailboxAddress("Portafolios", _mailSettings.Mail));
                email.To.Add(new MailboxAddress("Portafolios", _mailSettings.Mail));
                email.Subject = "Contacto";

                var builder = new BodyBuilder();

                string MailText = @"<div>
                                        <p>Nombre: [Nombre]</p>
                                        <p>Telefono: [Telefono]</p>
                                        <p>Correo: [Correo]</p>
                                        <p>Empresa: [Empresa]</p>
                                        <p>Soluciones: [Soluciones]</p>
                                        <p>Mensaje: [Mensaje]</p>
                                    </div>";

                // Same encoding and null handling as in the job template.
                MailText = MailText.Replace("[Nombre]", WebUtility.HtmlEncode(contacto.Nombre))
                                    .Replace("[Telefono]", WebUtility.HtmlEncode(contacto.Telefono))
                                    .Replace("[Correo]", WebUtility.HtmlEncode(contacto.Correo))
                                    .Replace("[Empresa]", WebUtility.HtmlEncode(contacto.Empresa))
                                    .Replace("[Soluciones]", WebUtility.HtmlEncode(contacto.Soluciones))
                                    .Replace("[Mensaje]", WebUtility.HtmlEncode(contacto.Mensaje));

                builder.HtmlBody = MailText;
                email.Body = builder.ToMessageBody();
                using var smtp = new SmtpClient();
                smtp.Connect(_mailSettings.Host, _mailSettings.Port, SecureSocketOptions.SslOnConnect);
                smtp.Authenticate(_mailSettings.Mail, _mailSettings.Password);
                await smtp.SendAsync(email);
                smtp.Disconnect(true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }
    }
}
