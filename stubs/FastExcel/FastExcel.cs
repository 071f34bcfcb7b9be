// Stand-in for FastExcel: only the members PelnoDor calls, reading .xlsx through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace FastExcel
{
    /// <summary>
    /// An open .xlsx workbook. Only reading is stood in for: the file is always opened read-only,
    /// and shared with other programs that may have it open.
    /// </summary>
    public class FastExcel : IDisposable
    {
        private readonly FileStream _stream;
        private readonly SpreadsheetDocument _document;

        public FastExcel(FileInfo excelFile, bool readOnly)
        {
            if (excelFile == null)
            {
                throw new ArgumentNullException(nameof(excelFile));
            }

            _stream = new FileStream(excelFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                _document = SpreadsheetDocument.Open(_stream, false);
                WorkbookPart workbookPart = _document.WorkbookPart
                    ?? throw new InvalidDataException("The file has no workbook: " + excelFile.FullName);

                string[] sharedStrings = ReadSharedStrings(workbookPart);
                var worksheets = new List<Worksheet>();
                IEnumerable<S.Sheet> sheets = workbookPart.Workbook?.Sheets?.Elements<S.Sheet>() ?? Enumerable.Empty<S.Sheet>();
                foreach (S.Sheet sheet in sheets)
                {
                    string id = sheet.Id?.Value;
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Chart sheets have no rows: only worksheets are listed.
                    if (workbookPart.GetPartById(id) is WorksheetPart part)
                    {
                        worksheets.Add(new Worksheet(part, sharedStrings));
                    }
                }

                Worksheets = worksheets.ToArray();
            }
            catch
            {
                _document?.Dispose();
                _stream.Dispose();
                throw;
            }
        }

        /// <summary>The workbook's worksheets, in the workbook's order.</summary>
        public Worksheet[] Worksheets { get; }

        public void Dispose()
        {
            _document.Dispose();
            _stream.Dispose();
        }

        private static string[] ReadSharedStrings(WorkbookPart workbookPart)
        {
            S.SharedStringTable table = workbookPart.SharedStringTablePart?.SharedStringTable;
            if (table == null)
            {
                return new string[0];
            }

            return table.Elements<S.SharedStringItem>().Select(Cell.TextOf).ToArray();
        }
    }
}
