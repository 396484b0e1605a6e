/*
 * Role row: id, name and active flag.
 */
namespace Api.Models.Roles
{
    public class Roles
    {
        public int IdRol { get; set; }
        public string Rol { get; set; }
        public bool Activo { get; set; }
    }
}
