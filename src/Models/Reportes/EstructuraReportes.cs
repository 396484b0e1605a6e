/*
 * Flat report row joining a person's personal, address, credit-reference and workflow data.
 */
namespace Api.Models.Reportes
{
    public class EstructuraReportes
    {
        public string Nombres { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string FechaNacimiento { get; set; }
        /// <summary>
        /// Personal and contact data is kept as strings; only IngresoMensual is numeric.
        /// </summary>
        public string RFC { get; set; }
        public string Correo { get; set; }
        public string Celular { get; set; }
        public string TelefonoFijo { get; set; }
        public string TelefonoTrabajo { get; set; }
        public string EstadoCivil { get; set; }
        public string GradoEstudios { get; set; }
        public string LugarNacimiento { get; set; }
        public string Calle { get; set; }
        public string NumeroExterior { get; set; }
        public string NumeroInterior { get; set; }
        public string Colonia { get; set; }
        public string Estado { get; set; }
        public string Localidad { get; set; }
        public string CodigoPostal { get; set; }
        public string Banco { get; set; }
        public string ReferenciaTDC { get; set; }
        /// <summary>
        /// The credit references are yes/no flags, while ReferenciaTDC is free text.
        /// </summary>
        public bool ReferenciaCreditoHipotecario { get; set; }
        public bool ReferenciaCreditoAuto { get; set; }
        public string Producto { get; set; }
        public string Referencia { get; set; }
        /// <summary>
        /// Capturista, Validador and Estatus are strings here, while Captura and Usuarios hold such
        /// fields as int ids.
        /// </summary>
        public string Capturista { get; set; }
        public string Validador { get; set; }
        /// <summary>
        /// IngresoMensual is an int, so it holds whole units only.
        /// </summary>
        public int IngresoMensual { get; set; }
        public string ReferenciaDratarel { get; set; }
        public string Estatus { get; set; }
        public string FolioFico { get; set; }
        public string TipoBase { get; set; }
        /// <summary>
        /// All dates, including FechaCaptura, FechaSanitizacion, FechaCapturista and
        /// FechaValidador, are strings whose format comes from the data source.
        /// </summary>
        public string FechaCaptura { get; set; }
        public string FechaSanitizacion { get; set; }
        public string Pendiente { get; set; }
        public string Comentarios { get; set; }
        public string ActividadLaboral { get; set; }
        public string CodigoPostalLaboral { get; set; }
        public string DependientesEconomicos { get; set; }
        public string FechaCapturista { get; set; }
        public string FechaValidador { get; set; }
        /// <summary>
        /// Adicional and Asistencia are the only boolean workflow flags; Pendiente is a string.
        /// </summary>
        public bool Adicional { get; set; }
        public bool Asistencia { get; set; }
        public string ProductoCapturista { get; set; }
        public string ProductoValidador { get; set; }
        public string NombreSucursal { get; set; }
    }
}
