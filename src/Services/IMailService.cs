/*
 * Declares two asynchronous email sends, one for a Trabajo and one for a Contacto.
 */
using Api.Models.Correo;
using System.Threading.Tasks;

namespace Api.Services
{
    public interface IMailService
    {
        Task SendEmailTrabajoAsync(Trabajo trabajo);
        Task SendEmailContactoAsync(Contacto contacto);
    }
}
