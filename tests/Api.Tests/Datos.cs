using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Api.Tests
{
    /// <summary>
    /// Makes the rows that a test needs through the API's own endpoints, each with a name of its own
    /// so that tests do not see each other's rows.
    /// </summary>
    public static class Datos
    {
        public static string Unico(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static async Task<int> CreaSucursalAsync(HttpClient cliente)
        {
            string nombre = Unico("Sucursal ");
            await cliente.PostJsonAsync("api/Sucursales/InsertaSucursal", new { NombreSucursal = nombre });
            JObject lista = await cliente.PostJsonAsync("api/Sucursales/ObtieneSucursales");
            return (int)lista["sucursales"].Single(s => (string)s["NombreSucursal"] == nombre)["IdSucursales"];
        }

        public static async Task<int> CreaPuestoAsync(HttpClient cliente, string puesto)
        {
            await cliente.PostJsonAsync("api/Puestos/InsertaPuesto", new { Puesto = puesto });
            JObject lista = await cliente.PostJsonAsync("api/Puestos/ObtienePuestos", new { IdPuesto = 0 });
            return (int)lista["Datos"].Single(p => (string)p["Puesto"] == puesto)["IdPuesto"];
        }

        /// <summary>
        /// Adds an account, with a position and a role of its own, and answers its id.
        /// </summary>
        public static async Task<int> CreaUsuarioAsync(HttpClient cliente, int idSucursales, string usuario, string clave = "Clave.2024")
        {
            int idPuesto = await CreaPuestoAsync(cliente, Unico("Puesto "));
            int idRol = (int)(await cliente.PostJsonAsync("api/Roles/InsertaRol", new { Rol = Unico("Rol ") }))["Folio"];
            await cliente.PostJsonAsync("api/Usuario/InsertaUsuario", new
            {
                Usuario = usuario,
                Clave = clave,
                Nombre = "Nombre " + usuario,
                ApellidoPaterno = "Paterno",
                ApellidoMaterno = "Materno",
                CorreoElectronico = usuario + "@oficina",
                IdPuesto = idPuesto,
                IdRol = idRol,
                IdSucursales = idSucursales
            });
            JObject lista = await cliente.PostJsonAsync("api/Usuario/ObtieneUsuarios", new { IdUsuario = 0 });
            return (int)lista["usuarios"].Single(u => (string)u["Usuario"] == usuario)["IdUsuario"];
        }
    }
}
