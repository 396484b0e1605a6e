/*
 * Catalog row for a state: id and name.
 */
namespace Api.Models.Estados
{
    public class Estados
    {
        public int IdEstados { get; set; }
        public string Nombre { get; set; }
    }
}
