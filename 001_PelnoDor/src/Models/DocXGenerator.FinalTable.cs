using System.Collections.Generic;
using System.Drawing;
using Novacode;
using PelnoDor.DAL;
using System.Linq;

namespace PelnoDor.Models
{
    internal partial class DocXGenerator
    {
        private void InsertFinalTable(DocX document, System.Collections.ObjectModel.ObservableCollection<MeasurePointROA> list)
        {
            bool found = false;
            Paragraph pStart = document.Paragraphs.Last();
            int exceededPoints;
            foreach (Paragraph paragraph in document.Paragraphs)
            {
                if (paragraph.Text.Contains("FinalTable"))
                {
                    conclusionsToAdd = false;
                    found = true;
                    pStart = paragraph;
                }
            }

            if (!found)
            {
                return;
            }

            exceededPoints = 0;

            foreach (MeasurePointROA mp in list)
            {
                if (mp.DescList.Any(x => x.List.Any(y => !y.Outcome && !y.CountsValue)))
                {
                    exceededPoints++;
                }
            }

            if (exceededPoints > 0)
            {
                Paragraph par = pStart.InsertParagraphBeforeSelf(string.Empty);
                par.Append("Considerato che i valori limite di esposizione alle radiazioni ottiche dipendono dalla durata di ogni singola esposizione, è possibile stabilire per ognuna un tempo limite che consente di non superare il rispettivo limite. Si riportano di seguito tali tempi considerando il tempo più restrittivo per ogni punto per il quale è stato riscontrato un superamento insieme al grado di protezione del dpi corretto da adottare. Si riportano inoltre gli adeguamenti necessari, qualora non siano già disponibili e conformi i DPI:\n");
                par.Font(arialFont);
                par.FontSize(11);

                Table legendTable = document.AddTable(1, 2);
                legendTable.SetColumnWidth(0, 2300f);
                legendTable.SetColumnWidth(1, 2300f);
                legendTable.Alignment = Alignment.both;
                legendTable.Design = TableDesign.TableGrid;
                legendTable.Rows[0].Cells[0].Paragraphs.First().Append("✔ Nessuna ulteriore misura da applicare").Bold().Color(Color.Green);
                legendTable.Rows[0].Cells[0].Paragraphs.First().Font(symbolFont);
                legendTable.Rows[0].Cells[0].Paragraphs.First().FontSize(9);
                legendTable.Rows[0].Cells[0].Paragraphs.Last().Alignment = Alignment.left;
                legendTable.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                legendTable.Rows[0].Cells[1].Paragraphs.First().Append("✘ Misure attuali non sufficienti o da implementare").Bold().Color(Color.Red);
                legendTable.Rows[0].Cells[1].Paragraphs.First().Font(symbolFont);
                legendTable.Rows[0].Cells[1].Paragraphs.First().FontSize(9);
                legendTable.Rows[0].Cells[1].Paragraphs.Last().Alignment = Alignment.left;
                legendTable.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                // Hide Table Border
                legendTable.Rows[0].Cells[0].SetBorder(TableCellBorderType.Left, blank);
                legendTable.Rows[0].Cells[0].SetBorder(TableCellBorderType.Top, blank);
                legendTable.Rows[0].Cells[0].SetBorder(TableCellBorderType.Right, blank);
                legendTable.Rows[0].Cells[0].SetBorder(TableCellBorderType.Bottom, blank);
                legendTable.Rows[0].Cells[1].SetBorder(TableCellBorderType.Left, blank);
                legendTable.Rows[0].Cells[1].SetBorder(TableCellBorderType.Top, blank);
                legendTable.Rows[0].Cells[1].SetBorder(TableCellBorderType.Right, blank);
                legendTable.Rows[0].Cells[1].SetBorder(TableCellBorderType.Bottom, blank);

                legendTable.Alignment = Alignment.center;
                pStart.InsertTableBeforeSelf(legendTable).AutoFit = AutoFit.Window;
                pStart.InsertParagraphBeforeSelf(string.Empty);
                par.Font(arialFont);
                par.FontSize(11);

                Table timesTable = document.AddTable(exceededPoints + 1, 6);
                timesTable.SetColumnWidth(0, 1250f);
                timesTable.SetColumnWidth(1, 760f);
                timesTable.SetColumnWidth(2, 800f);
                timesTable.SetColumnWidth(3, 800f);
                timesTable.SetColumnWidth(4, 1270f);
                timesTable.SetColumnWidth(5, 400f);
                timesTable.Alignment = Alignment.both;
                timesTable.Design = TableDesign.TableGrid;
                timesTable.Rows[0].Cells[0].Paragraphs.First().Append("DESCRIZIONE PUNTO\nRif.Tabelle Dettagliate").Bold();
                timesTable.Rows[0].Cells[0].Paragraphs.First().Font(arialFont);
                timesTable.Rows[0].Cells[0].Paragraphs.First().FontSize(10);
                timesTable.Rows[0].Cells[0].Paragraphs.Last().Alignment = Alignment.center;
                timesTable.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                timesTable.Rows[0].Cells[1].Paragraphs.First().Append("Punti con superamento del limite").Bold();
                timesTable.Rows[0].Cells[1].Paragraphs.First().Font(arialFont);
                timesTable.Rows[0].Cells[1].Paragraphs.First().FontSize(10);
                timesTable.Rows[0].Cells[1].Paragraphs.Last().Alignment = Alignment.center;
                timesTable.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                timesTable.Rows[0].Cells[2].Paragraphs.First().Append("Tempo Max di esposizione\nSENZA DPI").Bold();
                timesTable.Rows[0].Cells[2].Paragraphs.First().Font(arialFont);
                timesTable.Rows[0].Cells[2].Paragraphs.First().FontSize(10);
                timesTable.Rows[0].Cells[2].Paragraphs.Last().Alignment = Alignment.center;
                timesTable.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                timesTable.Rows[0].Cells[3].Paragraphs.First().Append("GRADO DI PROTEZIONE DPI/DPC").Bold();
                timesTable.Rows[0].Cells[3].Paragraphs.First().Font(arialFont);
                timesTable.Rows[0].Cells[3].Paragraphs.First().FontSize(10);
                timesTable.Rows[0].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                timesTable.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                timesTable.Rows[0].Cells[4].Paragraphs.First().Append("NOTE RELATIVE AL PUNTO DI MISURA RILEVATO SUL CAMPO").Bold();
                timesTable.Rows[0].Cells[4].Paragraphs.First().Font(arialFont);
                timesTable.Rows[0].Cells[4].Paragraphs.First().FontSize(10);
                timesTable.Rows[0].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                timesTable.Rows[0].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                timesTable.Rows[0].Cells[5].Paragraphs.First().Append("Esito").Bold();
                timesTable.Rows[0].Cells[5].Paragraphs.First().Font(arialFont);
                timesTable.Rows[0].Cells[5].Paragraphs.First().FontSize(10);
                timesTable.Rows[0].Cells[5].Paragraphs.Last().Alignment = Alignment.center;
                timesTable.Rows[0].Cells[5].VerticalAlignment = VerticalAlignment.Center;

                int i = 0;
                exceededPoints = 0;
                foreach (MeasurePointROA mp in list)
                {
                    i++;
                    if (mp.DescList.Any(x => x.List.Any(y => !y.Outcome && !y.CountsValue)))
                    {
                        exceededPoints++;
                        int j = 0;
                        string pointTitle = string.Empty;
                        string desc = string.Empty;
                        string pointNumbers = string.Empty;
                        string tMax = string.Empty;
                        foreach (MeasureDescriptor md in mp.DescList)
                        {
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
                                    pointTitle = "Punto di misura " + i + "\n";
                                }
                                if (string.IsNullOrEmpty(desc))
                                {
                                    desc = mp.Place + "\n" + mp.Type + "\n" + mp.BrandModel + " (" + md.Description + ")";
                                }
                                pointNumbers += (string.IsNullOrEmpty(pointNumbers) ? "Pt " : ",") + string.Join(",", exceededTimeLimits.Keys.ToArray());
                                if (string.IsNullOrEmpty(tMax))
                                {
                                    tMax = GetMinValueFromTimeStrings(exceededTimeLimits.Values.ToArray());
                                }
                                else
                                {
                                    tMax = GetMinValueFromTimeStrings(new string[] { tMax, GetMinValueFromTimeStrings(exceededTimeLimits.Values.ToArray()) });
                                }
                            }
                        }
                        timesTable.Rows[exceededPoints].Cells[0].Paragraphs.First().Append(pointTitle).Bold();
                        timesTable.Rows[exceededPoints].Cells[0].Paragraphs.First().Append(desc);
                        timesTable.Rows[exceededPoints].Cells[0].Paragraphs.First().Font(arialFont);
                        timesTable.Rows[exceededPoints].Cells[0].Paragraphs.First().FontSize(9);
                        timesTable.Rows[exceededPoints].Cells[0].Paragraphs.Last().Alignment = Alignment.center;
                        timesTable.Rows[exceededPoints].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                        timesTable.Rows[exceededPoints].Cells[1].Paragraphs.First().Append(pointNumbers).Bold();
                        timesTable.Rows[exceededPoints].Cells[1].Paragraphs.First().Font(arialFont);
                        timesTable.Rows[exceededPoints].Cells[1].Paragraphs.First().FontSize(9);
                        timesTable.Rows[exceededPoints].Cells[1].Paragraphs.Last().Alignment = Alignment.center;
                        timesTable.Rows[exceededPoints].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                        timesTable.Rows[exceededPoints].Cells[2].Paragraphs.First().Append(tMax);
                        timesTable.Rows[exceededPoints].Cells[2].Paragraphs.First().Font(arialFont);
                        timesTable.Rows[exceededPoints].Cells[2].Paragraphs.First().FontSize(9);
                        timesTable.Rows[exceededPoints].Cells[2].Paragraphs.Last().Alignment = Alignment.center;
                        timesTable.Rows[exceededPoints].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                    }
                }
                timesTable.Rows[0].TableHeader = true;
                timesTable.Alignment = Alignment.center;
                pStart.InsertTableBeforeSelf(timesTable).AutoFit = AutoFit.Window;
                Paragraph endParagraph = pStart.InsertParagraphBeforeSelf(string.Empty);
                endParagraph.Font(arialFont);
                endParagraph.FontSize(10);
            }
            document.ReplaceText("FinalTable", "");
        }
    }
}
