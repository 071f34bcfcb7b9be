/*
 * Builds four report tables in a Word document with the Novacode DocX library, from a collection
 * of measure points, and places each table where a placeholder word sits in the template. Each
 * method scans all paragraphs for its own placeholder and keeps the last paragraph that contains
 * it, returning at once if none does. It then builds the table with fixed column widths and header
 * cells through the shared SetCellProperties and MergeAndFormatCells helpers, inserts it before
 * that paragraph, and blanks the placeholder text with ReplaceText. The placeholder paragraph
 * itself stays as an empty anchor. InsertConclusionTables also clears the conclusionsToAdd field,
 * and InsertJobDescriptionChapter reads the jobDescriptionList and arialFont fields as well as its
 * arguments.
 */
using FastExcel;
using Novacode;
using OxyPlot;
using OxyPlot.Axes;
using PelnoDor.Shared;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO.Packaging;
using System.IO.Ports;
using System.Linq;
using System.Security.Policy;

namespace PelnoDor.Models
{
    internal partial class DocXGenerator
    {        
        private void InsertImprovementPlanTable(DocX document, ObservableCollection<MeasurePointROA> list)
        {
            // Defaults to the document's final paragraph but is only used once a placeholder match
            // has set it; with several matches, the last one in document order wins.
            var last = document.Paragraphs.Last();
            var found = false;
            foreach (var item in document.Paragraphs)
            {
                if (item.Text.Contains("improvementPlanTable"))
                {
                    found = true;
                    last = item;
                }
            }
            // Without the placeholder the template has no slot for this table, so nothing is added
            // and the document is left as it was.
            if(!found)
                return;
            // Two header rows plus two rows per measure point, ten columns; e.g. 3 points give 2 +
            // 6 = 8 rows, and an empty list gives just the two header rows.
            var t = document.AddTable(2+(list.Count*2), 10);
            int[] margins = new int[] { 5, 5 };
            t.Alignment = Alignment.center;
            t.SetColumnWidth(0, 250);
            t.SetColumnWidth(1, 650);
            t.SetColumnWidth(2, 700);
            t.SetColumnWidth(3, 500);
            t.SetColumnWidth(4, 500);
            t.SetColumnWidth(5, 600);
            t.SetColumnWidth(6, 350);
            t.SetColumnWidth(7, 350);
            t.SetColumnWidth(8, 400);
            t.SetColumnWidth(9, 600);
            // Row 0 columns 5 to 9 carry the group heading over the four measures; the row 1 call
            // on 6–7 and the header indices 5 to 8 used below must stay in step with the cells
            // these calls leave in each row.
            MergeAndFormatCells(t.Rows[0], 5, 9);
            MergeAndFormatCells(t.Rows[1], 6, 7);
            // The first five columns span both header rows, so their titles are written once, in
            // row 0.
            t.MergeCellsInColumn(0, 0, 1);
            t.MergeCellsInColumn(1, 0, 1);
            t.MergeCellsInColumn(2, 0, 1);
            t.MergeCellsInColumn(3, 0, 1);
            t.MergeCellsInColumn(4, 0, 1);
            SetCellProperties(t.Rows[0].Cells[0], "Punto di misura", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[1], "REPARTO", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[2], "SORGENTE", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[3], "TEMPO MAX DI ESPOSIZIONE SENZA DPI/DPC", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[4], "TIPO DI RADIAZIONE OTTICA & RANGE", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[5], "MISURE DI MIGLIORAMENTO DA ATTUARE", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[5], "SEGNALETICA", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[6], "DPI", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[7], "DPC", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[8], "AZIONI SPECIFICHE", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            // index is the 1-based point number shown in column 0; rowIndex starts below the two
            // header rows and advances by two per point.
            var index = 1;
            var rowIndex = 2;
            foreach (var mp in list)
            {
                // Point k (0-based) owns rows 2+2k and 3+2k, and columns 0 to 5 are merged across
                // that pair so only column 6 shows two lines; e.g. the third point uses rows 6 and
                // 7.
                t.MergeCellsInColumn(0, rowIndex, rowIndex+1);
                t.MergeCellsInColumn(1, rowIndex, rowIndex+1);
                t.MergeCellsInColumn(2, rowIndex, rowIndex+1);
                t.MergeCellsInColumn(3, rowIndex, rowIndex+1);
                t.MergeCellsInColumn(4, rowIndex, rowIndex+1);
                t.MergeCellsInColumn(5, rowIndex, rowIndex + 1);

                SetCellProperties(t.Rows[rowIndex].Cells[0], $"{index}", 9, "", "", true, margins, "center", false);
                // Place, Type, BrandModel and WorkingFrequence are upper-cased, so each must be
                // non-null or ToUpper throws.
                SetCellProperties(t.Rows[rowIndex].Cells[1], $"{mp.Place.ToUpper()}", 9, "", "", true, margins, "center", false);
                SetCellProperties(t.Rows[rowIndex].Cells[2], $"{mp.Type.ToUpper()}\n\r", 9, "", "", true, margins, "center", false);
                // A second call targets the same cell for the brand/model text, with the flag
                // after the colour set to false; column 4 below is handled the same way with a
                // fixed label and the working frequency.
                SetCellProperties(t.Rows[rowIndex].Cells[2], $"{mp.BrandModel.ToUpper()}", 9, "", "", false, margins, "center", false);
                SetCellProperties(t.Rows[rowIndex].Cells[4], $"Incoerente\n\r", 9, "", "", true, margins, "center", false);
                SetCellProperties(t.Rows[rowIndex].Cells[4], $"{mp.WorkingFrequence.ToUpper()}", 9, "", "", false, margins, "center", false);
                // The upper row of each pair gets OCCHI and the lower row CUTE in column 6, both
                // shaded; columns 3, 5 and 7 to 9 get no text here.
                SetCellProperties(t.Rows[rowIndex].Cells[6], "OCCHI", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);
                SetCellProperties(t.Rows[rowIndex + 1 ].Cells[6], "CUTE", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);
                index++;
                rowIndex += 2;
            }
            // Inserting before the placeholder paragraph puts the table where the marker was; the
            // empty paragraph inserted next sits between the table and that paragraph.
            last.InsertTableBeforeSelf(t).AutoFit = AutoFit.Contents;
            last.InsertParagraphBeforeSelf("", false);
            // Clears every occurrence of the marker in the document, leaving its paragraph in
            // place but empty.
            document.ReplaceText("improvementPlanTable", "");
        }
        private void InsertConclusionTables(DocX document, ObservableCollection<MeasurePointROA> list)
        {
            var found = false;
            var last = document.Paragraphs.Last();
            foreach (var item in document.Paragraphs)
            {
                if (item.Text.Contains("conclusiveTable"))
                {
                    // The conclusionsToAdd field is cleared as soon as the placeholder is seen,
                    // before any table is built.
                    conclusionsToAdd = false;
                    found = true;
                    last = item;
                }
            }

            if (!found)
                return;

            int[] margins = new int[] { 5, 5 };
            // Three header rows (title, headings, sub-headings) plus one row per point; e.g. 4
            // points give 7 rows, with the last point on row 6.
            var t = document.AddTable(3+list.Count, 10);
            t.Alignment = Alignment.center;
            t.SetColumnWidth(0, 400);
            t.SetColumnWidth(1, 700);
            t.SetColumnWidth(2, 500);
            t.SetColumnWidth(3, 500);
            t.SetColumnWidth(4, 500);
            t.SetColumnWidth(5, 500);
            t.SetColumnWidth(6, 500);
            t.SetColumnWidth(7, 500);
            t.SetColumnWidth(8, 500);
            t.SetColumnWidth(9, 500);
            // Row 0 spans all ten columns for the title.
            MergeAndFormatCells(t.Rows[0], 0, 9);
            // Read as indices after each earlier merge, 2–3 covers original columns 2–3 (Si/No),
            // then 3–5 covers original 4–6 (three signage choices), then 4–6 covers original 7–9
            // (three action choices), matching the row 2 sub-headings.
            MergeAndFormatCells(t.Rows[1], 2, 3);
            MergeAndFormatCells(t.Rows[1], 3, 5);
            MergeAndFormatCells(t.Rows[1], 4, 6);
            // The point number and department/source headings span rows 1 and 2, since they have
            // no sub-headings.
            t.MergeCellsInColumn(0, 1, 2);
            t.MergeCellsInColumn(1, 1, 2);
            SetCellProperties(t.Rows[0].Cells[0], "TABELLA CONCLUSIVA - ROA INCOERENTI", 11, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[0], "Punto di misura", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[1], "REPARTO/\nSORGENTE", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[2], "SUPERAMENTO\nVLE", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[3], "SEGNALETICA", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);
            SetCellProperties(t.Rows[1].Cells[4], "AZIONI DI MIGLIORAMENTO", 9, "", GlobalConstants.LightGrey242, true, margins, "center", false);

            // Row 2 still uses the original column indices 2 to 9, because only rows 0 and 1 were
            // merged across columns.
            SetCellProperties(t.Rows[2].Cells[2], "Si", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[3], "No", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[4], "Necessaria", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[5], "Consigliata", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[6], "Non necessaria", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[7], "Necessarie", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[8], "Consigliate", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);
            SetCellProperties(t.Rows[2].Cells[9], "Non necessarie", 8, "", GlobalConstants.LightGrey242, false, margins, "center", false);

            var index = 1;
            var rowIndex = 3;
            foreach (var mp in list)
            {
                // Only columns 0 and 1 are filled; columns 2 to 9 stay blank under the Si/No and
                // choice sub-headings.
                SetCellProperties(t.Rows[rowIndex].Cells[0], $"{index}", 9, "", "", true, margins, "center", false);
                // Place, type and brand/model go to the same cell through three calls, the last at
                // size 7; all three must be non-null for ToUpper.
                SetCellProperties(t.Rows[rowIndex].Cells[1], $"{mp.Place.ToUpper()}\n\r", 9, "", "", true, margins, "center", false);
                SetCellProperties(t.Rows[rowIndex].Cells[1], $"{mp.Type.ToUpper()}\n\r", 9, "", "", false, margins, "center", false);
                SetCellProperties(t.Rows[rowIndex].Cells[1], $"{mp.BrandModel.ToUpper()}\n", 7, "", "", false, margins, "center", false);
                index++;
                rowIndex += 1;
            }
            // Unlike the improvement plan table, no empty paragraph follows this table.
            last.InsertTableBeforeSelf(t).AutoFit = AutoFit.Contents;
            document.ReplaceText("conclusiveTable", "");
        }
        private void InsertNotEvaluatedSourcesTable(DocX document, ObservableCollection<MeasurePointROA> list)
        {
            var found = false;
            var last = document.Paragraphs.Last();
            foreach (var item in document.Paragraphs)
            {
                if (item.Text.Contains("notEvaluatedSourcesTable"))
                {
                    found = true;
                    last = item;
                }
            }
            if (!found)
                return;
            // LINQ Count() over the collection; the value decides both the row count and which
            // body is written.
            var count = list.Count();
            Table t;
            // An empty list still needs one body row for the notice, so the table has at least two
            // rows: e.g. 0 points give 2 rows, 5 points give 6.
            if (count == 0)
                t = document.AddTable(1 + 1, 8);
            else
                t = document.AddTable(count + 1, 8);
            int[] margins = new int[] { 5, 5 };
            t.Alignment = Alignment.center;
            t.SetColumnWidth(0, 625);
            t.SetColumnWidth(1, 680);
            t.SetColumnWidth(2, 600);
            t.SetColumnWidth(3, 600);
            t.SetColumnWidth(4, 575);
            t.SetColumnWidth(5, 585);
            t.SetColumnWidth(6, 800);
            t.SetColumnWidth(7, 800);
            SetCellProperties(t.Rows[0].Cells[0], "Tipologia di sorgente", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[1], "Collocazione in azienda", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[2], "Mansione", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[3], "Marca modello", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[4], "Numero di serie", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[5], "Lunghezze d'onda", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[6], "Motivo mancata misura", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[7], "Possibili interventi o interventi consigliati", 9, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            if (count == 0)
            {
                var row = t.Rows[1];
                // With nothing to list, the single body row is merged across all eight columns and
                // the notice goes into its first cell.
                MergeAndFormatCells(row, 0, 7);
                // Larger first margin value than the { 5, 5 } used for ordinary cells.
                int[] noSourcesMargins = new int[] { 15, 5 };
                var cell = row.Cells[0];
                SetCellProperties(cell, "PER IL CASO SPECIFICO NON SONO PRESENTI ULTERIORI SORGENTI POTENZIALMENTE PERICOLOSE OLTRE A QUELLE MISURATE DURANTE IL SOPRALLUOGO", 9, "", "", false, noSourcesMargins, "center", false);
                // Only the first paragraph of the cell is made italic.
                cell.Paragraphs.First().Italic();
            }
            else
            {
                int rowIndex = 1;
                foreach (var mp in list)
                {
                    // Values are written as they are, not upper-cased; string interpolation turns
                    // a null property into empty text, so nulls here do not throw.
                    SetCellProperties(t.Rows[rowIndex].Cells[0], $"{mp.Type}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[1], $"{mp.Place}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[2], $"{mp.Role}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[3], $"{mp.BrandModel}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[4], $"{mp.Sn}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[5], $"{mp.WorkingFrequence}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[6], $"{mp.VirtualReason}", 9, "", "", false, margins, "center", false);
                    SetCellProperties(t.Rows[rowIndex].Cells[7], $"{mp.VirtualSuggestedActions}", 9, "", "", false, margins, "center", false);
                    rowIndex++;
                }
            }
            // Marks the heading row to repeat at the top of each page when the table breaks across
            // pages.
            t.Rows[0].TableHeader = true;
            t.Alignment = Alignment.center;
            last.InsertTableBeforeSelf(t)
                .AutoFit = AutoFit.Contents;
            document.ReplaceText("notEvaluatedSourcesTable", "");
        }
        private void InsertJobDescriptionChapter(DocX document, ObservableCollection<MeasurePointROA> list)
        {
            var found = false;
            var last = document.Paragraphs.Last();
            foreach (var item in document.Paragraphs)
            {
                if (item.Text.Contains("JobDescriptionChapter"))
                {
                    found = true;
                    last = item;
                }
            }
            if (!found)
                return;
            // The chapter comes from the jobDescriptionList field, not from the list argument;
            // with no job descriptions the marker is removed and nothing is inserted.
            if (jobDescriptionList == null || !jobDescriptionList.Any())
            {
                document.ReplaceText("JobDescriptionChapter", "");
                return;
            }
            var count = jobDescriptionList.Count();
            // Each insert goes directly before the placeholder paragraph, so the intro, the empty
            // spacer, the table and the closing paragraph end up in the order they are inserted.
            var introParagraph = last.InsertParagraphBeforeSelf(string.Empty, false);
            introParagraph.Append($"\nPer effettuare la valutazione rischi, verranno considerate le mansioni elencate nella tabella di seguito riportata. Nel dettaglio di ciascun punto di misura, vi sono riportate tali mansioni, in modo da associarle all’eventuale rischio riscontrato per il superamento dei valori limite presi in considerazione nel presente documento.\n");
            introParagraph.Font(arialFont);
            introParagraph.FontSize(10);
            var emptyParagraph = last.InsertParagraphBeforeSelf(string.Empty, false);
            emptyParagraph.Font(arialFont);
            emptyParagraph.FontSize(10);
            // Header row plus one row per job description, three columns.
            var t = document.AddTable(count+1, 3);
            int[] margins = new int[] { 5, 5 };
            t.Alignment = Alignment.center;
            t.SetColumnWidth(0, 2150);
            t.SetColumnWidth(1, 1200);
            t.SetColumnWidth(2, 1650);
            SetCellProperties(t.Rows[0].Cells[0], "MANSIONE", 11, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[1], "DESCRIZIONE", 11, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            SetCellProperties(t.Rows[0].Cells[2], "PUNTI DI MISURA", 11, "", GlobalConstants.LightGrey217, true, margins, "center", false);
            var rowIndex = 1;
            foreach (var jd in jobDescriptionList)
            {
                // A point belongs to this job when any key of its SelectedJobDescription matches
                // the job name through ToUpper on both sides; the dictionary, its keys and jd.Name
                // must be non-null.
                var measurePoints = list.Where(mp => mp.SelectedJobDescription.Keys.Any(k => k.ToUpper() == jd.Name.ToUpper())).ToList();
                SetCellProperties(t.Rows[rowIndex].Cells[0], $"{jd.Name}", 9, "", "", false, margins, "left", false);
                SetCellProperties(t.Rows[rowIndex].Cells[1], $"{jd.Description}", 9, "", "", false, margins, "left", false);
                if(measurePoints.Any())
                {
                    // Point numbers are 1-based positions in list found by IndexOf, e.g. matches
                    // at positions 0 and 2 give "1 - 3"; entries that compare equal both get the
                    // first position.
                    var mpNums = measurePoints.Select(mp => list.IndexOf(mp) + 1);
                    var measurePointStr = string.Join(" - ", mpNums);
                    SetCellProperties(t.Rows[rowIndex].Cells[2], $"{measurePointStr}", 9, "", "", true, margins, "center", false);
                }
                else
                    SetCellProperties(t.Rows[rowIndex].Cells[2], "Nessuna esposizione a ROA", 9, "", "", true, margins, "center", false);
                rowIndex++;
            }
            t.Rows[0].TableHeader = true;
            t.Alignment = Alignment.center;
            last.InsertTableBeforeSelf(t)
                .AutoFit = AutoFit.Contents;

            // A trailing empty Arial 10 paragraph separates the table from whatever follows the
            // placeholder.
            var closingParagraph = last.InsertParagraphBeforeSelf("", false);
            closingParagraph.Font(arialFont);
            closingParagraph.FontSize(10);
            document.ReplaceText("JobDescriptionChapter", "");
        }
    }
}
