/*
 * Writes small tables of the six quantities A, B, Cd, Ghi, Jkl and Mno to temporary text and
 * spreadsheet files. It then checks what FileParserROA reads from them: per-column maxima and
 * means, whether averaging is possible, and the refusal of malformed files. The text file puts Mno
 * first and the spreadsheet puts it last, so the parser is expected to find each column by its
 * header.
 */
using System;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PelnoDor.Models;
using Xunit;

namespace PelnoDor.Tests
{
    public class RoaFileParserTests
    {
        private static string TempFile(string extension)
        {
            // A new GUID in each name keeps the files of different tests and runs apart.
            return Path.Combine(Path.GetTempPath(), "roa-" + Guid.NewGuid() + extension);
        }

        [Fact]
        public void TxtTableGivesMaximaAndMeansOfItsRecords()
        {
            string path = TempFile(".txt");
            // Two tab-separated records; A and Cd use decimal commas while B uses dots, and both
            // forms are expected to parse. Worked: max A is 0.003, mean Cd is (0.05 + 0.07) / 2 =
            // 0.06, max Jkl is 4, and mean Mno is (30 + 50) / 2 = 40.
            File.WriteAllText(path, "Mno\tA\tB\tCd\tGhi\tJkl\n30\t0,001\t0.1\t0,05\t1\t2\n50\t0,003\t0.3\t0,07\t3\t4\n");

            var parser = new FileParserROA(path);

            Assert.True(parser.IsPossibleAverage);
            Assert.Equal(0.003, parser.GetMaxAValue);
            Assert.Equal(0.3, parser.GetMaxBValue);
            // Compared to ten decimal places because the binary floating-point mean of 0.05 and
            // 0.07 need not be exactly 0.06.
            Assert.Equal(0.06, parser.GetMeanCdValue, 10);
            Assert.Equal(4, parser.GetMaxJklValue);
            Assert.Equal(40, parser.GetMeanMnoValue);
        }

        [Fact]
        public void XlsxTableWithOneRecordIsRead()
        {
            string path = TempFile(".xlsx");
            // Disposing the document at the end of the using block saves it to disk before the
            // parser opens the path.
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = doc.AddWorkbookPart();
                WorksheetPart ws = wb.AddNewPart<WorksheetPart>();
                ws.Worksheet = new Worksheet(new SheetData(Row("A", "B", "Cd", "Ghi", "Jkl", "Mno"), Row(0.002, 0.5, 0.08, 12, 6, 120)));
                wb.Workbook = new Workbook(new Sheets(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "Misure" }));
            }

            var parser = new FileParserROA(path);

            // With a single record, averaging is reported as not possible, unlike the two-record
            // file; the mean of Ghi is then that record's 12.
            Assert.False(parser.IsPossibleAverage);
            Assert.Equal(0.002, parser.GetMaxAValue);
            Assert.Equal(12, parser.GetMeanGhiValue);
            Assert.Equal(120, parser.GetMaxMnoValue);
        }

        /// <summary>
        /// The three cases are a missing Mno column, a Cd value that is not a number, and a header
        /// with no records below it.
        /// </summary>
        [Theory]
        [InlineData("A\tB\tCd\tGhi\tJkl\n1\t2\t3\t4\t5\n")]
        [InlineData("A\tB\tCd\tGhi\tJkl\tMno\n1\t2\tn.d.\t4\t5\t6\n")]
        [InlineData("A\tB\tCd\tGhi\tJkl\tMno\n")]
        public void FileThatIsNotATableOfTheSixQuantitiesIsRefused(string text)
        {
            string path = TempFile(".txt");
            File.WriteAllText(path, text);

            Assert.Throws<ApplicationException>(() => new FileParserROA(path));
        }

        private static Row Row(params object[] values)
        {
            var row = new Row();
            foreach (object v in values)
                row.Append(v is string s
                    ? new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(s)) }
                    : new Cell { CellValue = new CellValue(Convert.ToDouble(v)) });
            return row;
        }
    }
}
