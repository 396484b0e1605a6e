/*
 * Postal code row, also used as the lookup filter in CodigoPostalController.
 */
namespace Api.Models.CodigoPostal
{
    public class CodigoPostal
    {
        public string Colonia { get; set; }
        public string Estado { get; set; }
        public string Municipio { get; set; }
        public string CP { get; set; }
    }
}
