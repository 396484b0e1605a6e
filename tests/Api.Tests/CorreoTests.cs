using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// Needs the SMTP stand-in (stubs/SmtpStub/start.sh) running; it writes what it receives into
    /// stubs/SmtpStub/buzon.
    /// </summary>
    [Collection("Api")]
    public class CorreoTests
    {
        private readonly ApiFactory api;

        public CorreoTests(ApiFactory api)
        {
            this.api = api;
        }

        private MimeMessage MensajeCon(string marca)
        {
            DirectoryInfo carpeta = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(carpeta.FullName, "Api.slnx")))
            {
                carpeta = carpeta.Parent;
            }
            string buzon = Path.Combine(carpeta.FullName, "stubs", "SmtpStub", "buzon");
            // The predicate form of Assert.Single fails when no file or more than one file
            // contains the marker, which is why each send uses a unique name.
            string archivo = Assert.Single(Directory.GetFiles(buzon, "*.eml"), f => File.ReadAllText(f).Contains(marca));
            MimeMessage mensaje = MimeMessage.Load(archivo);

            // Read from the running API's configuration, so the expected address follows whatever
            // mailbox appsettings.json names.
            string buzonOficina = api.Services.GetRequiredService<IConfiguration>()["MailSettings:Mail"];
            Assert.Equal(buzonOficina, mensaje.From.Mailboxes.Single().Address);
            Assert.Equal(buzonOficina, mensaje.To.Mailboxes.Single().Address);
            return mensaje;
        }

        [Fact]
        public async Task SendEmailTrabajo_EntregaLaSolicitudConCadaCampo()
        {
            string marca = Datos.Unico("Nombre ");

            // CreateClient attaches no bearer token, so a 200 here shows the endpoint accepts
            // anonymous posts.
            await api.CreateClient().PostJsonAsync("api/Correo/SendEmailTrabajo", new
            {
                Nombre = marca, Celular = "5512345678", Correo = "ana@correo", Horario = "Matutino",
                Comentarios = "<b>urgente</b>", Title = "Ejecutivo", Subheader = "Ventas", Description = "Tiempo completo"
            });

            MimeMessage mensaje = MensajeCon(marca);
            Assert.Equal("Bolsa de trabajo", mensaje.Subject);
            // Comentarios was sent as <b>urgente</b>, so the body must hold its HTML-encoded form
            // instead of live markup.
            foreach (string campo in new[] { marca, "5512345678", "ana@correo", "Matutino", "&lt;b&gt;urgente&lt;/b&gt;", "Ejecutivo", "Ventas", "Tiempo completo" })
            {
                Assert.Contains(campo, mensaje.HtmlBody);
            }
        }

        [Fact]
        public async Task SendEmailContacto_EntregaElContactoConCadaCampo()
        {
            string marca = Datos.Unico("Nombre ");

            await api.CreateClient().PostJsonAsync("api/Correo/SendEmailContacto", new
            {
                Nombre = marca, Telefono = "5587654321", Correo = "luis@correo", Empresa = "Comercial <S.A.>",
                Soluciones = "Tarjetas", Mensaje = "Quiero informes"
            });

            MimeMessage mensaje = MensajeCon(marca);
            Assert.Equal("Contacto", mensaje.Subject);
            // The angle brackets in Empresa must arrive HTML-encoded in the same way.
            foreach (string campo in new[] { marca, "5587654321", "luis@correo", "Comercial &lt;S.A.&gt;", "Tarjetas", "Quiero informes" })
            {
                Assert.Contains(campo, mensaje.HtmlBody);
            }
        }

        [Fact]
        public async Task Correos_FallanCuandoElServidorRechazaLaClave()
        {
            using WebApplicationFactory<Startup> conOtraClave = api.WithWebHostBuilder(b => b.ConfigureServices(s => s.PostConfigure<Settings.MailSettings>(m => m.Password = "otra")));
            HttpClient cliente = conOtraClave.CreateClient();

            // Only a name is sent, and under the refused password both endpoints must answer 500.
            await cliente.PostFallaAsync("api/Correo/SendEmailTrabajo", new { Nombre = "Ana" });
            await cliente.PostFallaAsync("api/Correo/SendEmailContacto", new { Nombre = "Luis" });
        }
    }
}
