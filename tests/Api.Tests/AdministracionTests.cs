/*
 * Exercises the administration endpoints for branches, positions, roles and role views through a
 * logged-in client against the shared in-memory API. Each test creates its own rows with unique
 * names from Datos.Unico, changes them and reads them back by their id. Where relevant, a test
 * posts an incomplete body to show the insert or update answers 500. Because every test here adds
 * rows to the same database, assertions locate rows by the id they created and use lower bounds
 * instead of exact totals.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// Joins the Api collection so xUnit injects the shared ApiFactory and runs these tests one
    /// after another with the other classes.
    /// </summary>
    [Collection("Api")]
    public class AdministracionTests
    {
        private readonly ApiFactory api;

        public AdministracionTests(ApiFactory api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Sucursales_SeAgreganListanYCambian()
        {
            // ClienteAsync logs in with the default admin account and attaches the bearer token,
            // so this client passes the protected endpoints.
            HttpClient cliente = await api.ClienteAsync();
            int id = await Datos.CreaSucursalAsync(cliente);
            string nombre = Datos.Unico("Cambiada ");

            // PostJsonAsync asserts 200, so a rejected update fails here rather than at the
            // comparison below.
            await cliente.PostJsonAsync("api/Sucursales/ActualizaSucursal", new { IdSucursales = id, NombreSucursal = nombre });

            // The listing takes no filter, so the new branch is picked out by id; Single also
            // fails if that id appears twice.
            JArray sucursales = (JArray)(await cliente.PostJsonAsync("api/Sucursales/ObtieneSucursales"))["sucursales"];
            Assert.Equal(nombre, (string)sucursales.Single(s => (int)s["IdSucursales"] == id)["NombreSucursal"]);
            // An empty body must make the insert answer 500.
            await cliente.PostFallaAsync("api/Sucursales/InsertaSucursal", new { });
        }

        [Fact]
        public async Task Puestos_SeAgreganListanYCambian()
        {
            HttpClient cliente = await api.ClienteAsync();
            int id = await Datos.CreaPuestoAsync(cliente, Datos.Unico("Puesto "));
            // The second position guarantees the unfiltered listing below has at least two entries
            // even on an empty table.
            await Datos.CreaPuestoAsync(cliente, Datos.Unico("Otro puesto "));
            string nombre = Datos.Unico("Cambiado ");

            // Sending Activo false, and checking it after, shows the update writes the flag and
            // not only the name.
            await cliente.PostJsonAsync("api/Puestos/ActualizaPuesto", new { IdPuesto = id, Puesto = nombre, Activo = false });

            // A non-zero IdPuesto filters the listing; Single fails if that filter returns none or
            // several rows.
            JToken puesto = (await cliente.PostJsonAsync("api/Puestos/ObtienePuestos", new { IdPuesto = id }))["Datos"].Single();
            Assert.Equal(nombre, (string)puesto["Puesto"]);
            Assert.False((bool)puesto["Activo"]);
            // IdPuesto 0 lists every position; the check is >= 2 instead of an exact count because
            // other tests add positions too.
            JArray todos = (JArray)(await cliente.PostJsonAsync("api/Puestos/ObtienePuestos", new { IdPuesto = 0 }))["Datos"];
            Assert.True(todos.Count >= 2);
            await cliente.PostFallaAsync("api/Puestos/InsertaPuesto", new { });
            // An update body lacking Puesto must answer 500.
            await cliente.PostFallaAsync("api/Puestos/ActualizaPuesto", new { IdPuesto = id, Activo = true });
        }

        [Fact]
        public async Task Roles_SeAgreganConFolioListanYCambian()
        {
            HttpClient cliente = await api.ClienteAsync();
            string rol = Datos.Unico("Rol ");

            // InsertaRol answers the new id under Folio, and every later call in this test uses
            // it.
            int folio = (int)(await cliente.PostJsonAsync("api/Roles/InsertaRol", new { Rol = rol }))["Folio"];
            JToken nuevo = (await cliente.PostJsonAsync("api/Roles/ObtieneRoles", new { IdRol = folio }))["Datos"].Single();
            Assert.Equal(rol, (string)nuevo["Rol"]);
            // A new role comes back active even though Activo was not sent.
            Assert.True((bool)nuevo["Activo"]);

            await cliente.PostJsonAsync("api/Roles/ActualizaRol", new { IdRol = folio, Rol = rol + " cambiado", Activo = false });
            // IdRol 0 lists all roles, and the changed one is found by its folio.
            JArray todos = (JArray)(await cliente.PostJsonAsync("api/Roles/ObtieneRoles", new { IdRol = 0 }))["Datos"];
            JToken cambiado = todos.Single(r => (int)r["IdRol"] == folio);
            Assert.Equal(rol + " cambiado", (string)cambiado["Rol"]);
            Assert.False((bool)cambiado["Activo"]);
            await cliente.PostFallaAsync("api/Roles/InsertaRol", new { });
        }

        [Fact]
        public async Task VistasDeUnRol_SeAgreganListanYQuitan()
        {
            HttpClient cliente = await api.ClienteAsync();
            // The seeded view catalog must list Usuarios first; the view ids 1 and 3 used below
            // refer to rows of that catalog.
            JArray vistas = (JArray)(await cliente.PostJsonAsync("api/Vistas/ObtieneVistas"))["vistas"];
            Assert.Equal("Usuarios", (string)vistas[0]["NombreVista"]);
            int folio = (int)(await cliente.PostJsonAsync("api/Roles/InsertaRol", new { Rol = Datos.Unico("Rol ") }))["Folio"];

            // Linking two views and then removing one must leave only view 3, showing removal
            // targets the exact role and view pair.
            await cliente.PostJsonAsync("api/Roles/InsertaRolVista", new { IdRol = folio, IdVista = 1 });
            await cliente.PostJsonAsync("api/Roles/InsertaRolVista", new { IdRol = folio, IdVista = 3 });
            await cliente.PostJsonAsync("api/Roles/EliminaRolVista", new { IdRol = folio, IdVista = 1 });

            JArray delRol = (JArray)(await cliente.PostJsonAsync("api/Vistas/ObtieneVistasPorRol", new { IdRol = folio }))["vistas"];
            // Assert.Single checks that exactly one link remains and returns it.
            JToken vista = Assert.Single(delRol);
            Assert.Equal(folio, (int)vista["IdRol"]);
            Assert.Equal(3, (int)vista["IdVista"]);
        }
    }
}
