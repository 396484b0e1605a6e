/*
 * Checks the Excel controller's spreadsheet actions by calling them over HTTP and opening the
 * files they leave in the test's working directory with the Open XML SDK. Each test deletes the
 * expected file first, so an old copy cannot make it pass, and then reads the new file read-only.
 * The report test seeds one capture record dated inside the report's fixed range and finds it by
 * its unique folio.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Api.Tests
{
    [Collection("Api")]
    public class ExcelTests
    {
        private readonly ApiFactory api;

        public ExcelTests(ApiFactory api)
        {
            this.api = api;
        }

        [Fact]
        public async Task GeneraExcel_DejaEjemploConUnaHoja()
        {
            File.Delete("Ejemplo.xlsx");
            HttpClient cliente = await api.ClienteAsync();

            // GeneraExcel must answer success and leave a workbook with exactly one sheet.
            Assert.True((bool)(await cliente.PostJsonAsync("api/Excel/GeneraExcel"))["success"]);
            using (SpreadsheetDocument libro = SpreadsheetDocument.Open("Ejemplo.xlsx", false))
            {
                Assert.Single(libro.WorkbookPart.Workbook.Sheets.Elements<Sheet>());
            }
        }

        /// <summary>
        /// Both actions read the branch-1 report from 2021/01/01 to 2022/04/19.
        /// </summary>
        [Theory]
        [InlineData("api/Excel/Tabla", "Tabla.xlsx")]
        [InlineData("api/Excel/Tabla2", "Reporte.xlsx")]
        public async Task Tabla_EscribeElReporteConEncabezadoYFilas(string ruta, string archivo)
        {
            HttpClient cliente = await api.ClienteAsync();
            // INSERT IGNORE keeps a branch 1 that already exists, so the fixed branch the report
            // reads is present without clashing with earlier runs.
            api.EjecutaSql("INSERT IGNORE INTO sucursales (id_sucursales, nombre_sucursal) VALUES (@id, 'Matriz')", new { id = 1 });
            int capturista = await Datos.CreaUsuarioAsync(cliente, 1, Datos.Unico("u"));
            string folio = Datos.Unico("F");
            api.EjecutaSql(
                "INSERT INTO capturas (folio_fico, nombres, fecha_captura, capturista, id_estatus) VALUES (@folio, 'Excel', @fecha, @capturista, 1)",
                new { folio, fecha = "2021-06-01 10:00", capturista });
            File.Delete(archivo);

            Assert.True((bool)(await cliente.PostJsonAsync(ruta))["success"]);

            List<List<string>> filas;
            using (SpreadsheetDocument libro = SpreadsheetDocument.Open(archivo, false))
            {
                SheetData hoja = libro.WorkbookPart.WorksheetParts.Single().Worksheet.GetFirstChild<SheetData>();
                filas = hoja.Elements<Row>().Select(r => r.Elements<Cell>().Select(c => c.CellValue.Text).ToList()).ToList();
            }
            Assert.Equal("nombres", filas[0][0]);
            // The folio column is found by its header name. Only nombres is fixed as the first
            // column.
            int columna = filas[0].IndexOf("folio_fico");
            List<string> fila = Assert.Single(filas.Skip(1), f => f[columna] == folio);
            Assert.Equal("Excel", fila[0]);
            // Every row must have as many cells as the header, so no value is left out of a row.
            Assert.All(filas, f => Assert.Equal(filas[0].Count, f.Count));
        }
    }
}
