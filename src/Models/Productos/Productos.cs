/*
 * Catalog row for a product with an active flag.
 */
namespace Api.Models.Productos
{
    public class Productos
    {
        public int IdProductos { get; set; }
        public string Nombre { get; set; }
        public bool Activo { get; set; }
    }
}
