/*
 * Builds .xlsx workbooks with the Open XML SDK from three admin-only POST actions, each answering
 * {"success": true} or a 500 error body. GeneraExcel writes an empty one-sheet workbook to
 * Ejemplo.xlsx. Tabla writes Tabla.xlsx with a small stylesheet and fills its sheet from a report
 * DataTable, header row first. Tabla2 reads the same report and passes the table to the Excel
 * helper. The paths are relative, so files land in the process's working directory, and no
 * response carries the file.
 */
using Api.Context;
using Api.Models.Log;
using Api.Models.Reportes;
using Api.Utils;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Api.Controllers
{

    [EnableCors("APICorsPolicy")]
    [Route("api/Excel")]
    [ApiController]
    public class ExcelController : ControllerBase
    {
        [Route("GeneraExcel")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult GeneraExcel()
        {
            ActionResult actionResult;
            Log log = new Log();
            try
            {
                // Create a new SpreadsheetDocument.
                SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create("Ejemplo.xlsx", SpreadsheetDocumentType.Workbook);
                // Add a WorkbookPart to the document.
                WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
                // The workbook part needs its Workbook root element before a Sheets collection can
                // be appended to it below.
                workbookPart.Workbook = new Workbook();

                // Add a WorksheetPart to the WorkbookPart.
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                // The worksheet starts with an empty SheetData, so the saved sheet has no rows.
                worksheetPart.Worksheet = new Worksheet(new SheetData());

                // Add Sheets to the Workbook.
                Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());

                // Append a new worksheet and associate it with the workbook.
                Sheet sheet = new Sheet() { Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "mySheet" };
                // The Sheet entry ties the workbook to the worksheet part through its relationship
                // id; without it the part is in the package but the workbook lists no sheet.
                sheets.Append(sheet);
                // Saving the workbook writes the Sheets element into its part before Close
                // finishes the file.
                workbookPart.Workbook.Save();

                // Close the document.
                spreadsheetDocument.Close();

                // Only a success flag is returned; the caller learns that the file was written,
                // not its path or contents.
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                log.RegistraLog("ExcelController-GeneraExcel, Error: " + e.Message, 3);
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { errorSistema = true, msg = e.Message })
                    ,
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
                return actionResult;
            }
            return actionResult;
        }

        [Route("Tabla")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult Tabla()
        {
            ActionResult actionResult;
            Log log = new Log();
            try
            {
                string filepath = "Tabla.xlsx";
                // Disposing the document at the end of the using block writes all parts to the
                // file, including rows appended to sd after the stylesheet was saved.
                using (SpreadsheetDocument spreadsheet = SpreadsheetDocument.Create(filepath, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart wbp = spreadsheet.AddWorkbookPart();
                    wbp.Workbook = new Workbook();
                    // sd is kept so that rows can be added to the worksheet after the styles and
                    // sheet list are set up.
                    SheetData sd = new SheetData();

                    WorksheetPart wsp = wbp.AddNewPart<WorksheetPart>();
                    wsp.Worksheet = new Worksheet(sd);

                    // Each collection's Count is set by hand to match what is appended: 1 font, 3
                    // fills, 1 border, 1 cell style format and 2 cell formats.
                    WorkbookStylesPart workbookStylesPart = wbp.AddNewPart<WorkbookStylesPart>();
                    workbookStylesPart.Stylesheet = new Stylesheet();
                    workbookStylesPart.Stylesheet.Fonts = new Fonts();
                    workbookStylesPart.Stylesheet.Fonts.Count = 1U;
                    workbookStylesPart.Stylesheet.Fonts.AppendChild(new Font());
                    workbookStylesPart.Stylesheet.Fills = new Fills();

                    // A solid pattern paints the cell with its foreground colour, given here as an
                    // ARGB hex value.
                    PatternFill patternFillColor = new PatternFill() { PatternType = PatternValues.Solid };
                    patternFillColor.ForegroundColor = new ForegroundColor { Rgb = HexBinaryValue.FromString("FFFF0000") };
                    patternFillColor.BackgroundColor = new BackgroundColor { Indexed = 64U };
                    // The first two fills are the None and Gray125 patterns the spreadsheet format
                    // reserves for indexes 0 and 1, so the solid fill appended next gets index 2.
                    workbookStylesPart.Stylesheet.Fills.AppendChild(new Fill { PatternFill = new PatternFill() { PatternType = PatternValues.None } });
                    workbookStylesPart.Stylesheet.Fills.AppendChild(new Fill { PatternFill = new PatternFill() { PatternType = PatternValues.Gray125 } });
                    workbookStylesPart.Stylesheet.Fills.AppendChild(new Fill { PatternFill = patternFillColor });
                    workbookStylesPart.Stylesheet.Fills.Count = 3U;

                    workbookStylesPart.Stylesheet.Borders = new Borders();
                    workbookStylesPart.Stylesheet.Borders.Count = 1U;
                    workbookStylesPart.Stylesheet.Borders.AppendChild(new Border());

                    workbookStylesPart.Stylesheet.CellStyleFormats = new CellStyleFormats();
                    workbookStylesPart.Stylesheet.CellStyleFormats.Count = 1U;
                    workbookStylesPart.Stylesheet.CellStyleFormats.AppendChild(new CellFormat());

                    workbookStylesPart.Stylesheet.CellFormats = new CellFormats();
                    // The first cell format is the default at style index 0, used by any cell
                    // without a StyleIndex.
                    workbookStylesPart.Stylesheet.CellFormats.AppendChild(new CellFormat());
                    // Style index 1 uses font 0, border 0 and fill 2, the solid fill; ApplyFill
                    // makes the fill take effect.
                    CellFormat cellFormat = workbookStylesPart.Stylesheet.CellFormats.AppendChild(
                        new CellFormat
                        {
                            FormatId = 0U,
                            FontId = 0U,
                            BorderId = 0U,
                            FillId = 2U,
                            ApplyFill = true
                        });
                    // The alignment child centres text horizontally in cells that use style 1.
                    cellFormat.AppendChild(new Alignment() { Horizontal = HorizontalAlignmentValues.Center });


                    workbookStylesPart.Stylesheet.CellFormats.Count = 2U;

                    workbookStylesPart.Stylesheet.Save();

                    Sheets sheets = spreadsheet.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());

                    // Append a new worksheet and associate it with the workbook.
                    Sheet sheet = new Sheet() { Id = spreadsheet.WorkbookPart.GetIdOfPart(wsp), SheetId = 1, Name = "mySheet" };
                    sheets.Append(sheet);


                    // Looked up inside the try, so a missing context also ends in the 500 branch.
                    ReportesContext context = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;

                    // The report parameters are fixed in code, so every call exports the same
                    // capturista, branch and date window whatever the request holds.
                    var table = context.ReporteCapturaDratarelTable(new ParametrosReportes { Capturista = 1, IdSucursales = 1, FechaFin = "2022/04/19 23:59:59", FechaInicio = "2021/01/01 00:00:00" });

                    Row headerRow = new Row();

                    // columns records the header order, so each data row below reads its values in
                    // the same order and stays aligned with the header.
                    List<String> columns = new List<string>();
                    foreach (System.Data.DataColumn column in table.Columns)
                    {
                        columns.Add(column.ColumnName);

                        Cell cell = new Cell();
                        // Cells are typed as String and hold their text directly rather than
                        // through a shared string table.
                        cell.DataType = CellValues.String;
                        cell.CellValue = new CellValue(column.ColumnName);
                        headerRow.AppendChild(cell);
                    }

                    // The header row is appended before any data, so it is the first row of the
                    // sheet.
                    sd.AppendChild(headerRow);

                    foreach (DataRow dsrow in table.Rows)
                    {
                        Row row = new Row();
                        foreach (String col in columns)
                        {
                            Cell cell = new Cell();
                            cell.DataType = CellValues.String;
                            // ToString turns database nulls into empty strings and numbers or
                            // dates into culture-formatted text, so every cell holds text.
                            cell.CellValue = new CellValue(dsrow[col].ToString());
                            row.AppendChild(cell);
                        }

                        // One sheet row per DataRow; an empty table leaves only the header row.
                        sd.AppendChild(row);

                    }
                }



                // Built after the using block, so the document has been disposed and written
                // before success is reported.
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                log.RegistraLog("ExcelController-GeneraExcel, Error: " + e.Message, 3);
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { errorSistema = true, msg = e.Message })
                    ,
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
                return actionResult;
            }
            return actionResult;
        }

        [Route("Tabla2")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult Tabla2()
        {
            ActionResult actionResult;
            Log log = new Log();
            try
            {
                ReportesContext context = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
                // Same fixed parameters as Tabla, so both actions export the same data.
                var table = context.ReporteCapturaDratarelTable(new ParametrosReportes { Capturista = 1, IdSucursales = 1, FechaFin = "2022/04/19 23:59:59", FechaInicio = "2021/01/01 00:00:00" });

                Excel excel = new Excel();
                // File creation is handed to the Excel helper, with the DataTable as its only
                // input.
                excel.CreateGenericReport(table);

                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { success = true }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception e)
            {
                // The whole exception is serialized rather than just its message, so the log gets
                // its full serialized form.
                log.RegistraLog("ExcelController-GeneraExcel, Error: " + JsonConvert.SerializeObject(e), 3);
                actionResult = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { errorSistema = true, msg = e })
                    ,
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
                return actionResult;
            }
            return actionResult;
        }
    }

}
