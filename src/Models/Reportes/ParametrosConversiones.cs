/*
 * Filter for a conversions report: a date range and a branch id.
 */
namespace Api.Models.Reportes
{
    public class ParametrosConversiones
    {
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public int IdSucursales { get; set; }
    }
}
