/*
 * Search criteria posted to ObtieneCapturasCapturistas.
 */
namespace Api.Models.Captura
{
    public class BusquedaCaptura
    {
        public string Indicador { get; set; }
        public int Tipo { get; set; }
        public int Capturista { get; set; }
    }
}
