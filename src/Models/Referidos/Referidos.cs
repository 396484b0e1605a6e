/*
 * A referred person: name parts, phone, capture date string and the capturing user's id.
 */
namespace Api.Models.Referidos
{
    public class Referidos
    {
        public int IdReferidos { get; set; }
        public string Nombres { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Celular { get; set; }
        /// <summary>
        /// The date is kept as a string rather than a date type.
        /// </summary>
        public string FechaCaptura { get; set; }
        public int Capturista { get; set; }
    }
}
