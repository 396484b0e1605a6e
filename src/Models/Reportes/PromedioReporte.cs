namespace Api.Models.Reportes
{
    /// <summary>
    /// Single-value report result holding an average.
    /// </summary>
    public class PromedioReporte
    {
        public double Promedio { get; set; }
    }
}
