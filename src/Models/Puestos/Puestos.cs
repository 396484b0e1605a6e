/*
 * Catalog row for a job position with an active flag.
 */
namespace Api.Models.Puestos
{
    public class Puestos
    {
        public int IdPuesto { get; set; }
        public string Puesto { get; set; }
        public bool Activo { get; set; }
    }
}
