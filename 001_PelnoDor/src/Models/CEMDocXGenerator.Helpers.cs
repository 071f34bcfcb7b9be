/*
 * Helpers for the partial generator class. The static and picture helpers forward their arguments
 * unchanged to DocXGenerator. The others clear or set row borders, format numbers, and embed
 * device calibration attachments as images. The attachment method reads the class's _devicesList.
 * It inserts its output before a caller-supplied paragraph, so that paragraph marks where the
 * attachments go.
 */
using Novacode;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PelnoDor.Models
{
    internal partial class CEMDocXGenerator
    {
        private bool useDistance;
        private bool warningThresholdHighlight;
        private string _planimetryImagePath;

        internal static void SetCellProperties(Cell cell, string text, float fontsize, string color, string backgroundColor, bool isBold, int[] margin, string horizontalAlignment, bool underlined = false, bool italic = false) => DocXGenerator.SetCellProperties(cell, text, fontsize, color, backgroundColor, isBold, margin, horizontalAlignment, underlined, italic);
        internal static void MergeAndFormatCells(Row r, int from, int to) => DocXGenerator.MergeAndFormatCells(r, from, to);
        private Picture PicFromFile(string path, DocX document) => DocXGenerator.PicFromFile(path, document);
        private Picture PicFromFile2(string path, DocX document, double maxWidthInches) => DocXGenerator.PicFromFile2(path, document, maxWidthInches);
        private int CalculateDifferenceBetweenTwoString(string s1, string s2) => DocXGenerator.CalculateDifferenceBetweenTwoString(s1, s2);

        //Rimuove i bordi di tutte le celle della riga
        private void ReformatBorders(Row row, Border border)
        {
            // The same Border object is applied to all four sides of each cell in the row.
            foreach (Cell cell in row.Cells)
            {
                cell.SetBorder(TableCellBorderType.Top, border);
                cell.SetBorder(TableCellBorderType.Bottom, border);
                cell.SetBorder(TableCellBorderType.Left, border);
                cell.SetBorder(TableCellBorderType.Right, border);
            }
        }

        //I valori interi sono riportati senza decimali
        private string FormatNotDecimalValues(double value)
        {
            // Prints at most three decimals and no trailing zeros. For example, 3.0 gives "3",
            // 2.50 gives "2.5", and 1.23456 rounds to "1.235". The decimal separator follows the
            // current culture.
            return value.ToString("0.###");
        }

        //Inserisce come immagini i certificati di taratura degli strumenti utilizzati da allegare (jpg o pdf pagina per pagina)
        private void InsertDevicesAttachments(DocX doc, Paragraph par)
        {
            // Only devices flagged ToAttach are embedded.
            foreach (Device device in _devicesList.Where(d => d.ToAttach))
            {
                List<byte[]> pages = new List<byte[]>();
                // The extension comparison ignores case. Any other extension is read as a single
                // raw image file.
                if (Path.GetExtension(device.DocumentAttachedPath).ToLower() == ".pdf")
                {
                    byte[] pdf = File.ReadAllBytes(device.DocumentAttachedPath);
                    for (int i = 0; i < PDFtoImage.Conversion.GetPageCount(pdf); i++)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Renders page i to PNG in memory. Each page becomes one entry in
                            // pages.
                            PDFtoImage.Conversion.SavePng(ms, pdf, null, i);
                            pages.Add(ms.ToArray());
                        }
                    }
                }
                else
                {
                    pages.Add(File.ReadAllBytes(device.DocumentAttachedPath));
                }
                foreach (byte[] page in pages)
                {
                    Picture pic = doc.AddImage(new MemoryStream(page)).CreatePicture();
                    // Height is set first because it uses the original width. For example,
                    // 1200x1600 becomes 600x800. Integer arithmetic truncates any fraction.
                    pic.Height = pic.Height * 600 / pic.Width;
                    pic.Width = 600;
                    // Each page goes in a new paragraph before par, followed by a page break. This
                    // keeps pages in their original order, ahead of par.
                    Paragraph p = par.InsertParagraphBeforeSelf("");
                    p.AppendPicture(pic).Alignment = Alignment.center;
                    p.InsertPageBreakAfterSelf();
                }
            }
        }
    }
}
