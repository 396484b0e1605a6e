/*
 * Catalog row for a status: id and name.
 */
namespace Api.Models.Estatus
{
    public class Estatus
    {
        public int IdEstatus { get; set; }
        public string Nombre { get; set; }
    }
}
