/*
 * Row type for a bank: id, name and legal name.
 */
namespace Api.Models.Bancos
{
    public class Bancos
    {
        public int IdBancos { get; set; }
        public string Nombre { get; set; }
        public string RazonSocial { get; set; }
    }
}
