// Stand-in for FastExcel: only the members PelnoDor calls, reading .xlsx through DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace FastExcel
{
    /// <summary>One worksheet of the workbook; its rows are there after Read.</summary>
    public class Worksheet
    {
        private readonly WorksheetPart _part;
        private readonly string[] _sharedStrings;

        internal Worksheet(WorksheetPart part, string[] sharedStrings)
        {
            _part = part;
            _sharedStrings = sharedStrings;
            Rows = Enumerable.Empty<Row>();
        }

        /// <summary>The rows read by the last Read, in sheet order.</summary>
        public IEnumerable<Row> Rows { get; private set; }

        /// <summary>
        /// Reads every row of the sheet into Rows. existingHeadingRows only says how many rows
        /// at the top the caller takes for headings; they are read like the others.
        /// </summary>
        public void Read(int existingHeadingRows = 0)
        {
            var rows = new List<Row>();
            S.SheetData sheetData = _part.Worksheet?.GetFirstChild<S.SheetData>();
            if (sheetData != null)
            {
                int previousNumber = 0;
                foreach (S.Row row in sheetData.Elements<S.Row>())
                {
                    int number = row.RowIndex != null ? (int)row.RowIndex.Value : previousNumber + 1;
                    rows.Add(new Row(number, ReadCells(row)));
                    previousNumber = number;
                }
            }

            Rows = rows;
        }

        private IEnumerable<Cell> ReadCells(S.Row row)
        {
            var cells = new List<Cell>();
            int previousColumn = 0;
            foreach (S.Cell cell in row.Elements<S.Cell>())
            {
                int column = Cell.ColumnOf(cell.CellReference?.Value) ?? previousColumn + 1;
                previousColumn = column;
                string value = Cell.ValueOf(cell, _sharedStrings);
                if (!string.IsNullOrEmpty(value))
                {
                    cells.Add(new Cell(column, value));
                }
            }

            // A row without any value has no cells at all, as the callers expect (they test for null).
            return cells.Count == 0 ? null : cells.OrderBy(c => c.ColumnNumber).ToArray();
        }
    }
}
