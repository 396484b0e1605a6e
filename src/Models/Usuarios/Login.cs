/*
 * Login body holding the user name and the Clave value.
 */
namespace Api.Models.Usuarios
{
    public class Login
    {
        public string Usuario { get; set; }
        public string Clave { get; set; }
    }
}
