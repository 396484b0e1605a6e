/*
 * Catalog row for marital status: id and name.
 */
namespace Api.Models.CodigoPostal
{
    public class EstadoCivil
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }
}
