/*
 * Links a capture, a user and a product, with the date held as a string.
 */
namespace Api.Models.Captura
{
    public class CapturaProductos
    {
        public int Captura { get; set; }
        public int Usuario { get; set; }
        public int Producto { get; set; }
        public string Fecha { get; set; }
    }
}
