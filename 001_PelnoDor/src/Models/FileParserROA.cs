/*
 * Reads a spectroradiometer export into numeric records, one array per data row, holding the six
 * quantities in Quantities order whatever their column order in the file. The constructor loads
 * the rows as text from either format, finds each quantity's column from the header in the first
 * row, and parses every later row. Any failure along the way becomes a single
 * ApplicationException. The getters then return the maximum or the mean of one quantity over all
 * records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PelnoDor.Models
{
    /*
     * Lettura dei valori esportati dallo spettroradiometro (.txt o .xlsx): una riga di intestazione con le grandezze
     * A, B, Cd, Ghi, Jkl, Mno e una riga per ogni record
     */
    public class FileParserROA
    {
        /// <summary>
        /// This order fixes the record indexes read by the getters: A is r[0] and Mno is r[5].
        /// </summary>
        private static readonly string[] Quantities = { "A", "B", "Cd", "Ghi", "Jkl", "Mno" };
        private List<double[]> _records = new List<double[]>();

        public FileParserROA(string path)
        {
            try
            {
                // Only an extension of ".xlsx", in any letter case, is read as Excel; any other
                // extension is read as delimited text.
                List<string[]> rows = Path.GetExtension(path).ToLower() == ".xlsx" ? ReadXlsx(path) : ReadTxt(path);
                // Headers are matched trimmed and ignoring case. A missing header gives index -1,
                // so indexing a row fails and the file is reported as not valid.
                int[] columns = Quantities.Select(q => Array.FindIndex(rows[0], h => h.Trim().Equals(q, StringComparison.OrdinalIgnoreCase))).ToArray();
                foreach (string[] row in rows.Skip(1))
                    _records.Add(columns.Select(c => double.Parse(row[c].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray());
            }
            catch (Exception)
            {
                // An empty file (no rows[0]), a missing column and a non-numeric cell all end
                // here.
                throw new ApplicationException("Il file selezionato non è valido!");
            }
            // A header row with no data rows.
            if (!_records.Any()) throw new ApplicationException("Il file selezionato non contiene misure!");
        }

        /// <summary>
        /// An average is offered only when there are at least two records.
        /// </summary>
        public bool IsPossibleAverage { get { return _records.Count > 1; } }

        public double GetMaxAValue { get { return _records.Max(r => r[0]); } }
        public double GetMaxBValue { get { return _records.Max(r => r[1]); } }
        public double GetMaxCdValue { get { return _records.Max(r => r[2]); } }
        public double GetMaxGhiValue { get { return _records.Max(r => r[3]); } }
        public double GetMaxJklValue { get { return _records.Max(r => r[4]); } }
        public double GetMaxMnoValue { get { return _records.Max(r => r[5]); } }
        public double GetMeanAValue { get { return _records.Average(r => r[0]); } }
        public double GetMeanBValue { get { return _records.Average(r => r[1]); } }
        public double GetMeanCdValue { get { return _records.Average(r => r[2]); } }
        public double GetMeanGhiValue { get { return _records.Average(r => r[3]); } }
        public double GetMeanJklValue { get { return _records.Average(r => r[4]); } }
        public double GetMeanMnoValue { get { return _records.Average(r => r[5]); } }

        private List<string[]> ReadTxt(string path)
        {
            // Blank lines are dropped and fields are split on tabs or semicolons.
            return File.ReadAllLines(path).Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => l.Split('\t', ';')).ToList();
        }

        private List<string[]> ReadXlsx(string path)
        {
            using (FastExcel.FastExcel xls = new FastExcel.FastExcel(new FileInfo(path), true))
            {
                FastExcel.Worksheet worksheet = xls.Worksheets[0];
                worksheet.Read();
                // Only the first worksheet is read; rows with null Cells are skipped and each cell
                // value is turned into text.
                return worksheet.Rows.Where(r => r.Cells != null).Select(r => r.Cells.Select(c => c.Value.ToString()).ToArray()).ToList();
            }
        }
    }
}
