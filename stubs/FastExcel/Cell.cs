// Stand-in for FastExcel: only the members PelnoDor calls, reading .xlsx through DocumentFormat.OpenXml.
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace FastExcel
{
    /// <summary>A cell that holds a value.</summary>
    public class Cell
    {
        internal Cell(int columnNumber, string value)
        {
            ColumnNumber = columnNumber;
            Value = value;
        }

        /// <summary>
        /// The cell's text: shared and inline strings resolved, anything else (numbers among them)
        /// as the file stores it, so in invariant culture.
        /// </summary>
        public object Value { get; }

        internal int ColumnNumber { get; }

        internal static string ValueOf(S.Cell cell, string[] sharedStrings)
        {
            S.CellValues type = cell.DataType?.Value ?? S.CellValues.Number;
            if (type == S.CellValues.InlineString)
            {
                return cell.InlineString == null ? null : TextOf(cell.InlineString);
            }

            string raw = cell.CellValue?.Text;
            if (type == S.CellValues.SharedString)
            {
                return int.TryParse(raw, out int index) && index >= 0 && index < sharedStrings.Length
                    ? sharedStrings[index]
                    : null;
            }

            return raw;
        }

        /// <summary>The text of a string item: its own text, or its runs' texts; phonetic hints left out.</summary>
        internal static string TextOf(OpenXmlElement item)
        {
            var text = new StringBuilder();
            foreach (OpenXmlElement child in item.ChildElements)
            {
                if (child is S.Text t)
                {
                    text.Append(t.Text);
                }
                else if (child is S.Run run)
                {
                    foreach (S.Text runText in run.Elements<S.Text>())
                    {
                        text.Append(runText.Text);
                    }
                }
            }

            return text.ToString();
        }

        /// <summary>The column number (A = 1) of a reference like "AB12", or null if there is none.</summary>
        internal static int? ColumnOf(string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }

            int column = 0;
            foreach (char c in reference.TakeWhile(char.IsLetter))
            {
                column = column * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            }

            return column == 0 ? (int?)null : column;
        }
    }
}
