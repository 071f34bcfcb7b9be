/*
 * Fills a report placeholder paragraph with a summary of the measurement points whose limits were
 * exceeded. InsertFinalTable finds the paragraph containing "FinalTable" and counts the points
 * that have at least one failing measure. If there are any, it inserts the following before that
 * paragraph: an intro text, a two-cell colour legend with hidden borders, and a six-column table
 * with one row per such point. The placeholder text is then removed. It shares fields from the
 * rest of DocXGenerator: arialFont, symbolFont, blank and conclusionsToAdd.
 */
using System.Collections.Generic;
using System.Drawing;
using Novacode;
using PelnoDor.DAL;
using System.Linq;

namespace PelnoDor.Models
{
    internal partial class DocXGenerator
    {
        /// <summary>
        /// Every insert below goes directly before the placeholder paragraph, so the pieces end up
        /// in the document in the order they are inserted.
        /// </summary>
        private void InsertFinalTable(DocX document, System.Collections.ObjectModel.ObservableCollection<MeasurePointROA> list)
        {
            bool found = false;
            // This starting value is never used: either a match replaces it or the method returns
            // early.
            Paragraph pStart = document.Paragraphs.Last();
            int exceededPoints;
            // The loop does not stop at the first match, so if "FinalTable" appears more than
            // once, the last matching paragraph becomes the anchor.
            foreach (Paragraph paragraph in document.Paragraphs)
            {
                if (paragraph.Text.Contains("FinalTable"))
                {
                    // A present placeholder clears conclusionsToAdd, even when no point turns out
                    // to have exceeded a limit.
                    conclusionsToAdd = false;
                    found = true;
                    pStart = paragraph;
                }
            }

            if (!found)
            {
                // Without a placeholder nothing is inserted, and the ReplaceText at the end is
                // skipped as well.
                return;
            }

            exceededPoints = 0;

            // This count sets the number of rows in t2, so its test must stay identical to the one
            // in the filling loop; otherwise row indexes would not match the table size.
            foreach (MeasurePointROA mp in list)
            {
                // A measure counts as exceeded when Outcome is false and CountsValue is also
                // false; a single such measure in any descriptor marks the whole point.
                if (mp.DescList.Any(x => x.List.Any(y => !y.Outcome && !y.CountsValue)))
                {
                    exceededPoints++;
                }
            }

            if (exceededPoints > 0)
            {
                // The intro paragraph explains exposure time limits and the required protection
                // grade, and is set in 11pt Arial.
                Paragraph par = pStart.InsertParagraphBeforeSelf(string.Empty);
                par.Append("Considerato che i valori limite di esposizione alle radiazioni ottiche dipendono dalla durata di ogni singola esposizione, è possibile stabilire per ognuna un tempo limite che consente di non superare il rispettivo limite. Si riportano di seguito tali tempi considerando il tempo più restrittivo per ogni punto per il quale è stato riscontrato un superamento insieme al grado di protezione del dpi corretto da adottare. Si riportano inoltre gli adeguamenti necessari, qualora non siano già disponibili e conformi i DPI:\n");
                par.Font(arialFont);
                par.FontSize(11);

                // The one-row legend pairs a green tick text with a red cross text, uses
                // symbolFont so the glyphs render, and has all eight cell borders blanked so it
                // appears as free-standing text.
                Table t = document.AddTable(1, 2);
                t.SetColumnWidth(0, 2300f);
                t.SetColumnWidth(1, 2300f);
                t.Alignment = Alignment.both;
                t.Design = TableDesign.TableGrid;
                t.Rows[0].Cells[0].Paragraphs.First().Append("✔ Nessuna ulteriore misura da applicare").Bold().Color(Color.Green);
                t.Rows[0].Cells[0].Paragraphs.First().Font(symbolFont);
                t.Rows[0].Cells[0].Paragraphs.First().FontSize(9);
                t.Rows[0].Cells[0].Paragraphs.Last().Alignment = Alignment.left;
                t.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                t.Rows[0].Cells[1].Paragraphs.First().Append("✘ Misure attuali non sufficienti o da implementare").Bold().Color(Color.Red);
                t.Rows[0].Cells[1].Paragraphs.First().Font(symbolFont);
                t.Rows[0].Cells[1].Paragraphs.First().FontSize(9);
                t.Rows[0].Cells[1].Paragraphs.Last().Alignment = Alignment.left;
                t.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                // Hide Table Border
                t.Rows[0].Cells[0].SetBorder(TableCellBorderType.Left, blank);
                t.Rows[0].Cells[0].SetBorder(TableCellBorderType.Top, blank);
                t.Rows[0].Cells[0].SetBorder(TableCellBorderType.Right, blank);
                t.Rows[0].Cells[0].SetBorder(TableCellBorderType.Bottom, blank);
                t.Rows[0].Cells[1].SetBorder(TableCellBorderType.Left, blank);
                t.Rows[0].Cells[1].SetBorder(TableCellBorderType.Top, blank);
                t.Rows[0].Cells[1].SetBorder(TableCellBorderType.Right, blank);
                t.Rows[0].Cells[1].SetBorder(TableCellBorderType.Bottom, blank);

                t.Alignment = Alignment.center;
                // AutoFit.Window stretches the table to the page width; the column widths above
                // only act as starting proportions.
                pStart.InsertTableBeforeSelf(t).AutoFit = AutoFit.Window;
                // This empty paragraph keeps the legend and the main table from touching.
                par = pStart.InsertParagraphBeforeSelf(string.Empty);
                par.Font(arialFont);
                par.FontSize(11);

                // Row 0 is the header, and rows 1..exceededPoints hold one row per point that
                // passed the test above.
                Table t2 = document.AddTable(exceededPoints + 1, 6);
                t2.SetColumnWidth(0, 1250f);
                t2.SetColumnWidth(1, 760f);
                t2.SetColumnWidth(2, 800f);
                t2.SetColumnWidth(3, 800f);
                t2.SetColumnWidth(4, 1270f);
                t2.SetColumnWidth(5, 400f);
                t2.Alignment = Alignment.both;
                t2.Design = TableDesign.TableGrid;
                t2.Rows[0].Cells[0].Paragraphs.First().Append("DESCRIZIONE PUNTO\nRif.Tabelle Dettagliate").Bold();
                t2.Rows[0].Cells[0].Paragraphs.First().Font(arialFont);
                t2.Rows[0].Cells[0].Paragraphs.First().FontSize(10);
                t2.Rows[0].Cells[0].Paragraphs.Last().Alignment = Alignment.center;
                t2.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                t2.Rows[0].Cells[1].Paragraphs.First().Append("Punti con superamento del limite").Bold();
                t2.Rows[0].Cells[1].Paragraphs.First().Font(arialFont);
                t2.Rows[0].Cells[1].Paragraphs.First().FontSize(10);
                t2.Rows[0].Cells[1].Paragraphs.Last().Alignment = Alignment.center;
                t2.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                t2.Rows[0].Cells[2].Paragraphs.First().Append("Tempo Max di esposizione\nSENZA DPI").Bold();
                t2.Rows[0].Cells[2].Paragraphs.First().Font(arialFont);
                t2.Rows[0].Cells[2].Paragraphs.First().FontSize(10);
                t2.Rows[0].Cells[2].Paragraphs.Last().Alignment = Alignment.center;
                t2.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                t2.Rows[0].Cells[3].Paragraphs.First().Append("GRADO DI PROTEZIONE DPI/DPC").Bold();
                t2.Rows[0].Cells[3].Paragraphs.First().Font(arialFont);
                t2.Rows[0].Cells[3].Paragraphs.First().FontSize(10);
                t2.Rows[0].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                t2.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                t2.Rows[0].Cells[4].Paragraphs.First().Append("NOTE RELATIVE AL PUNTO DI MISURA RILEVATO SUL CAMPO").Bold();
                t2.Rows[0].Cells[4].Paragraphs.First().Font(arialFont);
                t2.Rows[0].Cells[4].Paragraphs.First().FontSize(10);
                t2.Rows[0].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                t2.Rows[0].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                t2.Rows[0].Cells[5].Paragraphs.First().Append("Esito").Bold();
                t2.Rows[0].Cells[5].Paragraphs.First().Font(arialFont);
                t2.Rows[0].Cells[5].Paragraphs.First().FontSize(10);
                t2.Rows[0].Cells[5].Paragraphs.Last().Alignment = Alignment.center;
                t2.Rows[0].Cells[5].VerticalAlignment = VerticalAlignment.Center;

                // exceededPoints is reused as the row index for the fill. It is reset here and
                // incremented before each write, so the first exceeding point fills row 1.
                int i = 0;
                exceededPoints = 0;
                foreach (MeasurePointROA mp in list)
                {
                    // i is incremented for every point, exceeding or not, so the title shows the
                    // point's position in the full list. For example, the third point gives "Punto
                    // di misura 3" even if it fills row 1.
                    i++;
                    if (mp.DescList.Any(x => x.List.Any(y => !y.Outcome && !y.CountsValue)))
                    {
                        exceededPoints++;
                        // j runs across all descriptors of a point and is not reset per
                        // descriptor. Measure numbers therefore continue from one descriptor to
                        // the next.
                        int j = 0;
                        string pointTitle = string.Empty;
                        string desc = string.Empty;
                        string pointNumbers = string.Empty;
                        string tMax = string.Empty;
                        foreach (MeasureDescriptor md in mp.DescList)
                        {
                            // Because j only grows, keys within each dictionary are distinct, and
                            // Add cannot hit a duplicate.
                            Dictionary<int, string> exceededTimeLimits = new Dictionary<int, string>();
                            foreach (Measure m in md.List)
                            {
                                j++;
                                if (!m.Outcome && !m.CountsValue)
                                {
                                    exceededTimeLimits.Add(j, m.TimeLimit);
                                }
                            }
                            if (exceededTimeLimits.Any())
                            {
                                if (string.IsNullOrEmpty(pointTitle))
                                {
                                    // The title and description come from the first descriptor
                                    // that has an exceeded measure; later ones leave them
                                    // untouched.
                                    pointTitle = "Punto di misura " + i + "\n";
                                }
                                if (string.IsNullOrEmpty(desc))
                                {
                                    // The description joins place, type and brand/model on
                                    // separate lines, plus the first exceeding descriptor's
                                    // Description in brackets.
                                    desc = mp.Place + "\n" + mp.Type + "\n" + mp.BrandModel + " (" + md.Description + ")";
                                }
                                // Example: descriptor A has measures 1 (ok) and 2 (exceeded), and
                                // descriptor B has measure 3 (exceeded). A gives "Pt 2", then B
                                // appends ",3" to give "Pt 2,3".
                                pointNumbers += (string.IsNullOrEmpty(pointNumbers) ? "Pt " : ",") + string.Join(",", exceededTimeLimits.Keys.ToArray());
                                if (string.IsNullOrEmpty(tMax))
                                {
                                    // The first descriptor with exceeded measures seeds tMax from
                                    // its own time limits.
                                    tMax = GetMinValueFromTimeStrings(exceededTimeLimits.Values.ToArray());
                                }
                                else
                                {
                                    // Later descriptors reduce their own limits the same way, then
                                    // combine that result with the running tMax through
                                    // GetMinValueFromTimeStrings.
                                    tMax = GetMinValueFromTimeStrings(new string[] { tMax, GetMinValueFromTimeStrings(exceededTimeLimits.Values.ToArray()) });
                                }
                            }
                        }
                        // Only columns 0 to 2 are written; the protection, notes and outcome cells
                        // keep just their header text and stay empty in data rows.
                        t2.Rows[exceededPoints].Cells[0].Paragraphs.First().Append(pointTitle).Bold();
                        t2.Rows[exceededPoints].Cells[0].Paragraphs.First().Append(desc);
                        t2.Rows[exceededPoints].Cells[0].Paragraphs.First().Font(arialFont);
                        t2.Rows[exceededPoints].Cells[0].Paragraphs.First().FontSize(9);
                        t2.Rows[exceededPoints].Cells[0].Paragraphs.Last().Alignment = Alignment.center;
                        t2.Rows[exceededPoints].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                        t2.Rows[exceededPoints].Cells[1].Paragraphs.First().Append(pointNumbers).Bold();
                        t2.Rows[exceededPoints].Cells[1].Paragraphs.First().Font(arialFont);
                        t2.Rows[exceededPoints].Cells[1].Paragraphs.First().FontSize(9);
                        t2.Rows[exceededPoints].Cells[1].Paragraphs.Last().Alignment = Alignment.center;
                        t2.Rows[exceededPoints].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                        t2.Rows[exceededPoints].Cells[2].Paragraphs.First().Append(tMax);
                        t2.Rows[exceededPoints].Cells[2].Paragraphs.First().Font(arialFont);
                        t2.Rows[exceededPoints].Cells[2].Paragraphs.First().FontSize(9);
                        t2.Rows[exceededPoints].Cells[2].Paragraphs.Last().Alignment = Alignment.center;
                        t2.Rows[exceededPoints].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                    }
                }
                // Marking row 0 as a table header lets Word repeat it at the top of each page when
                // the table spans pages.
                t2.Rows[0].TableHeader = true;
                t2.Alignment = Alignment.center;
                pStart.InsertTableBeforeSelf(t2).AutoFit = AutoFit.Window;
                // The trailing empty paragraph separates the table from the text that follows the
                // placeholder.
                Paragraph endParagraph = pStart.InsertParagraphBeforeSelf(string.Empty);
                endParagraph.Font(arialFont);
                endParagraph.FontSize(10);
            }
            // ReplaceText runs over the whole document, so it also blanks "FinalTable" anywhere
            // else it appears. The anchor paragraph itself is kept, left empty.
            document.ReplaceText("FinalTable", "");
        }
    }
}
