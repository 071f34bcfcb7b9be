/*
 * Builds the improvement-plan table of a DocX report and puts it where a paragraph contains the
 * text "improvementPlanTable". The measure points are split into three groups by method name: low
 * frequency, static field and high frequency. Each group is also filtered to the points that have
 * a used measure with a negative outcome. The row count is worked out from those counts before any
 * cell is written. Each group then gets two title rows, followed either by a two-row column header
 * with one row per failing point, or by a single explanatory note. The finished table goes in
 * front of the tag paragraph, and the tag text is blanked throughout the document.
 */
using GalaSoft.MvvmLight.Messaging;
using Novacode;
using PelnoDor.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Odbc;
using System.Linq;
using System.Windows.Controls;

namespace PelnoDor.Models
{
    partial class CEMDocXGenerator
    {
        /// <summary>
        /// Returns without changing the document when no paragraph contains the tag. The order of
        /// list matters, because each point's ID in the table is its 1-based position in list.
        /// </summary>
        private void InsertImprovementPlanTable(DocX document, ObservableCollection<MeasurePointCEM> list)
        {
            // This starting value only gives the variable a definite assignment. It is used only
            // when tagFound is true, so the tag paragraph always replaces it. Last() still throws
            // on a document with no paragraphs.
            Paragraph placeholder = document.Paragraphs.Last();
            bool tagFound = false;

            //Cerchiamo tag
            foreach (Paragraph p in document.Paragraphs)
            {
                // The loop has no break, so if several paragraphs contain the tag, the last one
                // becomes the insertion point. The match is case-sensitive.
                if (p.Text.Contains("improvementPlanTable"))
                {
                    placeholder = p;
                    tagFound = true;
                }
            }

            //Tag non trovato
            if (!tagFound)
                return;

            // A point is in a group when any of its descriptions has a method with one of the
            // group's exact names and at least one used measure. The OverLimit list adds the
            // condition that such a used measure has OutCome false, so it is always a subset of
            // the plain list. A point with methods of several kinds lands in several groups and
            // gets a row in each section.
            List<MeasurePointCEM> lowFrequencyPoints = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => (me.Name == "Picco ponderato" || me.Name == "Analisi in frequenza o Wideband") && me.MeasuresList.Any(meas => meas.IsUsed)))).ToList();
            List<MeasurePointCEM> lowFrequencyPointsOverLimit = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => (me.Name == "Picco ponderato" || me.Name == "Analisi in frequenza o Wideband") && me.MeasuresList.Any(meas => meas.IsUsed && !meas.OutCome)))).ToList();
            List<MeasurePointCEM> staticFieldPoints = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Campo statico" && me.MeasuresList.Any(meas => meas.IsUsed)))).ToList();
            List<MeasurePointCEM> staticFieldPointsOverLimit = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Campo statico" && me.MeasuresList.Any(meas => meas.IsUsed && !meas.OutCome)))).ToList();
            List<MeasurePointCEM> highFrequencyPoints = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Alta frequenza" && me.MeasuresList.Any(meas => meas.IsUsed)))).ToList();
            List<MeasurePointCEM> highFrequencyPointsOverLimit = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Alta frequenza" && me.MeasuresList.Any(meas => meas.IsUsed && !meas.OutCome)))).ToList();


            // Counts the variable rows apart from data rows: 2 for a section with failing points
            // (its column header), or 1 for its note row.
            int spaceTaken = 0;

            if (lowFrequencyPointsOverLimit.Any())
                spaceTaken += 2;
            else
                spaceTaken += 1;

            if (staticFieldPointsOverLimit.Any())
                spaceTaken += 2;
            else
                spaceTaken += 1;

            if (highFrequencyPointsOverLimit.Any())
                spaceTaken += 2;
            else
                spaceTaken += 1;

            // The rows are 1 main title, plus 2 title rows for each of the three sections, plus
            // spaceTaken, plus one data row per failing point. Example: 2 failing low-frequency
            // points, none static, 1 high-frequency gives spaceTaken 2+1+2 = 5 and 1+6+5+2+0+1 =
            // 15 rows. The writing below fills rows 0-6, 7-9 and 10-14. Any change to the section
            // layout must keep this formula equal to the rows written, or Rows[rowIndex] goes out
            // of range or rows are left empty.
            Table tableA = document.AddTable(1 + 6 + spaceTaken + lowFrequencyPointsOverLimit.Count + staticFieldPointsOverLimit.Count + highFrequencyPointsOverLimit.Count, 7);
            // The same pair is passed to every SetCellProperties call in this table.
            int[] margins = { 5, 5 };

            tableA.Alignment = Alignment.center;
            // Column 0 holds only the point ID, so it is narrower than the six content columns.
            tableA.SetColumnWidth(0, 400);
            tableA.SetColumnWidth(1, 750);
            tableA.SetColumnWidth(2, 750);
            tableA.SetColumnWidth(3, 750);
            tableA.SetColumnWidth(4, 750);
            tableA.SetColumnWidth(5, 750);
            tableA.SetColumnWidth(6, 750);


            // This is the write cursor. Calls that use rowIndex++ as an index fill the current row
            // and then move down one, so it always points at the next unused row.
            int rowIndex = 0;

            // Full-width rows are merged across columns 0 to 6, and their text goes into Cells[0].
            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "PIANO DI MIGLIORAMENTO", 16, "", GlobalConstants.LightGrey166, true, margins, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Sorgenti di campo elettrico e magnetico variabili in bassa frequenza (1 Hz – 10 MHz)", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Effetti diretti sulla salute: stimolazione del sistema nervoso. (Vedi cap. 4.1)", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
            if (lowFrequencyPointsOverLimit.Any())
            {
                // Builds a two-row header. Columns 5-6 of the first row are joined under "Misure
                // di miglioramento", with "Lavoratori" and "Popolazione" below them in the second
                // row. Columns 0-4 are each merged down across both rows, so their titles fill two
                // rows of height.
                MergeAndFormatCells(tableA.Rows[rowIndex], 5, 6);
                tableA.MergeCellsInColumn(0, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[0], "ID punto di misura", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(1, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[1], "Sorgente", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(2, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[2], "Marca / Modello", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(3, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[3], "Reparto", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(4, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Segnaletica", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex].Cells[5], "Misure di miglioramento", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[5], "Lavoratori", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[6], "Popolazione", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                // Skips both header rows to reach the first data row.
                rowIndex += 2;
                foreach (MeasurePointCEM m in lowFrequencyPointsOverLimit)
                {
                    // The ID is the point's index in the full list plus one, not in the filtered
                    // list, so a point has the same number in every section. IndexOf finds the
                    // first equal element, so duplicate entries in list would share one ID.
                    SetCellProperties(tableA.Rows[rowIndex].Cells[0], (list.IndexOf(m) + 1).ToString(), 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[1], m.Type, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[2], m.BrandModel, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[3], m.Place, 10, "", "", true, margins, "center");
                    // The four sign images below are appended to this cell's last paragraph, after
                    // this text.
                    SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Applicare la seguente segnaletica in prossimità della sorgente e/o all’ingresso del locale\n", 10, "", "", true, margins, "center");
                    // Every row loads each image again from the Helpers folder under the
                    // application base directory. The size is scaled to 18% by multiplying before
                    // dividing, for example a width of 500 becomes 500*18/100 = 90.
                    var strongMagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/strongmagneticfields.png", document);
                    strongMagneticFieldsSign.Width = strongMagneticFieldsSign.Width * 18 / 100;
                    strongMagneticFieldsSign.Height = strongMagneticFieldsSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(strongMagneticFieldsSign);

                    var electromagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/electromagneticfields.png", document);
                    electromagneticFieldsSign.Width = electromagneticFieldsSign.Width * 18 / 100;
                    electromagneticFieldsSign.Height = electromagneticFieldsSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(electromagneticFieldsSign);

                    var pacemakerSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/pacemaker.png", document);
                    pacemakerSign.Width = pacemakerSign.Width * 18 / 100;
                    pacemakerSign.Height = pacemakerSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(pacemakerSign);

                    var prosthesisSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/protesi.png", document);
                    prosthesisSign.Width = prosthesisSign.Width * 18 / 100;
                    prosthesisSign.Height = prosthesisSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(prosthesisSign);

                    // Centres the paragraph that now holds the text and the four signs.
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                    // Each failing point takes exactly one row, which matches the per-point term
                    // in the row count.
                    rowIndex++;
                }
            }
            else
            {
                // With no failing points, the section has one full-width note. If the group has
                // used measures, the note says no improvement plan is needed. If the group has
                // none at all, the note says no measurement is needed.
                MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
                if (lowFrequencyPoints.Any())
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in bassa frequenza per cui è necessario un piano di miglioramento.", 11, "", "", false, margins, "center", false, true);
                else
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in bassa frequenza per cui è necessaria la misurazione.", 11, "", "", false, margins, "center", false, true);
            }

            // The static-field section follows straight after the low-frequency rows, with the
            // same title, header, data and note layout.
            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Sorgenti di campo magnetico statico e corrente continua (0-1 Hz)", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Effetti diretti sulla salute: vertigini e nausea. (Vedi cap. 4.1)", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
            // The header is built the same way as in the low-frequency section: columns 0-4 merged
            // down, and columns 5-6 joined in the first row.
            if (staticFieldPointsOverLimit.Any())
            {

                MergeAndFormatCells(tableA.Rows[rowIndex], 5, 6);
                tableA.MergeCellsInColumn(0, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[0], "ID punto di misura", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(1, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[1], "Sorgente", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(2, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[2], "Marca / Modello", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(3, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[3], "Reparto", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(4, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Segnaletica", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex].Cells[5], "Misure di miglioramento", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[5], "Lavoratori", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[6], "Popolazione", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                rowIndex += 2;

                // The IDs again come from the point's position in the full list, so a point that
                // also failed at low frequency shows the same number here.
                foreach (MeasurePointCEM m in staticFieldPointsOverLimit)
                {
                    SetCellProperties(tableA.Rows[rowIndex].Cells[0], (list.IndexOf(m) + 1).ToString(), 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[1], m.Type, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[2], m.BrandModel, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[3], m.Place, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Applicare la seguente segnaletica in prossimità della sorgente e/o all’ingresso del locale\n", 10, "", "", true, margins, "center");

                    var strongMagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/strongmagneticfields.png", document);
                    strongMagneticFieldsSign.Width = strongMagneticFieldsSign.Width * 18 / 100;
                    strongMagneticFieldsSign.Height = strongMagneticFieldsSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(strongMagneticFieldsSign);

                    var electromagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/electromagneticfields.png", document);
                    electromagneticFieldsSign.Width = electromagneticFieldsSign.Width * 18 / 100;
                    electromagneticFieldsSign.Height = electromagneticFieldsSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(electromagneticFieldsSign);

                    var pacemakerSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/pacemaker.png", document);
                    pacemakerSign.Width = pacemakerSign.Width * 18 / 100;
                    pacemakerSign.Height = pacemakerSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(pacemakerSign);

                    var prosthesisSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/protesi.png", document);
                    prosthesisSign.Width = prosthesisSign.Width * 18 / 100;
                    prosthesisSign.Height = prosthesisSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(prosthesisSign);

                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                    rowIndex++;
                }
            }
            else
            {
                // The note depends on staticFieldPoints. It says an improvement plan is not needed
                // when static-field measures exist, and measurement is not needed when none do.
                MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
                if (staticFieldPoints.Any())
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo magnetico statico e corrente continua per cui è necessario un piano di miglioramento.", 11, "", "", false, margins, "center", false, true);
                else
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo magnetico statico e corrente continua per cui è necessaria la misurazione.", 11, "", "", false, margins, "center", false, true);
            }

            // The high-frequency section is the last one. After it, rowIndex equals the row count
            // passed to AddTable.
            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Sorgenti di campo elettromagnetico in alta frequenza (10 MHz – 7 GHz)", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Effetti diretti sulla salute: riscaldamento dei tessuti. (Vedi cap. 4.1)", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
            if (highFrequencyPointsOverLimit.Any())
            {
                // This is the same two-row header layout, with its merges done before the titles
                // are written.
                MergeAndFormatCells(tableA.Rows[rowIndex], 5, 6);
                tableA.MergeCellsInColumn(0, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[0], "ID punto di misura", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(1, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[1], "Sorgente", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(2, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[2], "Marca / Modello", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(3, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[3], "Reparto", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                tableA.MergeCellsInColumn(4, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Segnaletica", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex].Cells[5], "Misure di miglioramento", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[5], "Lavoratori", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[6], "Popolazione", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
                rowIndex += 2;
                // Writes one row per failing high-frequency point, with the same ID rule and the
                // same four signs as the other sections.
                foreach (MeasurePointCEM m in highFrequencyPointsOverLimit)
                {
                    SetCellProperties(tableA.Rows[rowIndex].Cells[0], (list.IndexOf(m) + 1).ToString(), 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[1], m.Type, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[2], m.BrandModel, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[3], m.Place, 10, "", "", true, margins, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Applicare la seguente segnaletica in prossimità della sorgente e/o all’ingresso del locale\n", 10, "", "", true, margins, "center");
                    var strongMagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/strongmagneticfields.png", document);
                    strongMagneticFieldsSign.Width = strongMagneticFieldsSign.Width * 18 / 100;
                    strongMagneticFieldsSign.Height = strongMagneticFieldsSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(strongMagneticFieldsSign);

                    var electromagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/electromagneticfields.png", document);
                    electromagneticFieldsSign.Width = electromagneticFieldsSign.Width * 18 / 100;
                    electromagneticFieldsSign.Height = electromagneticFieldsSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(electromagneticFieldsSign);

                    var pacemakerSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/pacemaker.png", document);
                    pacemakerSign.Width = pacemakerSign.Width * 18 / 100;
                    pacemakerSign.Height = pacemakerSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(pacemakerSign);

                    var prosthesisSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/protesi.png", document);
                    prosthesisSign.Width = prosthesisSign.Width * 18 / 100;
                    prosthesisSign.Height = prosthesisSign.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(prosthesisSign);

                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                    rowIndex++;
                }
            }
            else
            {
                // The note wording depends on whether any high-frequency measure was used at all.
                MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
                if (highFrequencyPoints.Any())
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in alta frequenza per cui è necessario un piano di miglioramento.", 11, "", "", false, margins, "center", false, true);
                else
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in alta frequenza per cui è necessaria la misurazione.", 11, "", "", false, margins, "center", false, true);
            }

            // Marks rows that Word repeats at the top of each page when the table breaks. Rows 0-2
            // are always the main title and the low-frequency titles. The smallest possible table
            // has 1+6+3 = 10 rows, so indexes 3 and 4 always exist.
            tableA.Rows[0].TableHeader = true;
            tableA.Rows[1].TableHeader = true;
            tableA.Rows[2].TableHeader = true;
            // Rows 3 and 4 are the low-frequency column header only when that section has failing
            // points. Otherwise row 3 is its note and row 4 is the static-field title, so they are
            // not repeated.
            tableA.Rows[3].TableHeader = lowFrequencyPointsOverLimit.Any();
            tableA.Rows[4].TableHeader = lowFrequencyPointsOverLimit.Any();

            // Places the table in front of the tag paragraph and sizes it to the page width.
            placeholder.InsertTableBeforeSelf(tableA).AutoFit = AutoFit.Window;

            // Inserted after the table and before the tag paragraph, this blank paragraph keeps
            // the table apart from the following content.
            placeholder.InsertParagraphBeforeSelf(string.Empty);
            // Blanks every occurrence of the tag in the whole document, not only in the
            // placeholder. The tag paragraph stays in the document with empty text.
            document.ReplaceText("improvementPlanTable", "");
        }
    }
}
