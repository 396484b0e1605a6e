/*
 * Contact form body that MailService.SendEmailContactoAsync places into its HTML template.
 */
namespace Api.Models.Correo
{
    public class Contacto
    {
        public string Nombre { get; set; }
        public string Telefono { get; set; }
        public string Correo { get; set; }
        public string Empresa { get; set; }
        public string Soluciones { get; set; }
        public string Mensaje { get; set; }
    }
}
