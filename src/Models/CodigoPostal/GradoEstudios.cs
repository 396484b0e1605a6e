/*
 * Catalog row for education level: id and name.
 */
namespace Api.Models.CodigoPostal
{
    public class GradoEstudios
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }
}
