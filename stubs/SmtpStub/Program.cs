// SMTP stand-in for development and tests: not a mail server and it delivers nothing. It listens on
// localhost at MailSettings.Port of src/appsettings.json with TLS from the first byte, accepts only
// the login MailSettings.Mail / MailSettings.Password, and writes every message that it receives into
// a folder as an .eml file. start.sh beside this file makes its certificate, has this machine trust
// it, and starts it.
// Arguments: appsettings.json, certificate (PEM), private key (PEM), folder for the messages.
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SmtpStub
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            JsonElement mailSettings = JsonDocument.Parse(File.ReadAllText(args[0])).RootElement.GetProperty("MailSettings");
            string usuario = mailSettings.GetProperty("Mail").GetString();
            string clave = mailSettings.GetProperty("Password").GetString();
            int puerto = mailSettings.GetProperty("Port").GetInt32();
            X509Certificate2 certificado = X509Certificate2.CreateFromPemFile(args[1], args[2]);
            Directory.CreateDirectory(args[3]);

            ISmtpServerOptions opciones = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(builder => builder
                    .Endpoint(new IPEndPoint(IPAddress.Loopback, puerto))
                    .IsSecure(true)
                    .Certificate(certificado)
                    .AuthenticationRequired(true))
                .Build();

            ServiceProvider servicios = new ServiceProvider();
            servicios.Add(new DelegatingUserAuthenticator((nombre, contrasena) => nombre == usuario && contrasena == clave));
            servicios.Add(new Buzon(args[3]));

            Console.WriteLine("SMTP stand-in on 127.0.0.1:" + puerto + ", messages in " + Path.GetFullPath(args[3]));
            await new SmtpServer.SmtpServer(opciones, servicios).StartAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// Writes each message, as it came in the DATA command, to its own .eml file.
    /// </summary>
    public class Buzon : MessageStore
    {
        private readonly string carpeta;

        public Buzon(string carpeta)
        {
            this.carpeta = carpeta;
        }

        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            string archivo = Path.Combine(carpeta, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".eml");
            await File.WriteAllBytesAsync(archivo, buffer.ToArray(), cancellationToken);
            return SmtpResponse.Ok;
        }
    }
}
