/*
 * Builds the tables of a CEM report in a Novacode DocX document from lists of MeasurePointCEM
 * items: evaluated measurement points, sources that were not evaluated, and a chapter of job
 * descriptions. Each method creates a table with AddTable, sets fixed column widths, writes a grey
 * header row through SetCellProperties, then fills one row per item and inserts the table before a
 * paragraph. The second and third methods find that paragraph by scanning for a marker text,
 * return with no change when it is absent, and blank the marker with ReplaceText after inserting.
 * The job-description chapter reads the instance field jobDescriptionList and marks each job by
 * matching its name against the points' selected job keys.
 */
using Novacode;
using PelnoDor.Shared;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelnoDor.Models
{
    // Helper class to manage the generation of DOCX reports for CEM (Campo Elettromagnetico).
    internal partial class CEMDocXGenerator
    {
        // Inserts a table listing evaluated electromagnetic field sources (measurement points).
        private void InsertEvaluatedSourcesTable(DocX document, ObservableCollection<MeasurePointCEM> list, Paragraph par)
        {
            // Create table with a header row plus one row per measurement point
            var table = document.AddTable(1 + list.Count, 6);
            // The same two-element margins array is passed to every cell call in this table,
            // header and body alike.
            int[] margins = new int[] { 5, 5 };
            table.Alignment = Alignment.center;

            // Set column widths
            table.SetColumnWidth(0, 500); //prog n.
            // The six widths add up to 5300 units; changing one shifts the balance of the whole
            // row, since AutoFit later keeps these widths.
            table.SetColumnWidth(1, 1300); // tipologia
            table.SetColumnWidth(2, 850); // marca modello
            table.SetColumnWidth(3, 850); // colloc. azienda
            table.SetColumnWidth(4, 900); // frequenze di funzionamento
            table.SetColumnWidth(5, 900); // mansioni

            // Header row formatting
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[0], "NUMERO PUNTO DI MISURA", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[1], "TIPOLOGIA", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[2], "MARCA E MODELLO (SE PRESENTI)", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[3], "COLLOCAZIONE IN AZIENDA", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[4], "FREQUENZE DI FUNZIONAMENTO", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[5], "Mansioni", 9, "", GlobalConstants.LightGrey217, true, margins, "center");

            // Body rows start at index 1 because row 0 is the header; with 3 points the table has
            // 4 rows and rows 1 to 3 are filled.
            int rowIdx = 1;
            foreach (var item in list)
            {
                // The progressive number comes from IndexOf, which returns the first matching
                // position, so for distinct items it equals rowIdx; a repeated item would show the
                // number of its first occurrence.
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[0], (list.IndexOf(item) + 1).ToString(), 9, "", "", true, margins, "center");
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[1], item.Type, 9, "", "", true, margins, "center");
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[2], item.BrandModel, 9, "", "", false, margins, "center");
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[3], item.Place, 9, "", "", false, margins, "center");
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[4], item.WorkingFrequence, 9, "", "", false, margins, "center");
                // With a null SelectedJobDescription the last cell stays blank; otherwise the
                // names of its values are joined one per line, e.g. two jobs A and B give "A\nB".
                if (item.SelectedJobDescription != null)
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[5], string.Join("\n", item.SelectedJobDescription.Values.Select(v => v.Name)), 9, "", "", false, margins, "center");

                rowIdx++;
            }
            // AutoFit.ColumnWidth keeps the widths set above instead of resizing to content.
            par.InsertTableBeforeSelf(table).AutoFit = AutoFit.ColumnWidth;
        }

        // Inserts a table listing possible field emitting sources that were not evaluated (virtual sources).
        private void InsertNotEvaluatedSourcesTable(DocX document, ObservableCollection<MeasurePointCEM> list, Paragraph placeholder)
        {
            // Check if placeholder "notEvaluatedSourcesTable" exists in the document
            bool placeholderFound = false;
            // The loop never breaks, so if the marker appears in several paragraphs the last one
            // is used, and the placeholder argument is always overwritten when a match exists.
            foreach (Paragraph par in document.Paragraphs)
            {
                if (par.Text.Contains("notEvaluatedSourcesTable"))
                {
                    placeholderFound = true;
                    placeholder = par;
                }
            }
            // Without the marker nothing is inserted, even though a placeholder paragraph was
            // passed in.
            if (!placeholderFound)
            {
                return;
            }

            int virtualPointsCount = list.Count();
            Table table;
            // An empty list still gets two rows: the header plus one row for the fallback message.
            if (virtualPointsCount == 0)
            {
                // No virtual sources - create empty table with message row
                table = document.AddTable(2, 8);
            }
            else
            {
                // One row per virtual point plus the header, e.g. 3 points give 4 rows.
                table = document.AddTable(virtualPointsCount + 1, 8);
            }

            // Table header formatting
            int[] margins = new int[] { 5, 5 };
            table.Alignment = Alignment.center;

            // Define column widths for headers and repeated rows
            table.SetColumnWidth(0, 625); // tipologia di sorgente
            table.SetColumnWidth(1, 680); // collocazione in azienda
            table.SetColumnWidth(2, 600); // mansione
            table.SetColumnWidth(3, 600); // marca e modello
            table.SetColumnWidth(4, 575); // n° di serie
            table.SetColumnWidth(5, 585); // freq. segnale emesso
            table.SetColumnWidth(6, 800); // motivo mancata misura
            table.SetColumnWidth(7, 800); // possibili interventi

            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[0], "Tipologia di sorgente", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[1], "Collocazione in azienda", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[2], "Mansione", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[3], "Marca modello", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[4], "Numero di serie", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[5], "Frequenza segnale emesso", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[6], "Motivo mancata misura", 9, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[7], "Possibili interventi o interventi consigliati", 9, "", GlobalConstants.LightGrey217, true, margins, "center");

            // Fill rows or show fallback message
            if (virtualPointsCount == 0)
            {
                // The message row merges columns 0 to 7 first, so the text written into Cells[0]
                // spans the full table width.
                Row row = table.Rows[1];
                CEMDocXGenerator.MergeAndFormatCells(row, 0, 7);
                // The message uses its own wider first margin value instead of the shared margins
                // array.
                int[] messageMargins = new int[2] { 15, 5 };
                Cell cell = row.Cells[0];
                CEMDocXGenerator.SetCellProperties(cell, "PER IL CASO SPECIFICO NON SONO PRESENTI ULTERIORI SORGENTI POTENZIALMENTE PERICOLOSE OLTRE A QUELLE MISURATE DURANTE IL SOPRALLUOGO", 9, "", "", false, messageMargins, "center");
                // Only the first paragraph of the merged cell is set in italic, which is the one
                // holding the message.
                cell.Paragraphs.First().Italic();
            }
            else
            {
                int rowIdx = 1;
                foreach (var item in list)
                {
                    // Unlike the evaluated table, rows carry no progressive number and the job
                    // column takes the plain Role text instead of the selected job descriptions.
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[0], item.Type, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[1], item.Place, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[2], item.Role, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[3], item.BrandModel, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[4], item.Sn, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[5], item.WorkingFrequence, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[6], item.VirtualReason, 9, "", "", false, margins, "center");
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[7], item.VirtualSuggestedActions, 9, "", "", false, margins, "center");
                    rowIdx++;
                }
            }

            // Final formatting and insertion
            table.Rows[0].TableHeader = true;
            table.Alignment = Alignment.center;
            // The header row is flagged to repeat on each page; after insertion ReplaceText blanks
            // every occurrence of the marker, leaving its paragraph empty below the table.
            placeholder.InsertTableBeforeSelf(table).AutoFit = AutoFit.ColumnWidth;
            document.ReplaceText("notEvaluatedSourcesTable", "");
        }

        #region Chapters
        /// <summary>
        /// Inserts the chapter listing the job descriptions and their potential exposure to the risk
        /// </summary>
        /// <param name="document">Document that has been selected</param>
        /// <param name="list">List of measurement points</param>
        private void InsertJobDescriptionChapter(DocX document, ObservableCollection<MeasurePointCEM> list)
        {
            // The placeholder starts as the last paragraph only so the variable is assigned; it is
            // used only after a marker match replaces it.
            bool placeholderFound = false;
            // Check if the placeholder "JobDescriptionChapter" exists in the document
            Paragraph placeholder = document.Paragraphs.Last();
            // As in the not-evaluated table, the last paragraph containing the marker wins.
            foreach (Paragraph par in document.Paragraphs)
            {
                if (par.Text.Contains("JobDescriptionChapter"))
                {
                    placeholderFound = true;
                    placeholder = par;
                }
            }
            if (!placeholderFound)
            {
                return;
            }

            // Build job description chapter
            if (this.jobDescriptionList == null || !this.jobDescriptionList.Any()) // If no job description, remove the placeholder
            {
                // With no job descriptions the chapter is dropped and only the marker text is
                // cleared.
                document.ReplaceText("JobDescriptionChapter", "");
                return;
            }

            int numRows = this.jobDescriptionList.Count();

            // Insert introductory paragraphs
            Paragraph introParagraph = placeholder.InsertParagraphBeforeSelf(string.Empty, false);
            // The intro text begins and ends with a newline, adding a line break before and after
            // it inside the same paragraph.
            string intro = "\nPer effettuare la valutazione rischi, verranno considerate le mansioni elencate nella tabella di seguito riportata. Nel dettaglio di ciascun punto di misura, vi sono riportate tali mansioni, in modo da associarle all’eventuale rischio riscontrato per il superamento dei valori limite presi in considerazione nel presente documento.\n";
            introParagraph.Append(intro);
            introParagraph.Font(ff);
            introParagraph.FontSize(10);

            // Each InsertParagraphBeforeSelf and InsertTableBeforeSelf places content just before
            // the marker, so the call order fixes the document order: intro, blank line, table,
            // blank line, marker.
            Paragraph blankBeforeTable = placeholder.InsertParagraphBeforeSelf(string.Empty, false);
            blankBeforeTable.Font(ff);
            blankBeforeTable.FontSize(10);

            // Build job descriptions table
            Table table = document.AddTable(numRows + 1, 3);
            int[] margins = new int[] { 5, 5 };
            table.Alignment = Alignment.center;

            table.SetColumnWidth(0, 2150); // mansione
            table.SetColumnWidth(1, 1200); // descrizione
            table.SetColumnWidth(2, 1650); // esposizione

            // Header cells use size 11 while body cells use 9.
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[0], "MANSIONE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[1], "DESCRIZIONE", 11, "", GlobalConstants.LightGrey217, true, margins, "center");
            CEMDocXGenerator.SetCellProperties(table.Rows[0].Cells[2], "POTENZIALE ESPOSIZIONE AL RISCHIO", 11, "", GlobalConstants.LightGrey217, true, margins, "center");

            int rowIdx = 1;
            foreach (var jd in this.jobDescriptionList)
            {
                // A point counts for this job when its SelectedJobDescription is not null and has
                // a key equal to the job name ignoring case, e.g. key "saldatore" matches name
                // "Saldatore"; points with a null dictionary are skipped.
                var listWithJobDescription = list.Where(mp => mp.SelectedJobDescription != null && mp.SelectedJobDescription.Keys.Any(k => k.ToUpper() == jd.Name.ToUpper())).ToList();
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[0], jd.Name, 9, "", "", false, margins, "left");
                CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[1], jd.Description, 9, "", "", false, margins, "left");
                // Exposure is "SI" when at least one point matches and "NO" otherwise, both
                // written in bold.
                if (listWithJobDescription.Any())
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[2], "SI", 9, "", "", true, margins, "center");
                else
                    CEMDocXGenerator.SetCellProperties(table.Rows[rowIdx].Cells[2], "NO", 9, "", "", true, margins, "center");

                rowIdx++;
            }
            table.Rows[0].TableHeader = true;
            table.Alignment = Alignment.center;
            placeholder.InsertTableBeforeSelf(table).AutoFit = AutoFit.ColumnWidth;

            // Created after the table is inserted, so this blank paragraph lands between the table
            // and the marker.
            Paragraph blankAfterTable = placeholder.InsertParagraphBeforeSelf(string.Empty, false);
            blankAfterTable.Font(ff);
            blankAfterTable.FontSize(10);

            // Clearing the marker last keeps it available as the anchor for all the insertions
            // above.
            document.ReplaceText("JobDescriptionChapter", "");
        }


        #endregion Chapters
    }
}
