/*
 * Checks account management and the user controller's login action. Accounts are made through
 * Datos on a new branch, then read back, changed and logged in with. EntraAsync posts a login and
 * hands back its resultadoLogin object. The tests rely on these Resultado codes: 1 accepted, 0
 * unknown login, 2 wrong password, 3 locked, 4 inactive.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    [Collection("Api")]
    public class UsuariosTests
    {
        private readonly ApiFactory api;

        public UsuariosTests(ApiFactory api)
        {
            this.api = api;
        }

        private static async Task<JToken> EntraAsync(HttpClient cliente, string usuario, string clave)
        {
            return (await cliente.PostJsonAsync("api/Usuario/Login", new { Usuario = usuario, Clave = clave }))["resultadoLogin"];
        }

        [Fact]
        public async Task Usuario_SeAgregaYCambia()
        {
            HttpClient cliente = await api.ClienteAsync();
            int idSucursales = await Datos.CreaSucursalAsync(cliente);
            string usuario = Datos.Unico("u");
            int id = await Datos.CreaUsuarioAsync(cliente, idSucursales, usuario);
            JToken alta = (await cliente.PostJsonAsync("api/Usuario/ObtieneUsuarios", new { IdUsuario = id }))["usuarios"].Single();
            Assert.Equal(usuario + "@oficina", (string)alta["CorreoElectronico"]);
            Assert.Equal(idSucursales, (int)alta["IdSucursales"]);
            Assert.True((bool)alta["Activo"]);

            await cliente.PostJsonAsync("api/Usuario/ActualizaUsuario", new
            {
                IdUsuario = id, Usuario = usuario, Clave = "Nueva.2024", Nombre = "Otro", ApellidoPaterno = "P",
                ApellidoMaterno = "M", CorreoElectronico = "otro@oficina", IdPuesto = (int)alta["IdPuesto"],
                IdRol = (int)alta["IdRol"], Activo = true, IdSucursales = idSucursales
            });

            JToken cambio = (await cliente.PostJsonAsync("api/Usuario/ObtieneUsuarios", new { IdUsuario = id }))["usuarios"].Single();
            Assert.Equal("Otro", (string)cambio["Nombre"]);
            // After the update the old password is refused with 2 and the new one is accepted with
            // 1.
            Assert.Equal(2, (int)(await EntraAsync(cliente, usuario, "Clave.2024"))["Resultado"]);
            Assert.Equal(1, (int)(await EntraAsync(cliente, usuario, "Nueva.2024"))["Resultado"]);

            // The listed row is reused as the request body with Clave filled in. Inserting it
            // again repeats an existing login and must fail.
            cambio["Clave"] = "Nueva.2024";
            await cliente.PostFallaAsync("api/Usuario/InsertaUsuario", cambio);
            // The row now names a login that another account has just taken, so updating this
            // account to it must fail too.
            cambio["Usuario"] = Datos.Unico("u");
            await Datos.CreaUsuarioAsync(cliente, idSucursales, (string)cambio["Usuario"]);
            await cliente.PostFallaAsync("api/Usuario/ActualizaUsuario", cambio);
        }

        [Fact]
        public async Task Entrada_SeBloqueaTrasTresClavesErroneasYSeDesbloquea()
        {
            HttpClient cliente = await api.ClienteAsync();
            int idSucursales = await Datos.CreaSucursalAsync(cliente);
            string usuario = Datos.Unico("u");
            int id = await Datos.CreaUsuarioAsync(cliente, idSucursales, usuario, "Clave.2024");

            JToken correcta = await EntraAsync(cliente, usuario, "Clave.2024");
            Assert.Equal(1, (int)correcta["Resultado"]);
            Assert.Equal(id, (int)correcta["IdUsuario"]);
            Assert.Equal(idSucursales, (int)correcta["IdSucursales"]);
            // A login that does not exist gives 0 rather than 2.
            Assert.Equal(0, (int)(await EntraAsync(cliente, "nadie" + usuario, "Clave.2024"))["Resultado"]);

            Assert.Equal(2, (int)(await EntraAsync(cliente, usuario, "mala"))["Resultado"]);
            Assert.Equal(2, (int)(await EntraAsync(cliente, usuario, "mala"))["Resultado"]);
            // A correct password after two failures clears the count. Three more failures are then
            // needed for the lock below: 2, 2, then 3.
            Assert.Equal(1, (int)(await EntraAsync(cliente, usuario, "Clave.2024"))["Resultado"]);
            Assert.Equal(2, (int)(await EntraAsync(cliente, usuario, "mala"))["Resultado"]);
            Assert.Equal(2, (int)(await EntraAsync(cliente, usuario, "mala"))["Resultado"]);
            Assert.Equal(3, (int)(await EntraAsync(cliente, usuario, "mala"))["Resultado"]);
            // Once the account is locked, even the right password gives 3 and user id 0.
            JToken bloqueado = await EntraAsync(cliente, usuario, "Clave.2024");
            Assert.Equal(3, (int)bloqueado["Resultado"]);
            Assert.Equal(0, (int)bloqueado["IdUsuario"]);

            // Desbloquea lifts the lock, so the right password is accepted again.
            await cliente.PostJsonAsync("api/Usuario/Desbloquea", new { IdUsuario = id });
            Assert.Equal(1, (int)(await EntraAsync(cliente, usuario, "Clave.2024"))["Resultado"]);
        }

        [Fact]
        public async Task UsuarioInactivo_NoEntra()
        {
            HttpClient cliente = await api.ClienteAsync();
            int idSucursales = await Datos.CreaSucursalAsync(cliente);
            string usuario = Datos.Unico("u");
            int id = await Datos.CreaUsuarioAsync(cliente, idSucursales, usuario, "Clave.2024");
            JToken alta = (await cliente.PostJsonAsync("api/Usuario/ObtieneUsuarios", new { IdUsuario = id }))["usuarios"].Single();
            Assert.True((bool)(await cliente.PostJsonAsync("api/Usuario/UsuarioActivo", new { IdUsuario = id }))["result"]);

            // Clave is filled in on the listed row before the row is sent back with Activo false.
            alta["Clave"] = "Clave.2024";
            alta["Activo"] = false;
            await cliente.PostJsonAsync("api/Usuario/ActualizaUsuario", alta);

            Assert.False((bool)(await cliente.PostJsonAsync("api/Usuario/UsuarioActivo", new { IdUsuario = id }))["result"]);
            // An inactive account with the right password gets 4.
            Assert.Equal(4, (int)(await EntraAsync(cliente, usuario, "Clave.2024"))["Resultado"]);
        }
    }
}
