/*
 * View row: id, name and active flag.
 */
namespace Api.Models.Vistas
{
    public class Vistas
    {
        public int IdVista { get; set; }
        public string NombreVista { get; set; }
        public bool Activo { get; set; }
    }
}
