/*
 * Builds one section of a Word document for every entry of vm.List, using the Novacode DocX API,
 * and then strips the "MeasuresPoint" marker text. Each section has, in order, a heading, a 21-row
 * detail table, an optional photo table, per-position measurement tables in infrared, ultraviolet
 * and radiance groups with their graph tables, a risk index table and an action plan table.
 * Everything is inserted before the same anchor paragraph, so the document order follows the call
 * order. Negative outcomes are appended to the shared _conclusions list as they are found. The
 * progress dialog receives fixed fractions for each point.
 */
using Novacode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using MahApps.Metro.Controls.Dialogs;
using PelnoDor.Shared;
using PelnoDor.ViewModels;

namespace PelnoDor.Models
{
    partial class DocXGenerator
    {
        /// <summary>
        /// inserisce in modo dinamico le tabelle dei punti di misura per prima cosa calcola lo spazio disponibile data la larghezza della pagina impostata
        /// </summary>
        private void InsertMeasurePoints(ROAViewModel vm, ProgressDialogController pdc, DocX document)
        {
            // Left, top and right page margins. They are applied to the document on every pass of
            // the point loop, together with a fixed bottom margin of 76.
            float sxMargin = 76f;
            float topMargin = 38f;
            float dxMargin = 47f;

            double spaceAvail = System.Convert.ToDouble(document.PageWidth - sxMargin - dxMargin);

            // mpcount is read once here, so the loop covers the entries that are present when
            // generation starts.
            var list = vm.List; // Prendo la lista direttamente dal ViewModel iniziale.
            var mpcount = list.Count;
            // The anchor defaults to the document's last paragraph. The loop below replaces it
            // with each paragraph whose text contains "MeasuresPoint", so the last match wins. All
            // generated content is inserted before this anchor, which stays after everything
            // produced here.
            var lastMP = document.Paragraphs.Last();
            foreach (var para in document.Paragraphs)
            {
                if (para.Text.Contains("MeasuresPoint"))
                {
                    lastMP = para;
                }
            }
            // One pass per measure point. The value i + 1 is the point number shown in titles,
            // photo captions, the "SCHEDA" headers, the risk and action plan titles and the
            // conclusion entries.
            for (int i = 0; i < mpcount; i++)
            {
                // Chiamata manuale alla GC, per pulire i processi completati
                GC.Collect();

                // mp is the current point. The "3a"-style labels below start from
                // vm.List.IndexOf(mp) + 1, which is the position of the first entry equal to mp.
                var mp = vm.List[i];
                // On new page
                if (i > 0)
                {
                    // From the second point on, an empty paragraph followed by a page break puts
                    // each new point on its own page. The first point starts where the marker
                    // sits.
                    lastMP.InsertParagraphBeforeSelf(string.Empty).InsertPageBreakAfterSelf();
                }

                // The same values are assigned on every pass. The document ends with margins of 76
                // bottom, 38 top, 76 left and 47 right, whatever the template had.
                document.MarginBottom = 76;
                document.MarginTop = topMargin;
                document.MarginLeft = sxMargin;
                document.MarginRight = dxMargin;

                // titleText holds the point number as text. It is reused for the conclusion
                // entries written when an outcome is negative.
                var titleText = (i + 1).ToString();
                // The heading paragraph is created empty, styled as Heading6 and then filled by
                // Append. The bold Arial 12 formatting therefore applies to the appended text run.
                var paragTitle = lastMP.InsertParagraphBeforeSelf(string.Empty).Heading(Novacode.HeadingType.Heading6);

                // Zero indentation on both sides keeps the heading aligned with the page margins
                // rather than any indentation the heading style might carry.
                paragTitle.IndentationAfter = 0f;
                paragTitle.IndentationBefore = 0f;

                // The title reads "Punto 2 - <Place> - <Type>" followed by a newline, and the
                // newline becomes part of the heading text.
                paragTitle.Append("Punto " + (i + 1).ToString() + " - " + mp.Place + " - " + mp.Type + "\n")
                    .Bold().Font(arialFont).FontSize(12);


                // The table has a fixed layout. Row 0 is the title and row 1 holds two
                // sub-headers. Rows 2–9 are label/value pairs over four columns. Row 10 is a
                // section header, rows 11–18 hold signage, DPI/DPC and other entries, row 19 is
                // the method header and row 20 the method text.
                var t = document.AddTable(21, 4);

                // Four equal columns of 1250 each. AutoFit.Window is applied when the table is
                // inserted further down.
                t.Alignment = Novacode.Alignment.center;
                t.SetColumnWidth(0, 1250);
                t.SetColumnWidth(1, 1250);
                t.SetColumnWidth(2, 1250);
                t.SetColumnWidth(3, 1250);


                // Utilizzo del metodo MergeAndFormatCells per unire celle e applicare stili
                MergeAndFormatCells(t.Rows[0], 0, 3);
                // After these two calls, row 1 is addressed as two cells: Cells[0] for the source
                // characteristics and Cells[1] for the measure characteristics, as the
                // SetCellProperties calls below show.
                MergeAndFormatCells(t.Rows[1], 0, 1);
                MergeAndFormatCells(t.Rows[1], 1, 2);
                // Row 10 spans the whole width for the "STATO DI FATTO" header.
                MergeAndFormatCells(t.Rows[10], 0, 3);
                // Rows 11 to 18 keep column 0 as a label cell and merge columns 1–3 into one value
                // cell.
                MergeAndFormatCells(t.Rows[11], 1, 3);
                MergeAndFormatCells(t.Rows[12], 1, 3);
                MergeAndFormatCells(t.Rows[13], 1, 3);
                MergeAndFormatCells(t.Rows[14], 1, 3);
                MergeAndFormatCells(t.Rows[15], 1, 3);
                MergeAndFormatCells(t.Rows[16], 1, 3);
                MergeAndFormatCells(t.Rows[17], 1, 3);
                MergeAndFormatCells(t.Rows[18], 1, 3);
                // Rows 19 and 20 span all four columns for the method header and the long method
                // text.
                MergeAndFormatCells(t.Rows[19], 0, 3);
                MergeAndFormatCells(t.Rows[20], 0, 3);

                // Column 0 of rows 12–17 becomes one cell. The "D.P.I./D.P.C." label written into
                // row 12 therefore spans the DPI-OCCHI, DPI-CUTE and DPC pairs of rows.
                t.MergeCellsInColumn(0, 12, 17);


                // Joins every device description in _devicesList with newlines and no trailing
                // newline. For example, three devices give "A\nB\nC". An empty list leaves the
                // string empty, so the STRUMENTAZIONE UTILIZZATA cell stays blank.
                string strumentazione = "";

                int counter = 0;
                foreach (var dev in _devicesList)
                {
                    strumentazione += dev.Description;
                    // counter tracks the position in the list, so the newline is skipped only
                    // after the last device.
                    if (_devicesList.Count != 0 && counter != _devicesList.Count - 1)
                    {
                        strumentazione += "\n";
                    }

                    counter += 1;
                }

                // This margin pair is passed to every SetCellProperties call in the detail, photo
                // and measurement tables. The risk table and action plan table use their own
                // pairs.
                int[] margins = new int[]
                {
                5,
                0
                };


                // Set the properties for each cell in the table
                // Subheader for Punto di Misura
                SetCellProperties(t.Rows[0].Cells[0], "DETTAGLIO DEL PUNTO MISURATO", 11, GlobalConstants.White, "#000000", true, margins, "center");

                // Sub headers
                SetCellProperties(t.Rows[1].Cells[0], "CARATTERISTICHE DELLA SORGENTE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(t.Rows[1].Cells[1], "CARATTERISTICHE DELLA MISURA", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

                // First line of the subtable
                SetCellProperties(t.Rows[2].Cells[0], "REPARTO", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[2].Cells[1], mp.Place, 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[2].Cells[2], "MANSIONI COINVOLTE", 9, "", "", true, margins, "left");
                // Fixed text that sends the reader to the risk index table built at the end of
                // this point's section.
                SetCellProperties(t.Rows[2].Cells[3], "Vedi tabella indice di rischio", 9, "", "", false, margins, "left");

                // Second line of the subtable
                SetCellProperties(t.Rows[3].Cells[0], "TIPOLOGIA", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[3].Cells[1], mp.Type, 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[3].Cells[2], "POSTAZIONI ANALIZZATE", 9, "", "", true, margins, "left");

                // postazioni lists the analysed positions as "<point><letter>-<description>". The
                // letter is 'a' plus the position's index in DescList.
                string postazioni;
                
                // With one position, the integer sum IndexOf + 1 is evaluated before "a" is
                // appended. The third point therefore gives "3a-<description>".
                if (mp.DescList.Count == 1)
                {
                    postazioni = $"{vm.List.IndexOf(mp) + 1 + "a"}-{mp.DescList[0].Description}";
                }
                else if (mp.DescList.Count < 4)
                {
                    // Two or three positions get one line each, e.g. "3a-<first>\n3b-<second>" for
                    // point 3. An empty DescList also lands here and yields an empty string. Each
                    // letter comes from DescList.IndexOf(d), the first entry equal to d.
                    postazioni = string.Join("\n", mp.DescList.Select((d) => $"{vm.List.IndexOf(mp) + 1 + ((char)('a' + mp.DescList.IndexOf(d))).ToString()}-{d.Description}"));
                }
                else
                {
                    // With four or more positions nothing is listed, and the cell refers the
                    // reader to the per-position sheets.
                    postazioni = $"Vedi dettaglio misure";
                }
                               

                SetCellProperties(t.Rows[3].Cells[3], postazioni, 9, "", "", false, margins, "left");

                // Third line of the subtable
                SetCellProperties(t.Rows[4].Cells[0], "RANGE DI LUNGHEZZE D'ONDA", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[4].Cells[1], mp.WorkingFrequence, 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[4].Cells[2], "TEMPO DI ESPOSIZIONE ALLA SORGENTE", 9, "", "", true, margins, "left");
                string exposureTimes;

                // listTimes collects one "<point><letter>-<time> <unit>" entry for each selected
                // measure, across all positions.
                var listTimes = new List<string>();

                foreach(var desc in mp.DescList)
                {
                    var listAppoggio = new List<string>();
                    // onlyLimitsAB is true when no measure of this position has a LawLimit other
                    // than "a" or "b". It is also true for a position with no measures, but then
                    // the inner loop does nothing.
                    bool onlyLimitsAB = !desc.List.Any(p=>p.LawLimit.ToString()!="a" && p.LawLimit.ToString() != "b");
                    foreach(var mis in desc.List)
                    {
                        if (onlyLimitsAB)
                        {
                            // In a position that has only "a" and "b" limits, the first measure's
                            // time stands for the whole position, and the break stops after that
                            // one entry.
                            listAppoggio.Add($"{vm.List.IndexOf(mp) + 1 + ((char)('a' + mp.DescList.IndexOf(desc))).ToString()}-{mis.Time.ToString() + " " + mis.UnitTime.ToString()}");
                            break;
                        }
                        // In mixed positions, measures with limits "a", "b" and "o" are left out,
                        // and every other measure adds its time.
                        if (mis.LawLimit.ToString() != "a" && mis.LawLimit.ToString() != "b" && mis.LawLimit.ToString() != "o")
                        {
                            listAppoggio.Add($"{vm.List.IndexOf(mp) + 1 + ((char)('a' + mp.DescList.IndexOf(desc))).ToString()}-{mis.Time.ToString() + " " + mis.UnitTime.ToString()}");
                        }                      
                    }
                    listTimes.AddRange(listAppoggio);
                }              
                // Distinct removes repeated entries, so two measures of 8 in the same position b
                // of point 2 give a single "2b-8 <unit>" line. With no collected times, or with
                // four or more positions, the cell reads "Vedi dettaglio misure".
                exposureTimes = (listTimes.Any() && mp.DescList.Count<4) ? string.Join("\n", listTimes.Distinct().ToList()) : $"Vedi dettaglio misure";

                SetCellProperties(t.Rows[4].Cells[3], exposureTimes, 9, "", "", false, margins, "left");

                // Fourth line of the subtable
                SetCellProperties(t.Rows[5].Cells[0], "MARCA/MODELLO", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[5].Cells[1], mp.BrandModel, 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[5].Cells[2], "STRUMENTAZIONE UTILIZZATA", 9, "", "", true, margins, "left");
                // This value is the same for every point, because it comes from the class-level
                // device list and not from mp.
                SetCellProperties(t.Rows[5].Cells[3], strumentazione, 9, "", "", false, margins, "left");

                // Fifth line of the subtable
                SetCellProperties(t.Rows[6].Cells[0], "SERIAL NUMBER", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[6].Cells[1], mp.Sn, 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[6].Cells[2], "DISTANZE", 9, "", "", true, margins, "left");
                string distanza;
                // Distances use the same labels as postazioni, but only positive distances are
                // shown. A single position with a distance of 0 or less falls through to "Vedi
                // dettaglio misure", and so does an empty DescList.
                if (mp.DescList.Count == 1 && mp.DescList[0].Distance > 0)
                {
                    distanza = $"{vm.List.IndexOf(mp) + 1 + "a"}-{mp.DescList[0].Distance} {mp.DescList[0].UnitDistance}";
                }
                else if (mp.DescList.Count < 4 && mp.DescList.Any(d => d.Distance > 0))
                {
                    // Only positions with a positive distance are listed, and each keeps its
                    // DescList letter. For point 3 with positions a (0) and b (2.5), the cell
                    // shows only "3b-2.5 <unit>".
                    distanza = string.Join("\n", mp.DescList.Where(de => de.Distance > 0)
                        .Select((d) => $"{vm.List.IndexOf(mp) + 1 + ((char)('a' + mp.DescList.IndexOf(d))).ToString()}-{d.Distance} {d.UnitDistance}"));
                }
                else
                {
                    distanza = $"Vedi dettaglio misure";
                }

                SetCellProperties(t.Rows[6].Cells[3], distanza, 9, "", "", false, margins, "left");

                // Sixth line of the subtable
                SetCellProperties(t.Rows[7].Cells[0], "MATRICOLA AZIENDALE", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[7].Cells[1], mp.Matricola, 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[7].Cells[2], "ALTEZZA DA TERRA", 9, "", "", true, margins, "left");
                // mp.High fills the height-from-ground value, and the label column of this row is
                // bold like the ones above.
                SetCellProperties(t.Rows[7].Cells[3], mp.High, 9, "", "", false, margins, "left");

                // Seventh end eighth line of the subtable
                SetCellProperties(t.Rows[8].Cells[0], "", 9, "", "", true, margins, "left");
                // Rows 8 and 9 are written with empty text. This gives two blank label/value rows
                // with the same bold pattern as the rows above.
                SetCellProperties(t.Rows[8].Cells[1], "", 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[8].Cells[2], "", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[8].Cells[3], "", 9, "", "", false, margins, "left");

                SetCellProperties(t.Rows[9].Cells[0], "", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[9].Cells[1], "", 9, "", "", false, margins, "left");
                SetCellProperties(t.Rows[9].Cells[2], "", 9, "", "", true, margins, "left");
                SetCellProperties(t.Rows[9].Cells[3], "", 9, "", "", false, margins, "left");

                // Header line for the "DJP..." segnalations                
                SetCellProperties(t.Rows[10].Cells[0], "STATO DI FATTO AL MOMENTO DEL SOPRALLUOGO", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

                // Subheader for the past and actual safety measures
                SetCellProperties(t.Rows[11].Cells[0], "SEGNALETICA", 9, "", "", true, margins, "left");
                // The signage value cell, merged over columns 1–3, is written with empty text.
                SetCellProperties(t.Rows[11].Cells[1], "", 9, "", "", false, margins, "left");

                // Side subheader for the different safety measures
                SetCellProperties(t.Rows[12].Cells[0], "D.P.I./D.P.C.", 9, "", "", true, margins, "left");

                // First DPI row
                SetCellProperties(t.Rows[12].Cells[1], "DPI-OCCHI", 9, "", GlobalConstants.LightGrey242, true, margins, "left");
                // Each DPI/DPC heading row (12, 14, 16) is followed by an empty value row (13, 15,
                // 17) in the merged columns 1–3.
                SetCellProperties(t.Rows[13].Cells[1], "", 9, "", "", false, margins, "left");

                // Second DPI row
                SetCellProperties(t.Rows[14].Cells[1], "DPI-CUTE", 9, "", GlobalConstants.LightGrey242, true, margins, "left");
                SetCellProperties(t.Rows[15].Cells[1], "", 9, "", "", false, margins, "left");

                // Third DPI row
                SetCellProperties(t.Rows[16].Cells[1], "DPC", 9, "", GlobalConstants.LightGrey242, true, margins, "left");
                SetCellProperties(t.Rows[17].Cells[1], "", 9, "", "", false, margins, "left");

                // Last side subheader
                SetCellProperties(t.Rows[18].Cells[0], "ALTRO", 9, "", "", true, margins, "left");
                // The "ALTRO" row is filled with a fixed "nothing to report" text.
                SetCellProperties(t.Rows[18].Cells[1], "Niente da segnalare", 9, "", "", false, margins, "left");

                // Last header for the method
                SetCellProperties(t.Rows[19].Cells[0], "METODOLOGIA E DESCRIZIONE DELLA MISURA", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

                // Description of the measurement
                SetCellProperties(t.Rows[20].Cells[0], "La sorgente analizzata emette radiazione laser COERENTE.\nLe considerazioni che seguono si riferiscono esclusivamente alla valutazione relativa agli effetti provocati dalla\nradiazione ottica INCOERENTE che si genera dall’incidenza dal fascio laser sulla superficie.\nPer la valutazione dei rischi specifici derivanti dai laser, si rimanda al paragrafo “9 - ROA COERENTI” del presente\ndocumento.\nLa strumentazione utilizzata per le misurazioni è lo SPETTRORADIOMETRO.\nIn funzione dei tempi di esposizione dichiarati di procede alla verifica dei limiti “a”, “b”, “c”, “g”, “j”\ndi cui al Titolo VIII, Capo V del D.Lgs 81/2008", 9, "", "", true, margins, "left");

                // Document editing
                //-----------------------------------------------------------------------------------
                t.Alignment = Novacode.Alignment.center;

                // Insert the table
                lastMP.InsertTableBeforeSelf(t).AutoFit = Novacode.AutoFit.Window;
                // An empty paragraph separates the detail table from the photo page or the
                // measurement sheets.
                lastMP.InsertParagraphBeforeSelf(string.Empty);
                // Progress values are absolute. Every point reports 0.1, 0.6 and 0.9 again, so the
                // reported progress goes back to 0.1 at each new point.
                pdc.SetProgress(0.1);


                // Foto
                // ----------------------------------------------------------------------------------
                int graphsListCount = 0;
                int photosListCount = 0;
                // photosListCount adds up the photo lists of all positions. A photo shared by two
                // positions is counted twice.
                foreach (var desc in mp.DescList)
                {
                    int graphCount = desc.GraphsList.Count;
                    for (int ii = 0; ii < graphCount; ii++)
                    {
                        graphsListCount += 1;
                    }
                    photosListCount += desc.PhotosList.Count;
                }

                // The photo page is produced only when at least one position has a photo.
                // Otherwise mp.Note is not printed either, since it lives in this table.
                if (photosListCount > 0)
                {
                    lastMP.InsertParagraphBeforeSelf(string.Empty).InsertPageBreakAfterSelf();

                    int photoCol = 2;
                    // Two photos fit in each table row, so 5 photos give Ceiling(2.5) = 3 rows of
                    // photos.
                    int photoRow = (int)Math.Ceiling(photosListCount / (double)photoCol);

                    // Each photo row needs a caption row and a picture row, plus the header, the
                    // NOTE header and the note. Three rows of photos give 3*2+3 = 9 rows. The size
                    // uses photosListCount before duplicates are removed, so shared photos can
                    // leave empty caption and picture cells at the end.
                    var t10 = document.AddTable(photoRow * 2 + 3, 2);
                    t10.Alignment = Novacode.Alignment.center;
                    t10.SetColumnWidth(0, 2600);
                    t10.SetColumnWidth(1, 2600);

                    MergeAndFormatCells(t10.Rows[0], 0, 1);
                    // The NOTE header and the note itself are the last two rows, each merged
                    // across both columns.
                    MergeAndFormatCells(t10.Rows[photoRow * 2 + 1], 0, 1);
                    MergeAndFormatCells(t10.Rows[photoRow * 2 + 2], 0, 1);


                    SetCellProperties(t10.Rows[0].Cells[0], "FOTO ILLUSTRATIVE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

                    var photoList = new ObservableCollection<Photo>();

                    // Builds the photo list in position order, adding a photo only if an equal one
                    // is not already in photoList.
                    for (int c = 0; c < mp.DescList.Count; c++)
                    {
                        foreach (var photo in mp.DescList[c].PhotosList)
                        {
                            if (photoList.IndexOf(photo) < 0)
                            {
                                photoList.Add(photo);
                            }
                        }
                    }

                    int photoCount = photoList.Count;
                    int rowIndex = 1; // Indice corretto per la prima riga dopo l'header (riga 0 - Index 1)
                    int colIndex = 0; // Indice corretto per la prima colonna (colonna 0 - Index 0)
                    int titleIndex = 1; // Indice unico del titolo per la foto

                    // Captions are numbered by titleIndex in list order, e.g. "FOTO 2.1", "FOTO
                    // 2.2".
                    for (int j = 0; j < photoCount; j++)
                    {
                        string loc = photoList[j].Location;

                        // Determina a quale arco appartiene questa foto
                        int arcIndex = -1;
                        // Finds the first position whose photo list contains a photo with the same
                        // Location, and uses that position's index for the caption letter.
                        // Matching is by Location, so a file path used by two positions resolves
                        // to the first of them.
                        for (int arc = 0; arc < mp.DescList.Count; arc++)
                        {
                            for (int photoIdx = 0; photoIdx < mp.DescList[arc].PhotosList.Count; photoIdx++)
                            {
                                if (mp.DescList[arc].PhotosList[photoIdx].Location == loc)
                                {
                                    arcIndex = arc;
                                    break;
                                }
                            }
                            if (arcIndex != -1)
                                break;
                        }
                        
                        // Aggiungi il titolo al rowIndex e colIndex corretti
                        var photoTitle = "FOTO " + (i + 1) + "." + titleIndex + "\n" + (i + 1);
                        // The third photo of point 2 in position b gets the caption "FOTO 2.3\n2b
                        // - <description>". If no position matches, the second line is just the
                        // point number.
                        if (arcIndex >= 0)
                        {
                            photoTitle += ((char)('a' + arcIndex)).ToString() + " - " + mp.DescList[arcIndex].Description;
                        }

                        SetCellProperties(t10.Rows[rowIndex].Cells[colIndex], photoTitle, 10, "", GlobalConstants.LightGrey242, true, margins, "center");

                        // Both a null and an empty Location go to the else branch, where a
                        // placeholder is written instead of a picture.
                        if (loc != null & loc != "")
                        {
                            try
                            {
                                // Photos are loaded through PicFromFile2 with a 1.5 argument.
                                // Graphs further down use PicFromFile and are rescaled afterwards.
                                var photo = PicFromFile2(loc, document, 1.5);

                                // The picture goes into the row below its caption, in the same
                                // column.
                                t10.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().AppendPicture(photo);
                                t10.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().Alignment = Novacode.Alignment.center;
                                t10.Rows[rowIndex + 1].Cells[colIndex].MarginBottom = 5;
                                t10.Rows[rowIndex + 1].Cells[colIndex].MarginTop = 5;
                                t10.Rows[rowIndex + 1].Cells[colIndex].MarginRight = 5;
                                t10.Rows[rowIndex + 1].Cells[colIndex].MarginLeft = 5;
                            }
                            catch (Exception)
                            {
                                // Any failure while loading or placing the picture is replaced by
                                // an exception whose message gives the point number, pointing the
                                // user to that point's photo list. The caught exception is not
                                // attached.
                                throw new Exception("Si è verificato un problema con l'inserimento di una foto a livello del punto di misura " + (i + 1) + "; controllare la lista delle foto e verificare che i file associati siano inseriti e aggiornati.");
                            }
                        }
                        else
                        {
                            // Without a file, the picture cell gets a line of dashes coloured
                            // Transparent. The cell has content, but nothing visible is printed.
                            t10.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().Append("-------------------------------------------------").Color(System.Drawing.Color.Transparent);
                        }

                        // Cells fill left, then right. After the right column the cursor moves
                        // down two rows to the next caption/picture pair, so photos 1 and 2 use
                        // rows 1–2 and photo 3 uses rows 3–4 in column 0.
                        colIndex += 1;
                        if (colIndex > 1)
                        {
                            colIndex = 0;
                            rowIndex += 2;
                        }
                        titleIndex += 1;
                    }

                    SetCellProperties(t10.Rows[photoRow * 2 + 1].Cells[0], "NOTE", 11, "", GlobalConstants.LightGrey217, true, margins, "left");
                    // mp.Note is printed only here, inside the photo table.
                    SetCellProperties(t10.Rows[photoRow * 2 + 2].Cells[0], mp.Note, 11, "", "", false, margins, "left");

                    // The photo table goes before the anchor, after the page break inserted at the
                    // start of this block.
                    lastMP.InsertTableBeforeSelf(t10).AutoFit = Novacode.AutoFit.Window;

                    pdc.SetProgress(0.6);
                }

                // ----------------------------------------------------------------------------------
                // Fine gestione foto
                // ----------------------------------------------------------------------------------

                lastMP.InsertParagraphBeforeSelf(string.Empty).InsertPageBreakBeforeSelf();

                // measureCount adds up the measures of all positions. Only whether it is zero
                // matters: zero skips every sheet and the 0.9 progress step.
                int measureCount = 0;
                for (int j = 0, lastDescIndex = mp.DescList.Count - 1; j <= lastDescIndex; j++)
                {
                    for (int ind = 0, lastMeasureIndex = mp.DescList[j].List.Count - 1; ind <= lastMeasureIndex; ind++)
                        measureCount += 1;
                }

                if (measureCount > 0)
                {
                    // The one-point font size keeps this separating paragraph almost invisible.
                    lastMP.InsertParagraphBeforeSelf(string.Empty).FontSize(1);

                    // One "SCHEDA" is produced for each position k. It is followed by up to three
                    // tables (infrared, ultraviolet, radiance), chosen by the LawLimit of that
                    // position's measures.
                    for (var k = 0; k < mp.DescList.Count; k++)
                    {
                        // Intestazione con Posizioni e tabelle
                        string descPost = mp.DescList[k].Description;
                        double distance = mp.DescList[k].Distance;
                        UnitDistanceEnum unitDis = mp.DescList[k].UnitDistance;
                        var posPlace = document.AddTable(1, 1);
                        posPlace.Alignment = Novacode.Alignment.center;
                        posPlace.SetColumnWidth(0, 5500);
                        // Point 2, position index 1 and distance 1.5 give "SCHEDA 2b -
                        // <description> - 1.5 <unit>". The distance part is dropped only for
                        // negative distances, so 0 is still shown.
                        SetCellProperties(posPlace.Rows[0].Cells[0], $"SCHEDA {i + 1}{(char)('a' + k)} - {descPost}" + (distance >= 0 ? $" - {distance} {unitDis}" : ""), 11, "#ffcc66", GlobalConstants.DarkGrey127, true, margins, "center");
                        lastMP.InsertTableBeforeSelf(posPlace).AutoFit = Novacode.AutoFit.Window;


                        // Data rows start at row 4, after the title, sub-title, column headings
                        // and band row. Each measure then takes two rows.
                        var lastRow1Table = 4;
                        
                        // Measures whose LawLimit text is "m", "n" or "o" go to the infrared
                        // table. The three groups ("m","n","o"; "a","b"; "c","d","g","j") do not
                        // overlap, and a measure with any other LawLimit appears on no sheet.
                        var infraredMeasures = mp.DescList[k].List.Where(item => new List<string>() { "m", "n", "o" }.Contains(item.LawLimit.ToString())).ToList();
                        if (infraredMeasures.Count > 0)
                        {

                            // The row count is 4 heading rows plus 2 per measure. Three infrared
                            // measures give 10 rows, with pairs at rows 4–5, 6–7 and 8–9.
                            var t4 = document.AddTable(infraredMeasures.Count * 2 + 4, 8);
                            t4.Alignment = Novacode.Alignment.center;
                            t4.SetColumnWidth(0, (800));
                            t4.SetColumnWidth(1, (600));
                            t4.SetColumnWidth(2, (400));
                            t4.SetColumnWidth(3, (1100));
                            t4.SetColumnWidth(4, (1100));
                            t4.SetColumnWidth(5, (600));
                            t4.SetColumnWidth(6, (500));
                            t4.SetColumnWidth(7, (400));


                            // Rows 0, 1 and 3 span all eight columns, while row 2 keeps eight
                            // separate column headings.
                            MergeAndFormatCells(t4.Rows[0], 0, 7);
                            MergeAndFormatCells(t4.Rows[1], 0, 7);
                            MergeAndFormatCells(t4.Rows[3], 0, 7);

                            SetCellProperties(t4.Rows[0].Cells[0], "IRRADIANZA", 11, GlobalConstants.White, GlobalConstants.DarkGrey127, true, margins, "center");
                            SetCellProperties(t4.Rows[1].Cells[0], "VALORI MISURATI - RISULTATI - VERIFICHE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[0], "Limiti di esposizione\n(Tab 1.1)", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[1], "Δt di riferimento e/o di calcolo", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[2], "Curva Applicata", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[3], "Irradianza Totale o Efficace nell’intervallo di riferimento", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[4], "Esposizione radiante o efficace nell’intervallo di riferimento", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[5], "Valore Limite di esposizione", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[6], "Esito", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t4.Rows[2].Cells[7], "Δt Limite", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                       
                            SetCellProperties(t4.Rows[3].Cells[0], "INFRAROSSO", 10, "", GlobalConstants.LightGrey217, true, margins, "center");

                            // Each iteration fills one two-row block starting at lastRow1Table,
                            // then moves the cursor down by two.
                            for (var j = 0; j < infraredMeasures.Count; j++)
                            {
                                var lawLimit = infraredMeasures[j].LawLimit.ToString();
                                // The fields returned for this LawLimit supply the point
                                // description, applied curve, irradiance label and radiance label
                                // written below.
                                var pointFields = GetPointFields(infraredMeasures[j].LawLimit);

                                // Each measure's two rows are merged vertically in every column
                                // except column 3, which shows its label on top and its value
                                // below. Column 4 is also left unmerged when the limit is "o".
                                t4.MergeCellsInColumn(0, lastRow1Table, lastRow1Table + 1);
                                t4.MergeCellsInColumn(1, lastRow1Table, lastRow1Table + 1);
                                t4.MergeCellsInColumn(2, lastRow1Table, lastRow1Table + 1);
                                // For "o", column 4 stays split so the radiant exposure value can
                                // go in the lower row. For "m" and "n", the radiance label fills
                                // the merged cell and no value is written.
                                if (lawLimit != "o")
                                {
                                    t4.MergeCellsInColumn(4, lastRow1Table, lastRow1Table + 1);
                                }
                                t4.MergeCellsInColumn(5, lastRow1Table, lastRow1Table + 1);
                                t4.MergeCellsInColumn(6, lastRow1Table, lastRow1Table + 1);
                                t4.MergeCellsInColumn(7, lastRow1Table, lastRow1Table + 1);

                                // The first column stacks three lines: "Punto 'm'" (or the
                                // matching letter), the point description and the measure's
                                // wavelength text.
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[0], $"Punto '{lawLimit}'\n{pointFields.PointDescription}\n{infraredMeasures[j].WaveLenght}", 8, "", "", true, margins, "center");
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[1], infraredMeasures[j].Time + " " + infraredMeasures[j].UnitTime, 9, "", "", true, margins, "center");                                
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[2], pointFields.AppliedCurve, 11, "", "", false, margins, "center");
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[3], pointFields.Irradiance, 8, "", "", false, margins, "center");
                                // Values use scientific notation with two decimals, so 1234.5
                                // becomes "1.23E+03". The unit is passed in a second call on the
                                // same cell.
                                SetCellProperties(t4.Rows[lastRow1Table + 1].Cells[3], infraredMeasures[j].Value.ToString("0.00E+00"), 9, "", "", true, margins, "center");
                                SetCellProperties(t4.Rows[lastRow1Table + 1].Cells[3], " W/m^2", 9, "", "", false, margins, "center");
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[4], pointFields.Radiance, 8, "", "", false, margins, "center");                                
                                // Only the "o" limit shows FinalValue as a radiant exposure in
                                // J/m^2 in the lower row of column 4.
                                if (lawLimit == "o")
                                {
                                    SetCellProperties(t4.Rows[lastRow1Table + 1].Cells[4], infraredMeasures[j].FinalValue.ToString("0.00E+00"), 9, "", "", true, margins, "center", infraredMeasures[j].CountsValue);
                                    SetCellProperties(t4.Rows[lastRow1Table + 1].Cells[4], " J/m^2", 9, "", "", false, margins, "center");
                                }
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[5], infraredMeasures[j].LimitValue.ToString(), 8, "", "", true, margins, "center");
                                // "m" and "n" are shown with a W/m^2 limit, and the remaining
                                // infrared limit "o" with J/m^2.
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[5], (lawLimit == "m" || lawLimit == "n" ? " W/m^2" : " J/m^2"), 8, "", "", false, margins, "center");
                                
                                string outcome;
                                string outcomeColor;
                                // A measure is POSITIVO when Outcome or CountsValue is true.
                                // CountsValue also appends the "Par. 8.1 Lettera 'b'" reference
                                // and keeps the Success colour.
                                if (infraredMeasures[j].Outcome || infraredMeasures[j].CountsValue)
                                {
                                    outcome = "POSITIVO";
                                    if (infraredMeasures[j].CountsValue)
                                    {
                                        outcome += " Par. 8.1 Lettera 'b'";
                                    }
                                    outcomeColor = GlobalConstants.Success;
                                }
                                else
                                {
                                    // A negative outcome is coloured Danger and is also recorded
                                    // in _conclusions.
                                    outcome = "NEGATIVO";
                                    outcomeColor = GlobalConstants.Danger;

                                    // Each negative measure adds exactly two entries. The first is
                                    // the label, e.g. "Punto di misura 2 - Pt o;". The second is
                                    // the maximum exposure time without DPI, or "N/A" when
                                    // TimeLimit is null.
                                    _conclusions.Add($"Punto di misura {titleText} - Pt {lawLimit};");

                                    if (infraredMeasures[j].TimeLimit == null)
                                    {
                                        _conclusions.Add("Tempo massimo di esposizione senza DPI: N/A");
                                    }
                                    else
                                    {
                                        _conclusions.Add("Tempo massimo di esposizione senza DPI: " + infraredMeasures[j].TimeLimit);
                                    }

                                }
                                SetCellProperties(t4.Rows[lastRow1Table].Cells[6], outcome, 8, outcomeColor, "", true, margins, "center");
                                // The Δt limit cell is filled in the outcome colour only when
                                // CountsValue is false. With CountsValue set, it stays empty.
                                if (!infraredMeasures[j].CountsValue)
                                {
                                    SetCellProperties(t4.Rows[lastRow1Table].Cells[7], infraredMeasures[j].TimeLimit, 8, outcomeColor, "", true, margins, "center");
                                }
                                
                                // Moves the cursor past the two rows used by this measure.
                                lastRow1Table = lastRow1Table + 2;
                            }


                            // Tables are inserted only once fully built, so each one lands before
                            // the anchor after the SCHEDA header.
                            lastMP.InsertTableBeforeSelf(t4).AutoFit = Novacode.AutoFit.Window;
                            // Each infrared table ends with a page break, so the next group starts
                            // on a new page.
                            lastMP.InsertParagraphBeforeSelf(string.Empty).InsertPageBreakAfterSelf();
                        }


                        // The row cursor is reset because the ultraviolet table uses the same four
                        // heading rows.
                        lastRow1Table = 4;
                        var ultravioletMeasures = mp.DescList[k].List.Where(item => new List<string>() { "a", "b" }.Contains(item.LawLimit.ToString())).ToList();
                        // lista dei punti di misura che hanno come grandezza specifica a (altera la visione dei colori: rif. D.Lgs 81/08 Titolo VIII Capo V Allegato XXXVII Pag.7) e b analisi del rischio del Blue Light Hazard (rif. D.Lgs 81/08 Titolo VIII Capo V Allegato XXXVII Pag.8; normativa CEI EN 62471-5 del settembre 2015).
                        if (ultravioletMeasures.Count > 0)
                        {
                            // Graphs are selected by their GraphType text. These three types
                            // belong to the ultraviolet section and are shown only when the
                            // ultraviolet table itself is built.
                            var irradianceGraphs = mp.DescList[k].GraphsList.ToList().Where(item => new List<string>() { "Irradianza", "Spettro Pesato - Sλ", "Conteggi" }.Contains(item.GraphType.ToString())).ToList();


                            // Sized like the infrared table: 4 rows plus 2 per measure, over eight
                            // columns.
                            var t5 = document.AddTable(ultravioletMeasures.Count * 2 + 4, 8);

                            t5.Alignment = Novacode.Alignment.center;
                            t5.SetColumnWidth(0, (800));
                            t5.SetColumnWidth(1, (600));
                            t5.SetColumnWidth(2, (400));
                            t5.SetColumnWidth(3, (1100));
                            t5.SetColumnWidth(4, (1100));
                            t5.SetColumnWidth(5, (600));
                            t5.SetColumnWidth(6, (500));
                            t5.SetColumnWidth(7, (400));

                            MergeAndFormatCells(t5.Rows[0], 0, 7);
                            MergeAndFormatCells(t5.Rows[1], 0, 7);
                            MergeAndFormatCells(t5.Rows[3], 0, 7);

                            SetCellProperties(t5.Rows[0].Cells[0], "IRRADIANZA", 11, GlobalConstants.White, GlobalConstants.DarkGrey127, true, margins, "center");
                            SetCellProperties(t5.Rows[1].Cells[0], "VALORI MISURATI - RISULTATI - VERIFICHE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[0], "Limiti di esposizione\n(Tab 1.1)", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[1], "Δt di riferi-mento e/o di calcolo", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[2], "Curva Applicata", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[3], "Irradianza Totale o Efficace nell’intervallo di riferimento", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[4], "Esposizione radiante o efficace nell’intervallo di riferimento", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[5], "Valore Limite di esposizione", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[6], "Esito", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t5.Rows[2].Cells[7], "Δt Limite", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                    
                            SetCellProperties(t5.Rows[3].Cells[0], "ULTRAVIOLETTO", 10, "", GlobalConstants.LightGrey217, true, margins, "center");

                            for (var j = 0; j < ultravioletMeasures.Count; j++)
                            {
                                var lawLimit = ultravioletMeasures[j].LawLimit.ToString();
                                var pointFields = GetPointFields(ultravioletMeasures[j].LawLimit);

                                // Columns 3 and 4 are never merged for ultraviolet measures. Both
                                // the irradiance value and the radiant exposure value are written
                                // in the lower row.
                                t5.MergeCellsInColumn(0, lastRow1Table, lastRow1Table + 1);
                                t5.MergeCellsInColumn(1, lastRow1Table, lastRow1Table + 1);
                                t5.MergeCellsInColumn(2, lastRow1Table, lastRow1Table + 1);
                                t5.MergeCellsInColumn(5, lastRow1Table, lastRow1Table + 1);
                                t5.MergeCellsInColumn(6, lastRow1Table, lastRow1Table + 1);
                                t5.MergeCellsInColumn(7, lastRow1Table, lastRow1Table + 1);

                                SetCellProperties(t5.Rows[lastRow1Table].Cells[0], $"Punto '{lawLimit}'\n{pointFields.PointDescription}\n{ultravioletMeasures[j].WaveLenght}", 8, "", "", true, margins, "center");
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[1], ultravioletMeasures[j].Time + " " + ultravioletMeasures[j].UnitTime, 9, "", "", true, margins, "center");                                
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[2], pointFields.AppliedCurve, 11, "", "", false, margins, "center");
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[3], pointFields.Irradiance, 8, "", "", false, margins, "center");
                                SetCellProperties(t5.Rows[lastRow1Table + 1].Cells[3], ultravioletMeasures[j].Value.ToString("0.00E+00"), 9, "", "", true, margins, "center");
                                SetCellProperties(t5.Rows[lastRow1Table + 1].Cells[3], " W/m^2", 9, "", "", false, margins, "center");
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[4], pointFields.Radiance, 8, "", "", false, margins, "center");                            
                                // CountsValue is passed as an extra argument for the exposure
                                // value cell, as it is for "o" in the infrared table.
                                SetCellProperties(t5.Rows[lastRow1Table + 1].Cells[4], ultravioletMeasures[j].FinalValue.ToString("0.00E+00"), 9, "", "", true, margins, "center", ultravioletMeasures[j].CountsValue);
                                SetCellProperties(t5.Rows[lastRow1Table + 1].Cells[4], " J/m^2", 9, "", "", false, margins, "center");
                                // Ultraviolet limits are always printed in J/m^2.
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[5], ultravioletMeasures[j].LimitValue.ToString(), 8, "", "", true, margins, "center");
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[5], " J/m^2", 8, "", "", false, margins, "center");

                                string outcome;
                                string outcomeColor;
                                // Same outcome rule as the infrared loop: either Outcome or
                                // CountsValue makes the measure positive.
                                if (ultravioletMeasures[j].Outcome || ultravioletMeasures[j].CountsValue)
                                {
                                    outcome = "POSITIVO";
                                    if (ultravioletMeasures[j].CountsValue)
                                    {
                                        outcome += " Par. 8.1 Lettera 'b'";
                                    }
                                    outcomeColor = GlobalConstants.Success;
                                }
                                else
                                {
                                    outcome = "NEGATIVO";
                                    outcomeColor = GlobalConstants.Danger;

                                    // Same two-entry conclusion pattern as the infrared loop, with
                                    // the limit letter "a" or "b".
                                    _conclusions.Add($"Punto di misura {titleText} - Pt {lawLimit};");

                                    if (ultravioletMeasures[j].TimeLimit == null)
                                    {
                                        _conclusions.Add("Tempo massimo di esposizione senza DPI: N/A");
                                    }
                                    else
                                    {
                                        _conclusions.Add("Tempo massimo di esposizione senza DPI: " + ultravioletMeasures[j].TimeLimit);
                                    }

                                }
                                SetCellProperties(t5.Rows[lastRow1Table].Cells[6], outcome, 8, outcomeColor, "", true, margins, "center");
                                // As in the infrared table, the Δt limit is left empty when
                                // CountsValue is set.
                                if (!ultravioletMeasures[j].CountsValue)
                                {
                                    SetCellProperties(t5.Rows[lastRow1Table].Cells[7], ultravioletMeasures[j].TimeLimit, 8, outcomeColor, "", true, margins, "center");
                                }

                              
                                lastRow1Table = lastRow1Table + 2;
                            }
                            // The graph table, when present, follows directly after this table on
                            // the same page.
                            lastMP.InsertTableBeforeSelf(t5).AutoFit = Novacode.AutoFit.Window;

                            // A graph table is added only when the position has at least one graph
                            // of the ultraviolet types.
                            if (irradianceGraphs.Count > 0)
                            {
                                int graphRows = 0;
                                int graphCount = irradianceGraphs.Count;
                                if (graphCount > 0)
                                {
                                    // One heading row plus a caption row and a picture row per
                                    // pair of graphs. Three graphs give Ceiling(1.5) = 2 pairs, so
                                    // 2*2+1 = 5 rows.
                                    graphRows = (int)Math.Ceiling(graphCount / 2d) * 2 + 1;
                                }

                                var t50 = document.AddTable(graphRows, 2);
                                t50.Alignment = Novacode.Alignment.center;
                                t50.SetColumnWidth(0, (2750));
                                t50.SetColumnWidth(1, (2750));
                                MergeAndFormatCells(t50.Rows[0], 0, 1);

                                SetCellProperties(t50.Rows[0].Cells[0], "SPETTRI DI IRRADIANZA", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

                                int rowIndex = 1;
                                int colIndex = 0;

                                for (var graphIndex = 0; graphIndex < irradianceGraphs.Count; graphIndex++)
                                {
                                    var loc = irradianceGraphs[graphIndex].Location;
                                    // The "Irradianza" type gets a fixed caption; the other types
                                    // are shown as their type text in upper case.
                                    var graphTitle = irradianceGraphs[graphIndex].GraphType == "Irradianza" ? "IRRADIANZA SPETTRALE MISURATA" : irradianceGraphs[graphIndex].GraphType.ToUpper();
                                    SetCellProperties(t50.Rows[rowIndex].Cells[colIndex], graphTitle, 10, "", GlobalConstants.LightGrey242, true, margins, "center");

                                    Novacode.Picture photo;
                                    
                                    try
                                    {
                                        // Any failure to load the graph file is replaced by an
                                        // exception whose message gives the point number and asks
                                        // the user to check the graph list.
                                        photo = PicFromFile(irradianceGraphs[graphIndex].Location, document);
                                    }
                                    catch (Exception)
                                    {
                                        throw new Exception("Si è verificato un problema con l'inserimento del grafico a livello del punto di misura " + (i + 1) + "; controllare la lista dei grafici e verificare che i file associati siano inseriti e aggiornati.");
                                    }
                                    
                                    // Scales the picture to a height of 200 while keeping its
                                    // aspect ratio, so a 600×400 picture becomes 300×200. Width is
                                    // computed first because it needs the old Height.
                                    photo.Width = photo.Width * 200 / photo.Height;
                                    photo.Height = 200;
                                    t50.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().AppendPicture(photo);
                                    t50.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().Alignment = Novacode.Alignment.center;

                                    t50.Rows[rowIndex + 1].Cells[colIndex].VerticalAlignment = Novacode.VerticalAlignment.Center;
                                    t50.Rows[rowIndex + 1].Cells[colIndex].MarginTop = 5;
                                    t50.Rows[rowIndex + 1].Cells[colIndex].MarginLeft = 5;
                                    t50.Rows[rowIndex + 1].Cells[colIndex].MarginRight = 5;
                                    t50.Rows[rowIndex + 1].Cells[colIndex].MarginBottom = 5;
                                    // A full collection that waits for pending finalizers runs
                                    // after every graph is placed. The radiance graph loop does
                                    // the same.
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();

                                    // Same two-column walk as the photos: after the right column,
                                    // move down to the next caption/picture pair.
                                    colIndex += 1;
                                    if (colIndex > 1)
                                    {
                                        colIndex = 0;
                                        rowIndex += 2;
                                    }
                                }

                                lastMP.InsertTableBeforeSelf(t50).AutoFit = Novacode.AutoFit.Window;

                            }

                            // After the ultraviolet block, an empty paragraph and a page break
                            // close the page.
                            lastMP.InsertParagraphBeforeSelf(string.Empty);
                            lastMP.InsertParagraphBeforeSelf(string.Empty).InsertPageBreakAfterSelf();
                        }

                        // The row cursor is reset for the radiance table, which also starts its
                        // data at row 4.
                        lastRow1Table = 4;
                        // Measures with LawLimit "c", "d", "g" or "j" go to the radiance table.
                        var radianceMeasures = mp.DescList[k].List.Where(item => new List<string>() { "c", "d", "g", "j" }.Contains(item.LawLimit.ToString())).ToList();
                        // lista dei punti di misura che hanno come grandezza specifica c (rischio per l’occhio: UV-A 315÷400 nm A, lunghezza d’onda 315÷400 nm, 300÷3000 s; rischio per l’occhio: infrarosso non focalizzato 780÷3000 nm C), d (rischio per l’occhio: infrarosso focalizzato 770÷1400 nm D; rischio per l’occhio e la cute: da 180 a 3000 nm B), g (analisi del rischio Blue Light Hazard rif. D.Lgs 81/08 Titolo VIII Capo V Allegato XXXVII Pag.8; normativa CEI EN 62471-5 del settembre 2015) e j (rischio per l’occhio ELI).    
                        if (radianceMeasures.Count > 0)
                        {

                            // Only these four graph types belong to the radiance section.
                            var radianceGraphs = mp.DescList[k].GraphsList.ToList().Where(item => new List<string>() { "Radianza", "Spettro Pesato - Bλ", "Spettro Pesato - Rλ 'g'", "Spettro Pesato - Rλ 'j'" }.Contains(item.GraphType.ToString())).ToList();

                            // This table has seven columns instead of eight, with no separate
                            // exposure column. The value sits in column 3 and the limit in column
                            // 4. Three measures give 4 + 6 = 10 rows.
                            var t6 = document.AddTable(4 + radianceMeasures.Count * 2, 7);

                            t6.Alignment = Novacode.Alignment.center;
                            t6.SetColumnWidth(0, (800));
                            t6.SetColumnWidth(1, (800));
                            t6.SetColumnWidth(2, (500));
                            t6.SetColumnWidth(3, (1600));
                            t6.SetColumnWidth(4, (700));
                            t6.SetColumnWidth(5, (700));
                            t6.SetColumnWidth(6, (400));

                            // Rows 0, 1 and 3 span all seven columns.
                            MergeAndFormatCells(t6.Rows[0], 0, 6);
                            MergeAndFormatCells(t6.Rows[1], 0, 6);
                            MergeAndFormatCells(t6.Rows[3], 0, 6);

                            SetCellProperties(t6.Rows[0].Cells[0], "RADIANZA", 11, GlobalConstants.White, GlobalConstants.DarkGrey127, true, margins, "center");
                            SetCellProperties(t6.Rows[1].Cells[0], "VALORI MISURATI - RISULTATI - VERIFICHE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[0], "Limiti di esposizione\n(Tab 1.1)", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[1], "Δt di riferi-mento e/o di calcolo", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[2], "Curva Applicata", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[3], "Radianza Efficace nell’intervallo di riferimento", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[4], "Valore Limite di esposizione", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[5], "Esito", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            SetCellProperties(t6.Rows[2].Cells[6], "Δt Limite", 8, "", GlobalConstants.LightGrey217, false, margins, "center");
                            
                            // The band label for this table is "VISIBILE + INFRAROSSO(A)".
                            SetCellProperties(t6.Rows[3].Cells[0], "VISIBILE + INFRAROSSO(A)", 10, "", GlobalConstants.LightGrey217, true, margins, "center");

                            for (var j = 0; j < radianceMeasures.Count; j++)
                            {
                                var lawLimit = radianceMeasures[j].LawLimit.ToString();
                                var pointFields = GetPointFields(radianceMeasures[j].LawLimit);

                                t6.MergeCellsInColumn(0, lastRow1Table, lastRow1Table + 1);
                                t6.MergeCellsInColumn(1, lastRow1Table, lastRow1Table + 1);
                                t6.MergeCellsInColumn(2, lastRow1Table, lastRow1Table + 1);
                                // Every column except 3 is merged over the measure's two rows.
                                // Column 3 holds the radiance label on top and the value below.
                                t6.MergeCellsInColumn(4, lastRow1Table, lastRow1Table + 1);
                                t6.MergeCellsInColumn(5, lastRow1Table, lastRow1Table + 1);
                                t6.MergeCellsInColumn(6, lastRow1Table, lastRow1Table + 1);


                                SetCellProperties(t6.Rows[lastRow1Table].Cells[0], $"Punto '{lawLimit}'\n{pointFields.PointDescription}\n{radianceMeasures[j].WaveLenght}", 8, "", "", true, margins, "center");
                                SetCellProperties(t6.Rows[lastRow1Table].Cells[1], radianceMeasures[j].Time + " " + radianceMeasures[j].UnitTime, 9, "", "", true, margins, "center");
                                SetCellProperties(t6.Rows[lastRow1Table].Cells[2], pointFields.AppliedCurve, 11, "", "", false, margins, "center");
                                SetCellProperties(t6.Rows[lastRow1Table].Cells[3], pointFields.Radiance, 8, "", "", false, margins, "center");
                                // The printed radiance value is FinalValue in W/sr·m^2, not Value.
                                SetCellProperties(t6.Rows[lastRow1Table + 1].Cells[3], radianceMeasures[j].FinalValue.ToString("0.00E+00"), 9, "", "", true, margins, "center");
                                SetCellProperties(t6.Rows[lastRow1Table + 1].Cells[3], " W/sr·m^2", 9, "", "", false, margins, "center");

                                // Here CountsValue is passed to the limit cell. In the other two
                                // tables it went to the exposure value cell.
                                SetCellProperties(t6.Rows[lastRow1Table].Cells[4], radianceMeasures[j].LimitValue.ToString(), 8, "", "", true, margins, "center", radianceMeasures[j].CountsValue);
                                SetCellProperties(t6.Rows[lastRow1Table].Cells[4], " W/sr·m^2", 8, "", "", false, margins, "center");
                                string outcome;
                                string outcomeColor;
                                // Same outcome rule as the other two tables.
                                if (radianceMeasures[j].Outcome || radianceMeasures[j].CountsValue)
                                {
                                    outcome = "POSITIVO";
                                    if (radianceMeasures[j].CountsValue)
                                    {
                                        outcome += " Par. 8.1 Lettera 'b'";
                                    }
                                    outcomeColor = GlobalConstants.Success;
                                }
                                else
                                {
                                    outcome = "NEGATIVO";
                                    outcomeColor = GlobalConstants.Danger;

                                    // Same two-entry conclusion pattern, with the limit letter
                                    // "c", "d", "g" or "j".
                                    _conclusions.Add($"Punto di misura {titleText} - Pt {lawLimit};");

                                    if (radianceMeasures[j].TimeLimit == null)
                                    {
                                        _conclusions.Add("Tempo massimo di esposizione senza DPI: N/A");
                                    }
                                    else
                                    {
                                        _conclusions.Add("Tempo massimo di esposizione senza DPI: " + radianceMeasures[j].TimeLimit);
                                    }


                                }
                                SetCellProperties(t6.Rows[lastRow1Table].Cells[5], outcome, 8, outcomeColor, "", true, margins, "center");
                                // Column 6 is the Δt limit here, because this table has one column
                                // fewer.
                                if (!radianceMeasures[j].CountsValue)
                                {
                                    SetCellProperties(t6.Rows[lastRow1Table].Cells[6], radianceMeasures[j].TimeLimit, 8, outcomeColor, "", true, margins, "center");
                                }
                                
                                lastRow1Table = lastRow1Table + 2;
                            }


                            // The radiance table goes in after any infrared and ultraviolet pages
                            // of the same position.
                            lastMP.InsertTableBeforeSelf(t6).AutoFit = Novacode.AutoFit.Window;

                            // A radiance graph table is added only when the position has graphs of
                            // the radiance types.
                            if (radianceGraphs.Count > 0)
                            {
                                int graphRows = 0;
                                int graphCount = radianceGraphs.Count;
                                if (graphCount > 0)
                                {
                                    // Same sizing as the ultraviolet graph table: 1 heading row
                                    // plus 2 rows per pair of graphs.
                                    graphRows = (int)Math.Ceiling(graphCount / 2d) * 2 + 1;
                                }

                                var t60 = document.AddTable(graphRows, 2);
                                t60.Alignment = Novacode.Alignment.center;
                                t60.SetColumnWidth(0, (2750));
                                t60.SetColumnWidth(1, (2750));
                                MergeAndFormatCells(t60.Rows[0], 0, 1);

                                SetCellProperties(t60.Rows[0].Cells[0], "SPETTRI DI RADIANZA", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

                                int rowIndex = 1;
                                int colIndex = 0;

                                for (var graphIndex = 0; graphIndex < radianceGraphs.Count; graphIndex++)
                                {
                                    var loc = radianceGraphs[graphIndex].Location;
                                    // The "Radianza" type gets a fixed caption; the other types
                                    // are shown in upper case.
                                    var graphTitle = radianceGraphs[graphIndex].GraphType == "Radianza" ? "RADIANZA SPETTRALE MISURATA" : radianceGraphs[graphIndex].GraphType.ToUpper();
                                    SetCellProperties(t60.Rows[rowIndex].Cells[colIndex], graphTitle, 10, "", GlobalConstants.LightGrey242, true, margins, "center");


                                    Novacode.Picture photo;

                                    try
                                    {
                                        // As with irradiance graphs, a load failure becomes an
                                        // exception that gives the point number.
                                        photo = PicFromFile(radianceGraphs[graphIndex].Location, document);
                                    }
                                    catch (Exception)
                                    {
                                        throw new Exception("Si è verificato un problema con l'inserimento del grafico a livello del punto di misura " + (i + 1) + "; controllare la lista dei grafici e verificare che i file associati siano inseriti e aggiornati.");
                                    }

                                    // Same aspect-preserving scaling to a height of 200.
                                    photo.Width = photo.Width * 200 / photo.Height;
                                    photo.Height = 200;
                                    t60.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().AppendPicture(photo);
                                    t60.Rows[rowIndex + 1].Cells[colIndex].Paragraphs.First().Alignment = Novacode.Alignment.center;

                                    t60.Rows[rowIndex + 1].Cells[colIndex].VerticalAlignment = Novacode.VerticalAlignment.Center;
                                    t60.Rows[rowIndex + 1].Cells[colIndex].MarginTop = 5;
                                    t60.Rows[rowIndex + 1].Cells[colIndex].MarginLeft = 5;
                                    t60.Rows[rowIndex + 1].Cells[colIndex].MarginRight = 5;
                                    t60.Rows[rowIndex + 1].Cells[colIndex].MarginBottom = 5;
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();

                                    colIndex += 1;
                                    if (colIndex > 1)
                                    {
                                        colIndex = 0;
                                        rowIndex += 2;
                                    }
                                }

                                lastMP.InsertTableBeforeSelf(t60).AutoFit = Novacode.AutoFit.Window;

                            }

                            // After the radiance block, an empty paragraph and a page break close
                            // the page.
                            lastMP.InsertParagraphBeforeSelf(string.Empty);
                            lastMP.InsertParagraphBeforeSelf(string.Empty).InsertPageBreakAfterSelf();
                        }
                    }

                    // Reported only when the point has at least one measure.
                    pdc.SetProgress(0.9);
                }

                GC.Collect();

                // Arrivati a questo punto abbiamo fondamentalmente terminato le tabelli delle misure, ma prima di pasare all'ultima parte è necessario
                // inserire la tabella relativa all'indice di rischio per ogni punto di misura.

                lastMP.InsertParagraphBeforeSelf(string.Empty);

                // Risk table layout: row 0 is the title, row 1 holds four headings and rows 2–4
                // hold one band each. Column 0 of rows 2–4 holds the job names; columns 2 and 3 of
                // the band rows get no text here.
                var t7 = document.AddTable(5, 4);

                // Margin pair used by the risk table. The action plan table uses its own pair.
                int[] riskTableMargins = new int[]
                {
                5,
                5
                };

                t7.Alignment = Novacode.Alignment.center;
                t7.SetColumnWidth(0, (1700));
                t7.SetColumnWidth(1, (1000));
                t7.SetColumnWidth(2, (1400));
                t7.SetColumnWidth(3, (1400));
                MergeAndFormatCells(t7.Rows[0], 0, 3);
                // Merges column 0 over rows 2–4, so the job names span the ULTRAVIOLETTO, VISIBILE
                // and INFRAROSSO rows.
                t7.MergeCellsInColumn(0, 2, 4);

                // The title paragraph is inserted before the table, so it appears above it.
                lastMP.InsertParagraphBeforeSelf("Indice di rischio per il punto " + (i + 1).ToString() + "\n").Font(arialFont).FontSize(12).Bold();


                SetCellProperties(t7.Rows[0].Cells[0], "VALUTAZIONE DEL RISCHIO", 11, "", GlobalConstants.LightGrey217, true, riskTableMargins, "center");
                SetCellProperties(t7.Rows[1].Cells[0], "MANSIONI COINVOLTE", 10, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
                SetCellProperties(t7.Rows[1].Cells[1], "RANGE", 10, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
                SetCellProperties(t7.Rows[1].Cells[2], "RISCHIO SENZA\nAZIONI MIGLIORATIVE", 10, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
                SetCellProperties(t7.Rows[1].Cells[3], "RISCHIO CON\nAZIONI MIGLIORATIVE", 10, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
                
                // Job names are the Name of each value in list[i].SelectedJobDescription, one per
                // line. list[i] is the same entry as mp.
                SetCellProperties(t7.Rows[2].Cells[0], string.Join("\n", list[i].SelectedJobDescription.Values.Select(v => v.Name)), 10, "", "", true, riskTableMargins, "left");
                SetCellProperties(t7.Rows[2].Cells[1], "ULTRAVIOLETTO", 9, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
                SetCellProperties(t7.Rows[3].Cells[1], "VISIBILE", 9, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
                SetCellProperties(t7.Rows[4].Cells[1], "INFRAROSSO", 9, "", GlobalConstants.LightGrey242, false, riskTableMargins, "center");
               
                // An empty paragraph after the table separates it from the action plan title.
                lastMP.InsertTableBeforeSelf(t7).AutoFit = Novacode.AutoFit.Window;
                lastMP.InsertParagraphBeforeSelf(string.Empty);

                // ----------------------------------------------------------------------------------
                // ----------------------------------- RIPRISTINO PSR -------------------------------
                // ----------------------------------------------------------------------------------

                lastMP.InsertParagraphBeforeSelf("Misure programmate per il punto " + (i + 1).ToString() + "\n").Font(arialFont).FontSize(12).Bold();

            // Action plan table for this point, with 12 rows in two columns. Row 0 is the title,
            // row 1 the explanatory text, and rows 2–11 label/value pairs.
            var t8 = document.AddTable(12, 2);

            int[] actionPlanMargins = new int[]
            {
            5,
            5
            };

            t8.Alignment = Novacode.Alignment.center;
            t8.SetColumnWidth(0, (2000));
            t8.SetColumnWidth(1, (3500));

            // Rows 0 and 1 span both columns.
            MergeAndFormatCells(t8.Rows[0], 0, 1);
            MergeAndFormatCells(t8.Rows[1], 0, 1);

            // Column 0 of rows 5–8 is merged, so the DPI label covers the OCCHI and CUTE
            // sub-headings and their value rows.
            t8.MergeCellsInColumn(0, 5, 8);



            SetCellProperties(t8.Rows[0].Cells[0], "PROGRAMMA DI AZIONE E PIANO DI MIGLIORAMENTO", 11, "", GlobalConstants.LightGrey217, true, actionPlanMargins, "center");
            SetCellProperties(t8.Rows[1].Cells[0], "Nella presente tabella sono riportate le misure attuate o da attuare in funzione dei risultati strumentali riscontrati per il presente punto e dei tempi di esposizione dichiarati dai referenti aziendali.", 9, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");

            SetCellProperties(t8.Rows[2].Cells[0], "SORVEGLIANZA SANITARIA", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[2].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            SetCellProperties(t8.Rows[3].Cells[0], "SEGNALETICA", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[3].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            SetCellProperties(t8.Rows[4].Cells[0], "INFORMAZIONE E FORMAZIONE", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[4].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            SetCellProperties(t8.Rows[5].Cells[0], "DISPOSITIVI DI PROTEZIONE INDIVIDUALE (DPI)", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            // Within the DPI block, rows 5 and 7 hold the OCCHI and CUTE sub-headings, and rows 6
            // and 8 are empty value cells.
            SetCellProperties(t8.Rows[5].Cells[1], "OCCHI", 10, "", GlobalConstants.LightGrey242, false, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[6].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[7].Cells[1], "CUTE", 10, "", GlobalConstants.LightGrey242, false, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[8].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            SetCellProperties(t8.Rows[9].Cells[0], "DISPOSITIVI DI PROTEZIONE COLLETTIVA (DPC)", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[9].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            SetCellProperties(t8.Rows[10].Cells[0], "DIVIETI", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[10].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            // The last row holds the recommended improvements label with an empty value cell.
            SetCellProperties(t8.Rows[11].Cells[0], "INTERVENTI MIGLIORATIVI CONSIGLIATI PER IL CONTROLLO E LA RIDUZIONE DEL RISCHIO", 10, "", GlobalConstants.LightGrey242, true, actionPlanMargins, "left");
            SetCellProperties(t8.Rows[11].Cells[1], "", 10, "", "", false, actionPlanMargins, "left");

            // The action plan closes the point's section. The empty paragraph after it comes
            // before the next point's page break.
            lastMP.InsertTableBeforeSelf(t8).AutoFit = Novacode.AutoFit.Window;

            lastMP.InsertParagraphBeforeSelf(string.Empty);

                // ----------------------------------------------------------------------------------
                // ---------------------------------- Fine RIPRISTINO PSR ---------------------------
                // ----------------------------------------------------------------------------------

        }
            // After all points, every occurrence of "MeasuresPoint" is replaced with empty text.
            // The anchor paragraph stays in the document but no longer shows the marker.
            document.ReplaceText("MeasuresPoint", "", false, RegexOptions.None, null, null, MatchFormattingOptions.SubsetMatch, true);
        }
    }
}
