/*
 * Report filter made of a date range as strings and a branch id.
 */
namespace Api.Models.Referidos
{
    public class ReporteReferidos
    {
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public int IdSucursales { get; set; }
    }
}
