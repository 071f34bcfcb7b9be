/*
 * Fills a Word document's placeholders with tables of measuring instruments. SetDevices collects
 * the devices marked ToUse from a new DevicesViewModel into the shared field _devicesList, then
 * scans the document's paragraphs for the markers "DevicesTable" and "ToleranceTable". After the
 * first marker it inserts a six-column table with two rows per device, for identification and
 * measuring ranges. After the second it inserts a table with four rows per device for tolerance
 * values, but only when some device has a tolerance other than "n.d."; otherwise the sentence that
 * introduces measurement uncertainty is deleted. The marker text is removed only after every table
 * is in place, because the paragraph scan finds insertion points by that text.
 */
using DocX = Novacode.DocX;
using System;
using System.Linq;
using PelnoDor.ViewModels;
using System.Text.RegularExpressions;
using Novacode;

namespace PelnoDor.Models
{
    internal partial class CEMDocXGenerator
    {

        /// <summary>
        /// Builds both instrument tables inside doc, using the class fields ff (font) and blank
        /// (border value) and appending to _devicesList. If no device is selected it throws
        /// System.Exception with a user-facing message before doc is changed at all.
        /// </summary>
        private void SetDevices(DocX doc)
        {
            // The device list comes from a newly constructed view model rather than a parameter,
            // so the tables reflect that view model's state when it is created here.
            DevicesViewModel devicesViewModel = new DevicesViewModel();
            // Stays false unless a ToleranceTable marker is found and some device has a given
            // tolerance. After the scan it decides whether the uncertainty sentence is removed.
            bool anyToleranceGiven = false;
            // Any already implies a non-empty list. An empty list and a list with no device marked
            // ToUse both reach the throw below.
            if (devicesViewModel.CEMDevicesList.Count > 0 && devicesViewModel.CEMDevicesList.Any(d => d.ToUse))
            {
                foreach (var device in devicesViewModel.CEMDevicesList)
                {
                    // Selected devices are appended in view-model order, and this order sets the
                    // row order of both tables.
                    if (device.ToUse) _devicesList.Add(device);
                }
            }
            else
                throw new System.Exception("Non sono stati selezionati gli strumenti usati per le misure. Inserire e selezionare gli strumenti tramite il comando \"Impostazioni - Strumenti utilizzati\".");

            // Devices table size is one header row plus two rows per device, so 3 devices give 1 +
            // 3*2 = 7 rows. r is later reused as the write cursor.
            int r = _devicesList.Count * 2 + 1;
            // Tolerance table size is one header row plus four rows per device, so 3 devices give
            // 1 + 3*4 = 13 rows. It is also reused later as a write cursor.
            int toleranceRow = _devicesList.Count * 4 + 1;
            // Markers are matched by substring, so the marker paragraph may hold other text too.
            // Each table is inserted after the whole paragraph.
            foreach (var par in doc.Paragraphs)
            {
                if (par.Text.Contains("DevicesTable"))
                {
                    // r must still hold the computed row count here, because the fill loop below
                    // overwrites it.
                    Novacode.Table t = doc.AddTable(r, 6);
                    // Six columns, labelled in the header row below: description, manufacturer,
                    // model, serial number, calibration date and next calibration date.
                    t.SetColumnWidth(0, 1250);
                    t.SetColumnWidth(1, 600);
                    t.SetColumnWidth(2, 600);
                    t.SetColumnWidth(3, 750);
                    t.SetColumnWidth(4, 800);
                    t.SetColumnWidth(5, 800);
                    // Marks row 0 as a table header row, which Word repeats at the top of each
                    // page when the table breaks across pages.
                    t.Rows[0].TableHeader = true;
                    // Overwritten with center once all rows are filled.
                    t.Alignment = Alignment.both;
                    t.Design = TableDesign.TableGrid;
                    t.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    t.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                    t.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                    t.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                    t.Rows[0].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                    t.Rows[0].Cells[5].VerticalAlignment = VerticalAlignment.Center;

                    // Each header label is appended to the cell's first paragraph, then set bold
                    // with font ff, size 9, centred.
                    t.Rows[0].Cells[0].Paragraphs.First().Append("Descrizione").Bold();
                    t.Rows[0].Cells[0].Paragraphs.First().Font(ff);
                    t.Rows[0].Cells[0].Paragraphs.First().FontSize(9);
                    t.Rows[0].Cells[0].Paragraphs.First().Alignment = Alignment.center;
                    t.Rows[0].Cells[1].Paragraphs.First().Append("Costruttore").Bold();
                    t.Rows[0].Cells[1].Paragraphs.First().Font(ff);
                    t.Rows[0].Cells[1].Paragraphs.First().FontSize(9);
                    t.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.center;
                    t.Rows[0].Cells[2].Paragraphs.First().Append("Modello").Bold();
                    t.Rows[0].Cells[2].Paragraphs.First().Font(ff);
                    t.Rows[0].Cells[2].Paragraphs.First().FontSize(9);
                    t.Rows[0].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                    t.Rows[0].Cells[3].Paragraphs.First().Append("Numero di serie").Bold();
                    t.Rows[0].Cells[3].Paragraphs.First().Font(ff);
                    t.Rows[0].Cells[3].Paragraphs.First().FontSize(9);
                    t.Rows[0].Cells[3].Paragraphs.First().Alignment = Alignment.center;
                    t.Rows[0].Cells[4].Paragraphs.First().Append("Data taratura").Bold();
                    t.Rows[0].Cells[4].Paragraphs.First().Font(ff);
                    t.Rows[0].Cells[4].Paragraphs.First().FontSize(9);
                    t.Rows[0].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                    t.Rows[0].Cells[5].Paragraphs.First().Append("Prossima taratura").Bold();
                    t.Rows[0].Cells[5].Paragraphs.First().Font(ff);
                    t.Rows[0].Cells[5].Paragraphs.First().FontSize(9);
                    t.Rows[0].Cells[5].Paragraphs.First().Alignment = Alignment.center;

                    // Device k (counting from 1) occupies rows 2k-1 and 2k, so the even indexes 2,
                    // 4, ... are the second row of each pair. These rows go through
                    // MergeAndFormatCells before any text is written. The cell indexes used to
                    // fill them later therefore address the row as MergeAndFormatCells leaves it.
                    for (int i = 2; i < r; i++)
                    {
                        if (i % 2 == 0)
                        {
                            MergeAndFormatCells(t.Rows[i], 1, 2);
                            MergeAndFormatCells(t.Rows[i], 2, 4);
                        }
                    }

                    // r becomes the write cursor. It starts at the first row after the header and
                    // advances two rows per device.
                    r = 1;
                    foreach (var device in _devicesList)
                    {
                        // First row of the pair: identification data in all six cells. Only the
                        // description cell keeps its default paragraph alignment; the rest are
                        // centred.
                        t.Rows[r].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[r].Cells[0].Paragraphs.First().Append(device.Description);
                        t.Rows[r].Cells[0].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[0].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[r].Cells[1].Paragraphs.First().Append(device.Manufacturer);
                        t.Rows[r].Cells[1].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[1].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[1].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[r].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[r].Cells[2].Paragraphs.First().Append(device.Model);
                        t.Rows[r].Cells[2].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[2].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[r].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[r].Cells[3].Paragraphs.First().Append(device.SerialNumber);
                        t.Rows[r].Cells[3].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[3].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[3].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[r].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                        // In a custom .NET date pattern, '/' is the current culture's date
                        // separator, so the separator printed depends on that culture.
                        t.Rows[r].Cells[4].Paragraphs.First().Append(device.DateOfCalibration.ToString("dd/MM/yyyy"));
                        t.Rows[r].Cells[4].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[4].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[r].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[r].Cells[5].Paragraphs.First().Append(device.DateOfNextCalibration.ToString("dd/MM/yyyy"));
                        t.Rows[r].Cells[5].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[5].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[5].Paragraphs.First().Alignment = Alignment.center;

                        // Moves to the second row of the same device.
                        r = r + 1;

                        // The first cell of this row gets no text, and its left and bottom borders
                        // are set to blank.
                        t.Rows[r].Cells[0].SetBorder(TableCellBorderType.Left, blank);
                        t.Rows[r].Cells[0].SetBorder(TableCellBorderType.Bottom, blank);
                        t.Rows[r].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[r].Cells[1].Paragraphs.First().Append("Range di misura " + device.Model);
                        t.Rows[r].Cells[1].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[1].Paragraphs.First().FontSize(9);
                        t.Rows[r].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                        // Both ranges share one cell, electric field first and magnetic field
                        // second, separated by a newline in the appended text.
                        t.Rows[r].Cells[2].Paragraphs.First().Append("Campo elettrico: " + device.MeasureRangeFirst + "\nCampo magnetico: " + device.MeasureRangeSecond);
                        t.Rows[r].Cells[2].Paragraphs.First().Font(ff);
                        t.Rows[r].Cells[2].Paragraphs.First().FontSize(9);
                        // After the last device, r equals the row count computed at the start.
                        r = r + 1;
                    }
                    t.Alignment = Alignment.center;

                    // Inserts the finished table right after the marker paragraph. AutoFit is set
                    // on the table returned by the insert call.
                    par.InsertTableAfterSelf(t).AutoFit = AutoFit.Window;
                }
                else if (par.Text.Contains("ToleranceTable"))
                {
                    // A device counts if any one of its four tolerance strings differs from the
                    // exact text "n.d.". String != is ordinal and case-sensitive, so "N.D." or an
                    // empty string counts as a given value.
                    foreach (var device in _devicesList)
                    {
                        if (device.ToleranceFirst != "n.d." || device.ToleranceSecond != "n.d." || device.ToleranceThird != "n.d." || device.ToleranceFourth != "n.d.") anyToleranceGiven = true;
                    }

                    // When no tolerance is given, no table is inserted here; the marker text is
                    // still cleared at the end.
                    if (anyToleranceGiven)
                    {
                        // Same column widths and header styling as the devices table, but the last
                        // three headers are field type, frequency and uncertainty.
                        Novacode.Table t = doc.AddTable(toleranceRow, 6);
                        t.SetColumnWidth(0, 1250);
                        t.SetColumnWidth(1, 600);
                        t.SetColumnWidth(2, 600);
                        t.SetColumnWidth(3, 750);
                        t.SetColumnWidth(4, 800);
                        t.SetColumnWidth(5, 800);
                        t.Rows[0].TableHeader = true;
                        t.Alignment = Alignment.both;
                        t.Design = TableDesign.TableGrid;
                        t.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[0].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                        t.Rows[0].Cells[5].VerticalAlignment = VerticalAlignment.Center;

                        t.Rows[0].Cells[0].Paragraphs.First().Append("Descrizione").Bold();
                        t.Rows[0].Cells[0].Paragraphs.First().Font(ff);
                        t.Rows[0].Cells[0].Paragraphs.First().FontSize(9);
                        t.Rows[0].Cells[0].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[0].Cells[1].Paragraphs.First().Append("Costruttore").Bold();
                        t.Rows[0].Cells[1].Paragraphs.First().Font(ff);
                        t.Rows[0].Cells[1].Paragraphs.First().FontSize(9);
                        t.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[0].Cells[2].Paragraphs.First().Append("Modello").Bold();
                        t.Rows[0].Cells[2].Paragraphs.First().Font(ff);
                        t.Rows[0].Cells[2].Paragraphs.First().FontSize(9);
                        t.Rows[0].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[0].Cells[3].Paragraphs.First().Append("Tipo di campo misurato").Bold();
                        t.Rows[0].Cells[3].Paragraphs.First().Font(ff);
                        t.Rows[0].Cells[3].Paragraphs.First().FontSize(9);
                        t.Rows[0].Cells[3].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[0].Cells[4].Paragraphs.First().Append("Frequenza").Bold();
                        t.Rows[0].Cells[4].Paragraphs.First().Font(ff);
                        t.Rows[0].Cells[4].Paragraphs.First().FontSize(9);
                        t.Rows[0].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                        t.Rows[0].Cells[5].Paragraphs.First().Append("Incertezza").Bold();
                        t.Rows[0].Cells[5].Paragraphs.First().Font(ff);
                        t.Rows[0].Cells[5].Paragraphs.First().FontSize(9);
                        t.Rows[0].Cells[5].Paragraphs.First().Alignment = Alignment.center;

                        // Rows 1, 5, 9, ... (where (i-1) % 4 == 0) start each device block and
                        // keep all six cells untouched. The other three rows of each block go
                        // through MergeAndFormatCells(row, 0, 2) before filling. For example, in
                        // the block of rows 1-4, row 1 is left alone and rows 2, 3 and 4 are
                        // processed.
                        for (int i = 1; i < toleranceRow; i++)
                        {
                            if ((i - 1) % 4 != 0)
                            {
                                MergeAndFormatCells(t.Rows[i], 0, 2);
                            }
                        }

                        // toleranceRow becomes the write cursor. It starts after the header and
                        // advances four rows per device.
                        toleranceRow = 1;
                        foreach (var device in _devicesList)
                        {
                            // Block row 1 holds the identification data, plus E-Field / Main Freq.
                            // with the value ToleranceFirst.
                            t.Rows[toleranceRow].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[0].Paragraphs.First().Append(device.Description);
                            t.Rows[toleranceRow].Cells[0].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[0].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().Append(device.Manufacturer);
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Append(device.Model);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Append("E-Field");
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[4].Paragraphs.First().Append("Main Freq.");
                            t.Rows[toleranceRow].Cells[4].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[4].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[5].Paragraphs.First().Append(device.ToleranceFirst);
                            t.Rows[toleranceRow].Cells[5].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[5].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[5].Paragraphs.First().Alignment = Alignment.center;

                            // Block row 2 is E-field at other frequencies with ToleranceThird. The
                            // block therefore shows the tolerances in the order First, Third,
                            // Second, Fourth.
                            toleranceRow = toleranceRow + 1;

                            // The first cell of each following block row gets no text, and its
                            // borders are set to blank.
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Left, blank);
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Bottom, blank);
                            t.Rows[toleranceRow].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Append("Other Freq.");
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Append(device.ToleranceThird);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Alignment = Alignment.center;

                            toleranceRow = toleranceRow + 1;

                            // Block row 3 is H-Field at the main frequency with ToleranceSecond.
                            // Here the first cell's top border is blanked as well.
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Top, blank);
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Left, blank);
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Bottom, blank);
                            t.Rows[toleranceRow].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().Append("H-Field");
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[1].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Append("Main Freq.");
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Append(device.ToleranceSecond);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Alignment = Alignment.center;

                            toleranceRow = toleranceRow + 1;

                            // Block row 4 is H-field at other frequencies with ToleranceFourth,
                            // using the same blank borders as row 3.
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Top, blank);
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Left, blank);
                            t.Rows[toleranceRow].Cells[0].SetBorder(TableCellBorderType.Bottom, blank);
                            t.Rows[toleranceRow].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Append("Other Freq.");
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[2].Paragraphs.First().Alignment = Alignment.center;
                            t.Rows[toleranceRow].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Append(device.ToleranceFourth);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Font(ff);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().FontSize(9);
                            t.Rows[toleranceRow].Cells[3].Paragraphs.First().Alignment = Alignment.center;

                            // After the last device, toleranceRow equals the total row count
                            // computed at the start.
                            toleranceRow = toleranceRow + 1;
                        }
                        t.Alignment = Alignment.center;

                        par.InsertTableAfterSelf(t).AutoFit = AutoFit.Window;
                    }
                }
            }
            // The flag is only set inside the ToleranceTable branch, so it is also false when the
            // template has no such marker. In that case the intro sentence is removed as well.
            if (!anyToleranceGiven)
            {
                // An empty replacement deletes the sentence. The text must match the template
                // exactly, including the typographic apostrophe, or nothing is removed.
                doc.ReplaceText("Di seguito è riportata l’incertezza di misura come da certificati di taratura del costruttore", "", false, RegexOptions.None);
            }

            // Markers are cleared only after the paragraph scan, because the scan locates
            // insertion points by this text. DevicesTable is replaced by a newline, while
            // ToleranceTable is removed outright.
            doc.ReplaceText("DevicesTable", "\n", false, RegexOptions.None);
            doc.ReplaceText("ToleranceTable", "", false, RegexOptions.None);
        }
    }
}
