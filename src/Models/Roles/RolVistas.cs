/*
 * Join row linking a role id to a view id.
 */
namespace Api.Models.Roles
{
    public class RolVistas
    {
        public int IdRol { get; set; }
        public int IdVista { get; set; }
    }
}
