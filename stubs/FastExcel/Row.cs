// Stand-in for FastExcel: only the members PelnoDor calls, reading .xlsx through DocumentFormat.OpenXml.
using System.Collections.Generic;

namespace FastExcel
{
    /// <summary>A row of a worksheet.</summary>
    public class Row
    {
        internal Row(int rowNumber, IEnumerable<Cell> cells)
        {
            RowNumber = rowNumber;
            Cells = cells;
        }

        /// <summary>The row's number in the sheet, 1 for the first row.</summary>
        public int RowNumber { get; }

        /// <summary>The cells that hold a value, in column order; null when the row holds none.</summary>
        public IEnumerable<Cell> Cells { get; }
    }
}
