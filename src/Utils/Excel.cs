using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Data;

namespace Api.Utils
{
    /// <summary>
    /// Writes report tables to spreadsheet files with OpenXml.
    /// </summary>
    public class Excel
    {
        /// <summary>
        /// Writes the table to Reporte.xlsx in the working directory, replacing any file of that
        /// name: a header row from the column names, then one row a DataRow, every cell as text.
        /// </summary>
        public void CreateGenericReport(DataTable table)
        {
            using (SpreadsheetDocument spreadsheet = SpreadsheetDocument.Create("Reporte.xlsx", SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wbp = spreadsheet.AddWorkbookPart();
                wbp.Workbook = new Workbook();
                SheetData sd = new SheetData();

                WorksheetPart wsp = wbp.AddNewPart<WorksheetPart>();
                wsp.Worksheet = new Worksheet(sd);

                Sheets sheets = wbp.Workbook.AppendChild(new Sheets());
                sheets.Append(new Sheet() { Id = wbp.GetIdOfPart(wsp), SheetId = 1, Name = "Reporte" });

                List<string> columns = new List<string>();
                Row headerRow = new Row();
                foreach (DataColumn column in table.Columns)
                {
                    columns.Add(column.ColumnName);
                    headerRow.AppendChild(new Cell() { DataType = CellValues.String, CellValue = new CellValue(column.ColumnName) });
                }
                sd.AppendChild(headerRow);

                foreach (DataRow dsrow in table.Rows)
                {
                    Row row = new Row();
                    foreach (string col in columns)
                    {
                        row.AppendChild(new Cell() { DataType = CellValues.String, CellValue = new CellValue(dsrow[col].ToString()) });
                    }
                    sd.AppendChild(row);
                }
            }
        }
    }
}
