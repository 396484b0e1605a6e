/*
 * Checks that referrals are listed by date range and branch. A referral saved by a clerk of one
 * new branch must appear only for today's range and that branch. A second branch with its own
 * clerk is where it must not appear. A last insert with fields left out must be refused.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    [Collection("Api")]
    public class ReferidosTests
    {
        private readonly ApiFactory api;

        public ReferidosTests(ApiFactory api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Referidos_SeListanSoloDentroDelRangoYLaSucursal()
        {
            HttpClient cliente = await api.ClienteAsync();
            int idSucursales = await Datos.CreaSucursalAsync(cliente);
            int otraSucursal = await Datos.CreaSucursalAsync(cliente);
            int capturista = await Datos.CreaUsuarioAsync(cliente, idSucursales, Datos.Unico("u"));
            // This clerk gives the other branch a user of its own. Its empty list then shows
            // filtering by branch, not a branch with no users.
            await Datos.CreaUsuarioAsync(cliente, otraSucursal, Datos.Unico("u"));
            string nombres = Datos.Unico("Referido ");

            await cliente.PostJsonAsync("api/Referidos/InsertaReferidos", new
            {
                Nombres = nombres, ApellidoPaterno = "Paterno", ApellidoMaterno = "Materno", Celular = "5512345678", Capturista = capturista
            });

            // The range covers the whole local day the test runs on, which is the day the referral
            // was just saved.
            string hoy = DateTime.Now.ToString("yyyy/MM/dd");
            JArray dentro = await ReferidosAsync(cliente, hoy + " 00:00:00", hoy + " 23:59:59", idSucursales);
            JToken referido = Assert.Single(dentro);
            Assert.Equal(nombres, (string)referido["Nombres"]);
            Assert.Equal("5512345678", (string)referido["Celular"]);
            Assert.Empty(await ReferidosAsync(cliente, "2021/01/01 00:00:00", "2021/12/31 23:59:59", idSucursales));
            Assert.Empty(await ReferidosAsync(cliente, hoy + " 00:00:00", hoy + " 23:59:59", otraSucursal));
            // The request lacks ApellidoMaterno and Capturista. PostFallaAsync is the helper these
            // tests use where a call must fail.
            await cliente.PostFallaAsync("api/Referidos/InsertaReferidos", new { Nombres = nombres, ApellidoPaterno = "Paterno", Celular = "5512345678" });
        }

        private static async Task<JArray> ReferidosAsync(HttpClient cliente, string inicio, string fin, int idSucursales)
        {
            JObject respuesta = await cliente.PostJsonAsync("api/Referidos/ObtieneReferidos", new { FechaInicio = inicio, FechaFin = fin, IdSucursales = idSucursales });
            return (JArray)respuesta["Datos"];
        }
    }
}
