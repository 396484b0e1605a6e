/*
 * Branch row: id, name and active flag.
 */
namespace Api.Models.Sucursales
{
    public class Sucursales
    {
        public int IdSucursales { get; set; }
        public string NombreSucursal { get; set; }
        public bool Activo { get; set; }
    }
}
