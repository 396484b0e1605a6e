/*
 * Checks the report actions against a fixed set of capture records written straight into the
 * database. Each record's folio starts with a fresh prefix, so rows from other tests can be told
 * apart. CreaEscenarioAsync makes the branches and users through the API and the records through
 * SQL. ReporteAsync posts the January 2030 range together with a branch and clerk A. Tests compare
 * folio suffixes in the order each report returns them, names resolved from ids, and averages of
 * minutes between timestamps.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// Each test writes its own records by SQL: branch A with clerks cA and cA2 and validator vA,
    /// branch B with clerk cB, and records 1 to 6 in January 2030 but for record 4 (March). Reports
    /// list them by capture date: 1, 2, 6, 3.
    /// </summary>
    [Collection("Api")]
    public class ReportesTests
    {
        private const string Inicio = "2030/01/01 00:00:00";
        private const string Fin = "2030/01/31 23:59:59";
        private readonly ApiFactory api;

        public ReportesTests(ApiFactory api)
        {
            this.api = api;
        }

        /// <summary>
        /// Holds what a test needs after setup: the admin client, the folio prefix, and the ids
        /// that reports are filtered by.
        /// </summary>
        private class Escenario
        {
            public HttpClient Cliente;
            public string Folio;
            public int SucursalA;
            public int SucursalB;
            public int CapturistaA;
        }

        private async Task<Escenario> CreaEscenarioAsync()
        {
            HttpClient cliente = await api.ClienteAsync();
            Escenario escenario = new Escenario { Cliente = cliente, Folio = Datos.Unico("F") };
            escenario.SucursalA = await Datos.CreaSucursalAsync(cliente);
            escenario.SucursalB = await Datos.CreaSucursalAsync(cliente);
            escenario.CapturistaA = await Datos.CreaUsuarioAsync(cliente, escenario.SucursalA, Datos.Unico("u"));
            // This second clerk of branch A owns record 6. Reports that filter by clerk leave it
            // out, while branch-wide reports keep it.
            int capturistaA2 = await Datos.CreaUsuarioAsync(cliente, escenario.SucursalA, Datos.Unico("u"));
            int validador = await Datos.CreaUsuarioAsync(cliente, escenario.SucursalA, Datos.Unico("v"));
            int capturistaB = await Datos.CreaUsuarioAsync(cliente, escenario.SucursalB, Datos.Unico("u"));

            Captura(escenario.Folio + "1", "2030-01-10 10:00", escenario.CapturistaA, 1, null, "2030-01-10 10:30", null);
            Captura(escenario.Folio + "2", "2030-01-10 10:00", escenario.CapturistaA, 1, validador, "2030-01-10 11:30", null);
            // Record 3 is the only branch A record with status 3 and with both clerk and validator
            // times. Its key is kept for the two product rows below.
            long aprobada = Captura(escenario.Folio + "3", "2030-01-20 10:00", escenario.CapturistaA, 3, validador, "2030-01-20 12:00", "2030-01-20 13:00");
            Captura(escenario.Folio + "4", "2030-03-01 10:00", escenario.CapturistaA, 1, null, null, null);
            // Record 5 is in branch B, so it must never reach a branch A report.
            Captura(escenario.Folio + "5", "2030-01-15 10:00", capturistaB, 3, null, "2030-01-15 10:10", "2030-01-15 10:20");
            Captura(escenario.Folio + "6", "2030-01-12 10:00", capturistaA2, 1, null, null, null);

            string producto = "INSERT INTO captura_productos (captura, usuario, producto, fecha) VALUES (@captura, @usuario, @producto, @fecha)";
            // The clerk's product 1 and the validator's product 2 feed the ProductoCapturista and
            // ProductoValidador columns.
            api.EjecutaSql(producto, new { captura = aprobada, usuario = escenario.CapturistaA, producto = 1, fecha = "2030-01-20 12:00" });
            api.EjecutaSql(producto, new { captura = aprobada, usuario = validador, producto = 2, fecha = "2030-01-20 13:00" });
            return escenario;
        }

        /// <summary>
        /// Writes one capture with fixed bank 2, product 3, income 25000 and attendance 1. A null
        /// validator or date is stored as NULL. It answers what EjecutaSql answers, and the
        /// scenario uses that value as the record's key.
        /// </summary>
        private long Captura(string folioFico, string fechaCaptura, int capturista, int estatus, int? validador, string fechaCapturista, string fechaValidador)
        {
            return api.EjecutaSql(
                "INSERT INTO capturas (folio_fico, nombres, fecha_captura, capturista, id_estatus, validador, fecha_capturista, fecha_validador, id_bancos, id_productos, ingreso_mensual, asistencia) " +
                "VALUES (@folio, 'Solicitante', @fechaCaptura, @capturista, @estatus, @validador, @fechaCapturista, @fechaValidador, 2, 3, 25000, 1)",
                new { folio = folioFico, fechaCaptura, capturista, estatus, validador, fechaCapturista, fechaValidador });
        }

        private static async Task<JArray> ReporteAsync(Escenario escenario, string ruta, int idSucursales)
        {
            JObject respuesta = await escenario.Cliente.PostJsonAsync("api/Reportes/" + ruta, new
            {
                FechaInicio = Inicio, FechaFin = Fin, IdSucursales = idSucursales, Capturista = escenario.CapturistaA
            });
            return (JArray)respuesta["Datos"];
        }

        /// <summary>
        /// Expected folio suffixes in report order, traced from the scenario. Dratarel keeps all
        /// January records of branch A (1263). Captura also filters by clerk A and drops 6 (123).
        /// Pendientes keeps status 1 (126). PendientesEjecutivo keeps the status 1 record that has
        /// a validator (2). Procesadas and Aprobadas keep status 3, since record 5 is in branch B
        /// (3).
        /// </summary>
        [Theory]
        [InlineData("ReporteCapturaDratarel", "1263")]
        [InlineData("ReporteCaptura", "123")]
        [InlineData("ReportePendientes", "126")]
        [InlineData("ReportePendientesEjecutivo", "2")]
        [InlineData("ReporteProcesadas", "3")]
        [InlineData("ReporteAprobadas", "3")]
        public async Task Reporte_DejaSoloSusCapturas(string ruta, string capturas)
        {
            Escenario escenario = await CreaEscenarioAsync();

            JArray filas = await ReporteAsync(escenario, ruta, escenario.SucursalA);

            // Cutting off the prefix leaves only the record number, so the joined string spells
            // the rows in the order returned.
            Assert.Equal(capturas, string.Concat(filas.Select(f => ((string)f["FolioFico"]).Substring(escenario.Folio.Length))));
        }

        [Fact]
        public async Task Reporte_ConUnaFechaQueNoExiste_Falla()
        {
            HttpClient cliente = await api.ClienteAsync();

            // February 30 does not exist, so the report must be refused rather than read as some
            // other date.
            await cliente.PostFallaAsync("api/Reportes/ReporteCapturaDratarel", new { FechaInicio = "2030/02/30 00:00:00", FechaFin = Fin, IdSucursales = 1 });
        }

        [Fact]
        public async Task ReporteProcesadas_DaNombresEnLugarDeIds()
        {
            Escenario escenario = await CreaEscenarioAsync();

            JToken fila = Assert.Single(await ReporteAsync(escenario, "ReporteProcesadas", escenario.SucursalA));

            // Users are named "Nombre " plus their login, and logins start with u for clerks and v
            // for validators. These prefixes tell which user was resolved.
            Assert.StartsWith("Nombre u", (string)fila["Capturista"]);
            Assert.StartsWith("Nombre v", (string)fila["Validador"]);
            Assert.Equal("Aprobada", (string)fila["Estatus"]);
            // Bank 2 and product 3 written by Captura, and products 1 and 2 from
            // captura_productos, are expected back as these names.
            Assert.Equal("Banco del Centro", (string)fila["Banco"]);
            Assert.Equal("Tarjeta de crédito platino", (string)fila["Producto"]);
            Assert.Equal("Tarjeta de crédito clásica", (string)fila["ProductoCapturista"]);
            Assert.Equal("Tarjeta de crédito oro", (string)fila["ProductoValidador"]);
            Assert.Equal(25000, (int)fila["IngresoMensual"]);
            Assert.True((bool)fila["Asistencia"]);
            Assert.StartsWith("Sucursal ", (string)fila["NombreSucursal"]);
        }

        [Fact]
        public async Task Promedios_SonLosMinutosDeLaSucursalEnElRango()
        {
            Escenario escenario = await CreaEscenarioAsync();
            object parametros = new { FechaInicio = Inicio, FechaFin = Fin, IdSucursales = escenario.SucursalA };

            JObject autenticacion = await escenario.Cliente.PostJsonAsync("api/Reportes/PromedioAutenticacion", parametros);
            JObject aprobacion = await escenario.Cliente.PostJsonAsync("api/Reportes/PromedioAprobacion", parametros);
            JObject sinCapturas = await escenario.Cliente.PostJsonAsync("api/Reportes/PromedioAutenticacion", new { FechaInicio = "2031/01/01 00:00:00", FechaFin = "2031/01/31 23:59:59", IdSucursales = escenario.SucursalA });

            // Branch A records in January with a clerk time are 1, 2 and 3, at 30, 90 and 120
            // minutes after capture, so the mean is 80. Record 5 (10 minutes) is in branch B and
            // is left out.
            Assert.Equal(80, (double)autenticacion["Datos"]["Promedio"], 3);
            // Only record 3 has a validator time, 60 minutes after its clerk time of 12:00.
            Assert.Equal(60, (double)aprobacion["Datos"]["Promedio"], 3);
            // A range with no records answers 0 rather than failing.
            Assert.Equal(0, (double)sinCapturas["Datos"]["Promedio"]);
        }

        [Fact]
        public async Task ReporteConversiones_DaElProductoDelCapturistaYDelValidador()
        {
            Escenario escenario = await CreaEscenarioAsync();

            JObject respuesta = await escenario.Cliente.PostJsonAsync("api/Reportes/ReporteConversiones", new { FechaInicio = Inicio, FechaFin = Fin, IdSucursales = escenario.SucursalA });

            JArray filas = (JArray)respuesta["Datos"];
            Assert.Equal("1263", string.Concat(filas.Select(f => ((string)f["FolioFico"]).Substring(escenario.Folio.Length))));
            // In the order 1, 2, 6, 3 the fourth row is record 3, the only record with product
            // rows.
            JToken aprobada = filas[3];
            Assert.Equal("Tarjeta de crédito clásica", (string)aprobada["ProductoCapturista"]);
            Assert.Contains("2030", (string)aprobada["FechaCapturista"]);
            Assert.Equal("Tarjeta de crédito oro", (string)aprobada["ProductoValidador"]);
            Assert.StartsWith("Nombre v", (string)aprobada["Validador"]);
            Assert.Equal("Aprobada", (string)aprobada["Estatus"]);
            // Record 1 has no product rows, so its clerk product comes back as an empty string.
            Assert.Equal("", (string)filas[0]["ProductoCapturista"]);
        }
    }
}
