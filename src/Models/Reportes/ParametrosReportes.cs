/*
 * Report filter: a date range, a capturing user id and a branch id.
 */
namespace Api.Models.Reportes
{
    public class ParametrosReportes
    {
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public int Capturista { get; set; }
        public int IdSucursales { get; set; }
    }
}
