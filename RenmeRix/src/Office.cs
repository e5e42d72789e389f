/*
 * Office.Excel: writes a DataTable to an .xlsx workbook (ClosedXML), new or from a template.
 */
using System.Data;
using ClosedXML.Excel;

namespace RenmeRix.Office
{
    public static class Excel
    {
        /// <summary>A new workbook with one sheet: the column names, then the rows.</summary>
        public static void Create(string fileName, DataTable table)
        {
            using (var workbook = new XLWorkbook())
            {
                workbook.Worksheets.Add(table, string.IsNullOrEmpty(table.TableName) ? "Sheet1" : table.TableName);
                workbook.SaveAs(fileName);
            }
        }

        /// <summary>A copy of the template with the rows added under the first sheet's last used row.</summary>
        public static void Export(string fileName, string templateName, DataTable table)
        {
            using (var workbook = new XLWorkbook(templateName))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                int firstRow = (sheet.LastRowUsed()?.RowNumber() ?? 0) + 1;
                sheet.Cell(firstRow, 1).InsertData(table);
                workbook.SaveAs(fileName);
            }
        }
    }
}
