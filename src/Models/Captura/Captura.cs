/*
 * One capture record. It is used as the insert item, the update body and the search result row in
 * CapturaController.
 */
namespace Api.Models.Captura
{
    public class Captura
    {
        public int IdCaptura { get; set; }
        public string Folio { get; set; }
        public string Nombre { get; set; }
        public int Cuenta { get; set; }
        public string ProductoUP { get; set; }
        public string Correo { get; set; }
        public string Celular { get; set; }
        public string TelefonoFijo { get; set; }
        public string TelefonoTrabajo { get; set; }
        /// <summary>
        /// Dates such as FechaCaptura, FechaSanitizacion and FechaCapturista are plain strings, so
        /// their format is whatever the sender and the context produce.
        /// </summary>
        public string FechaCaptura { get; set; }
        public string Costo { get; set; }
        public string FlagActividad { get; set; }
        public string BancoEmisor { get; set; }
        public string CondicionTDCAdicional { get; set; }
        public string SegRevolvencia { get; set; }
        /// <summary>
        /// Saldo, LimiteCredito and Incremento are int, so they hold whole units only.
        /// </summary>
        public int Saldo { get; set; }
        public string Propension { get; set; }
        public int Antiguedad { get; set; }
        public int LimiteCredito { get; set; }
        public int Incremento { get; set; }
        public bool Adicional { get; set; }
        public string Comentario { get; set; }
        public string MSI { get; set; }
        public bool Agendado { get; set; }
        public int IdEstatus { get; set; }
        public string TipoBase { get; set; }
        public string FechaSanitizacion { get; set; }
        public string FechaCapturista { get; set; }
        /// <summary>
        /// Capturista is an int id, and NombreCapturista carries a matching display name alongside
        /// it.
        /// </summary>
        public int Capturista { get; set; }
        public string NombreCapturista { get; set; }
    }
}
