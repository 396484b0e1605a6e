/*
 * Tests the capture endpoints: batch insert of applicant records, and the search and update used
 * by capturers. BuscaAsync wraps ObtieneCapturasCapturistas. In these tests Tipo 1 to 4 match
 * Indicador against folio, name, account and phone, Tipo 5 finds nothing for a folio, and
 * Capturista limits what is visible. One test checks how a batch treats an unreadable date. The
 * other finds one record by each field, updates it, and checks that afterwards only its capturer
 * sees it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    [Collection("Api")]
    public class CapturaTests
    {
        private readonly ApiFactory api;

        public CapturaTests(ApiFactory api)
        {
            this.api = api;
        }

        /// <summary>
        /// Returns the capturas array of one search; PostJsonAsync has already asserted 200.
        /// </summary>
        private static async Task<JArray> BuscaAsync(HttpClient cliente, string indicador, int tipo, int capturista)
        {
            JObject respuesta = await cliente.PostJsonAsync("api/Captura/ObtieneCapturasCapturistas", new { Indicador = indicador, Tipo = tipo, Capturista = capturista });
            return (JArray)respuesta["capturas"];
        }

        [Fact]
        public async Task InsertaCapturas_CargaElLoteYSaltaLaFechaIlegible()
        {
            HttpClient cliente = await api.ClienteAsync();
            // The a, b and c suffixes on this unique prefix give three folios no other test can
            // match.
            string folio = Datos.Unico("F");

            // The middle record's date cannot be parsed. The assertions below show that record is
            // skipped while the ones before and after it still load, and the request still answers
            // 200.
            await cliente.PostJsonAsync("api/Captura/InsertaCapturas", new[]
            {
                new { Folio = folio + "a", Nombre = "Ana", Saldo = 1500, TipoBase = "Base A", FechaSanitizacion = "2024/05/01 00:00:00" },
                new { Folio = folio + "b", Nombre = "Beto", Saldo = 0, TipoBase = "Base A", FechaSanitizacion = "no es fecha" },
                new { Folio = folio + "c", Nombre = "Carla", Saldo = 0, TipoBase = "Base A", FechaSanitizacion = "2024/05/03 00:00:00" }
            });

            // New records carry Capturista 0, and a search made as capturer 0 finds them.
            JToken primera = Assert.Single(await BuscaAsync(cliente, folio + "a", 1, 0));
            Assert.Empty(await BuscaAsync(cliente, folio + "b", 1, 0));
            Assert.Single(await BuscaAsync(cliente, folio + "c", 1, 0));
            Assert.Equal(1500, (int)primera["Saldo"]);
            // IdEstatus 1 and today's FechaCaptura are filled in by the insert, since the batch
            // sent neither.
            Assert.Equal(1, (int)primera["IdEstatus"]);
            Assert.Equal(0, (int)primera["Capturista"]);
            Assert.Equal(DateTime.Now.Date, DateTime.Parse((string)primera["FechaCaptura"]).Date);
            // The text 2024/05/01 00:00:00 is stored and comes back as 1 May 2024.
            Assert.Equal(new DateTime(2024, 5, 1), DateTime.Parse((string)primera["FechaSanitizacion"]));
        }

        [Fact]
        public async Task Captura_SeEncuentraPorCadaCampoYSeActualiza()
        {
            HttpClient cliente = await api.ClienteAsync();
            int idSucursales = await Datos.CreaSucursalAsync(cliente);
            int capturista = await Datos.CreaUsuarioAsync(cliente, idSucursales, Datos.Unico("u"));
            int otro = await Datos.CreaUsuarioAsync(cliente, idSucursales, Datos.Unico("u"));
            string folio = Datos.Unico("F");
            string nombre = Datos.Unico("Solicitante ");
            // A random nine-digit account, very likely unique per run; the phone is 55 followed by
            // it, e.g. 123456789 gives 55123456789.
            int cuenta = new Random().Next(100000000, 999999999);
            string celular = "55" + cuenta;
            await cliente.PostJsonAsync("api/Captura/InsertaCapturas", new[]
            {
                new { Folio = folio, Nombre = nombre, Cuenta = cuenta, Celular = celular, FechaSanitizacion = "2024/05/01 00:00:00" }
            });

            Assert.Single(await BuscaAsync(cliente, folio, 1, capturista));
            // "Solicitante " is 12 characters, so Substring(12) drops the prefix passed to Unico
            // and searches by the unique tail, showing name search matches part of a name.
            Assert.Single(await BuscaAsync(cliente, nombre.Substring(12), 2, capturista));
            Assert.Single(await BuscaAsync(cliente, cuenta.ToString(), 3, capturista));
            // Kept as a JObject so the same record, with every field it came back with, is edited
            // and posted for the update.
            JObject captura = (JObject)Assert.Single(await BuscaAsync(cliente, celular, 4, capturista));
            Assert.Empty(await BuscaAsync(cliente, folio, 5, capturista));

            captura["Comentario"] = "Llamar en la tarde";
            captura["Adicional"] = true;
            captura["IdEstatus"] = 2;
            captura["FechaCapturista"] = "2024/05/02 09:30:00";
            // Assigning the capturer in the update is what later hides the record from other
            // users.
            captura["Capturista"] = capturista;
            await cliente.PostJsonAsync("api/Captura/ActualizaCaptura", captura);

            // Once taken, the record is not found by another capturer but still is by its owner.
            Assert.Empty(await BuscaAsync(cliente, folio, 1, otro));
            JToken tomada = Assert.Single(await BuscaAsync(cliente, folio, 1, capturista));
            Assert.Equal("Llamar en la tarde", (string)tomada["Comentario"]);
            Assert.True((bool)tomada["Adicional"]);
            Assert.Equal(2, (int)tomada["IdEstatus"]);
            Assert.Equal(new DateTime(2024, 5, 2, 9, 30, 0), DateTime.Parse((string)tomada["FechaCapturista"]));
            Assert.Equal(capturista, (int)tomada["Capturista"]);
            // The response also carries the capturer's name, looked up from the user made by
            // Datos.CreaUsuarioAsync with the "u" prefix.
            Assert.StartsWith("Nombre u", (string)tomada["NombreCapturista"]);
        }
    }
}
