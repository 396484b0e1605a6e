/*
 * Checks that the read-only catalog endpoints return the rows seeded into the test database, in
 * their returned order. One theory covers seven catalogs by route, response key, exact row count
 * and first Nombre, since their response keys differ. The other tests cover the products' Activo
 * flags and postal code lookup with and without matches.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    [Collection("Api")]
    public class CatalogosTests
    {
        private readonly ApiFactory api;

        public CatalogosTests(ApiFactory api)
        {
            this.api = api;
        }

        /// <summary>
        /// Each row gives the route, the JSON key its list comes under (several use response), the
        /// exact seeded row count and the expected first Nombre.
        /// </summary>
        [Theory]
        [InlineData("api/ActividadLaboral/ObtieneActividadesLaborales", "actividadesLaborales", 4, "Empleado")]
        [InlineData("api/Bancos/ObtieneBancos", "bancos", 3, "Banco del Norte")]
        [InlineData("api/EstadoCivil/ObtieneEstadoCivil", "response", 5, "Soltero")]
        [InlineData("api/Estados/ObtieneEstados", "response", 4, "Ciudad de México")]
        [InlineData("api/Estatus/ObtieneEstatus", "response", 4, "Pendiente")]
        [InlineData("api/GradoEstudios/ObtieneGradoEstudios", "response", 5, "Primaria")]
        [InlineData("api/Productos/ObtieneProductos", "response", 4, "Tarjeta de crédito clásica")]
        public async Task Catalogo_DevuelveSusFilasSembradas(string ruta, string llave, int filas, string primero)
        {
            HttpClient cliente = await api.ClienteAsync();
            JArray lista = (JArray)(await cliente.PostJsonAsync(ruta))[llave];

            // Exact counts hold because no test here inserts into these catalogs.
            Assert.Equal(filas, lista.Count);
            Assert.Equal(primero, (string)lista[0]["Nombre"]);
        }

        [Fact]
        public async Task Productos_DicenCualEstaInactivo()
        {
            HttpClient cliente = await api.ClienteAsync();
            JArray productos = (JArray)(await cliente.PostJsonAsync("api/Productos/ObtieneProductos"))["response"];

            // Inactive products are listed too, and in seeded order only the fourth one is
            // inactive.
            Assert.Equal(new[] { true, true, true, false }, productos.Select(p => (bool)p["Activo"]));
        }

        [Fact]
        public async Task CodigoPostal_DaSusColoniasONinguna()
        {
            HttpClient cliente = await api.ClienteAsync();

            // Postal code 44100 has two colonies in the same state and municipality, and their
            // order Centro then Guadalajara Centro is asserted too.
            JArray colonias = (JArray)(await cliente.PostJsonAsync("api/CodigoPostal/ObtieneCodigosPostales", new { CP = "44100" }))["codigosPostales"];
            Assert.Equal(new[] { "Centro", "Guadalajara Centro" }, colonias.Select(c => (string)c["Colonia"]));
            Assert.All(colonias, c => Assert.Equal("Jalisco", (string)c["Estado"]));
            Assert.All(colonias, c => Assert.Equal("Guadalajara", (string)c["Municipio"]));

            // An unknown code answers 200 with an empty array, not an error.
            JArray ninguna = (JArray)(await cliente.PostJsonAsync("api/CodigoPostal/ObtieneCodigosPostales", new { CP = "99999" }))["codigosPostales"];
            Assert.Empty(ninguna);
        }
    }
}
