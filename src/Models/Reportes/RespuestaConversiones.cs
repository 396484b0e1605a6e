namespace Api.Models.Reportes
{
    /// <summary>
    /// Narrow conversions report row: folio, reference, capture and validation details, status,
    /// branch and base type.
    /// </summary>
    public class RespuestaConversiones
    {
        public string FolioFico { get; set; }
        public string ReferenciaDratarel { get; set; }
        /// <summary>
        /// Capturista and Validador are strings, each paired with its own product and date string.
        /// </summary>
        public string Capturista { get; set; }
        public string ProductoCapturista { get; set; }
        public string FechaCapturista { get; set; }
        public string Validador { get; set; }
        public string ProductoValidador { get; set; }
        public string FechaValidador { get; set; }
        public string Estatus { get; set; }
        public string NombreSucursal { get; set; }
        public string TipoBase  {get; set; }
    }
}
