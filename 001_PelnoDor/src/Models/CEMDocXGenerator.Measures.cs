/*
 * Renders a per-point measurement section into a DocX report for every measure point in the
 * collection. Each section has a title, a machine-characteristics table, a notes table, a results
 * table, graph and photo pages, and an action-programme table. Everything is inserted before the
 * anchor paragraph par, so the content appears in the order the calls are made. While the results
 * table is filled, seven local flags record which limits were applied or failed; the
 * action-programme table then chooses its prohibitions, suggestions and signs from those flags.
 * After all points, a cached constant can enable a zero-area check that adds one warning to the
 * caller's list, and a planimetry is appended when an image path is set.
 */
using System;
using System.Collections.Generic;
using Novacode;
using System.Drawing;
using System.Linq;
using PelnoDor.Shared;
using System.Collections.ObjectModel;
using static PelnoDor.DAL.Enums;
using MahApps.Metro.Controls.Dialogs;

namespace PelnoDor.Models
{
 internal partial class CEMDocXGenerator
 {
  /// <summary>
  /// Builds the whole measures chapter for mpcoll, in collection order. The document creates the
  /// tables, lists and pictures; par is only the anchor they are placed in front of. pdc is set to
  /// 0.5, 0.7 and 0.8 inside each point, so with several points the bar returns to 0.5 at every new
  /// point rather than growing across them. warningMessages is only appended to. With an empty
  /// collection, only the chapter heading is inserted, followed by the optional zero-area check and
  /// the planimetry. The method throws if a graph or photo file cannot be loaded.
  /// </summary>
  private void InsertMeasures(DocX document, ObservableCollection<MeasurePointCEM> mpcoll, ProgressDialogController pdc, Paragraph par, List<string> warningMessages)
  {
   // darkRed, taken from a shared constant, marks failing measured values. darkBlue marks passing
   // values, limit values and graph and photo captions.
   Color darkRed = ColorTranslator.FromHtml(GlobalConstants.Danger);
   Color darkBlue = Color.FromArgb(0, 32, 96);
   // The chapter heading is inserted once, before any point, in bold 16-point ff font.
   Paragraph paragraph = par.InsertParagraphBeforeSelf("Dettaglio delle misure eseguite\n");
   paragraph.Bold();
   paragraph.Font(ff);
   paragraph.FontSize(16);
   // One iteration per measure point. The displayed point number is mpc + 1, so the first point
   // reads as 1 in titles, error messages and the action-programme heading.
   for(int mpc = 0; mpc < mpcoll.Count; mpc++)
   {
    // These flags are reset for every point. They are changed only while the results table is
    // filled, and are read only by the action-programme table at the end of the iteration.
    // "Applied" becomes true when any population-type limit name appears, whether it passes or
    // fails. Each "respected" flag starts true and becomes false when a measure checked against
    // that kind of limit fails.
    bool populationLimitApplied = false;
    bool populationLimitRespected = true;
    bool lowerActionLevelRespected = true;
    bool upperActionLevelRespected = true;
    bool staticFieldLimitsRespected = true;
    bool propulsionActionLevelRespected = true;
    bool highFrequencyLimitsRespected = true;
    Paragraph titleParagraph;
    // The title is built from seven pieces and concatenated. For the third point with Place
    // "Reparto A" and Type "Pressa", the result is "Punto 3 - Reparto A - Pressa\n".
    string[] title = new string[7];

    title[0] = "Punto ";

    title[1] = (mpc + 1).ToString();
    title[2] = " - ";
    title[3] = mpcoll[mpc].Place;
    title[4] = " - ";
    title[5] = mpcoll[mpc].Type;
    title[6] = "\n";
    titleParagraph = par.InsertParagraphBeforeSelf(String.Concat(title));
    titleParagraph.Bold();
    titleParagraph.Font(ff);
    titleParagraph.FontSize(12);

    // The characteristics table uses a 7-row by 12-column grid. Row 0 becomes a single full-width
    // header, and rows 1 to 6 each become four cells of three grid columns: label, value, label,
    // value.
    Table t0 = document.AddTable(7, 12);
    t0.SetColumnWidth(0, 400);
    t0.SetColumnWidth(1, 400);
    t0.SetColumnWidth(2, 400);
    t0.SetColumnWidth(3, 420);
    t0.SetColumnWidth(4, 410);
    t0.SetColumnWidth(5, 410);
    t0.SetColumnWidth(6, 430);
    t0.SetColumnWidth(7, 430);
    t0.SetColumnWidth(8, 430);
    t0.SetColumnWidth(9, 410);
    t0.SetColumnWidth(10, 410);
    t0.SetColumnWidth(11, 410);
    t0.Alignment = Alignment.both;
    t0.Design = TableDesign.TableGrid;
    // Each merge shrinks the row's cell list, so later indices refer to the cells left after the
    // earlier merges. In rows 1 to 6, the ranges 0..2, 1..3, 2..4 and 3..5 turn twelve columns
    // into four cells, which are filled below as Cells[0] to Cells[3].
    MergeAndFormatCells(t0.Rows[0], 0, 11);
    MergeAndFormatCells(t0.Rows[1], 0, 2);
    MergeAndFormatCells(t0.Rows[1], 1, 3);
    MergeAndFormatCells(t0.Rows[1], 2, 4);
    MergeAndFormatCells(t0.Rows[1], 3, 5);
    MergeAndFormatCells(t0.Rows[2], 0, 2);
    MergeAndFormatCells(t0.Rows[2], 1, 3);
    MergeAndFormatCells(t0.Rows[2], 2, 4);
    MergeAndFormatCells(t0.Rows[2], 3, 5);
    MergeAndFormatCells(t0.Rows[3], 0, 2);
    MergeAndFormatCells(t0.Rows[3], 1, 3);
    MergeAndFormatCells(t0.Rows[3], 2, 4);
    MergeAndFormatCells(t0.Rows[3], 3, 5);
    MergeAndFormatCells(t0.Rows[4], 0, 2);
    MergeAndFormatCells(t0.Rows[4], 1, 3);
    MergeAndFormatCells(t0.Rows[4], 2, 4);
    MergeAndFormatCells(t0.Rows[4], 3, 5);
    MergeAndFormatCells(t0.Rows[5], 0, 2);
    MergeAndFormatCells(t0.Rows[5], 1, 3);
    MergeAndFormatCells(t0.Rows[5], 2, 4);
    MergeAndFormatCells(t0.Rows[5], 3, 5);
    MergeAndFormatCells(t0.Rows[6], 0, 2);
    MergeAndFormatCells(t0.Rows[6], 1, 3);
    MergeAndFormatCells(t0.Rows[6], 2, 4);
    MergeAndFormatCells(t0.Rows[6], 3, 5);
    // Labels are plain text and values are bold, and every cell is set to 9-point ff font and
    // vertically centred. The later rows repeat this pattern for the point's properties.
    t0.Rows[0].Cells[0].Paragraphs.First().Append("CARATTERISTICHE DEL MACCHINARIO - IMPIANTO - LINEA").Bold();
    t0.Rows[0].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[0].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[0].Cells[0].Paragraphs.First().Alignment = Alignment.center;
    t0.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[1].Cells[0].Paragraphs.First().Append("Tipologia");
    t0.Rows[1].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[1].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[1].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[1].Cells[1].Paragraphs.First().Append(mpcoll[mpc].Type).Bold();
    t0.Rows[1].Cells[1].Paragraphs.First().Font(ff);
    t0.Rows[1].Cells[1].Paragraphs.First().FontSize(9);
    t0.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[1].Cells[2].Paragraphs.First().Append("Distanza/e dell'analizzatore");
    t0.Rows[1].Cells[2].Paragraphs.First().Font(ff);
    t0.Rows[1].Cells[2].Paragraphs.First().FontSize(9);
    t0.Rows[1].Cells[2].VerticalAlignment = VerticalAlignment.Center;
    // With useDistance set, the distance cell lists the distances of the point's descriptors.
    // Otherwise it shows the point's own Distance text.
    if(useDistance)
    {
     List<string> distances = new List<string>();
     foreach(MeasureDescriptorCEM descriptor in mpcoll[mpc].DescList)
     {
      // A negative descriptor distance means no distance, so it is left out. The same test hides
      // the "Distanza" line in the result rows further down.
      if(descriptor.Distance >= 0)
      {
       distances.Add(descriptor.Distance.ToString() + " " + descriptor.UnitDistance.EnumDescription() + "; ");
      }
     }
     // Distinct keeps the first occurrence of each string in its original order. Descriptors at 1,
     // 1 and 2 of the same unit give two entries, "1 <unit>; " and "2 <unit>; ", which are
     // appended one after another in bold.
     distances = distances.Distinct().ToList();
     foreach(string str in distances)
      t0.Rows[1].Cells[3].Paragraphs.First().Append(str).Bold();
    }
    else
    {
     t0.Rows[1].Cells[3].Paragraphs.First().Append(mpcoll[mpc].Distance).Bold();
    }
    t0.Rows[1].Cells[3].Paragraphs.First().Font(ff);
    t0.Rows[1].Cells[3].Paragraphs.First().FontSize(9);
    t0.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[2].Cells[0].Paragraphs.First().Append("Mansione");
    t0.Rows[2].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[2].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[2].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[2].Cells[1].Paragraphs.First().Append(mpcoll[mpc].Role).Bold();
    t0.Rows[2].Cells[1].Paragraphs.First().Font(ff);
    t0.Rows[2].Cells[1].Paragraphs.First().FontSize(9);
    t0.Rows[2].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[2].Cells[2].Paragraphs.First().Append("Altezza da terra");
    t0.Rows[2].Cells[2].Paragraphs.First().Font(ff);
    t0.Rows[2].Cells[2].Paragraphs.First().FontSize(9);
    t0.Rows[2].Cells[2].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[2].Cells[3].Paragraphs.First().Append(mpcoll[mpc].High).Bold();
    t0.Rows[2].Cells[3].Paragraphs.First().Font(ff);
    t0.Rows[2].Cells[3].Paragraphs.First().FontSize(9);
    t0.Rows[2].Cells[3].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[3].Cells[0].Paragraphs.First().Append("Costruttore - Modello");
    t0.Rows[3].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[3].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[3].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[3].Cells[1].Paragraphs.First().Append(mpcoll[mpc].BrandModel).Bold();
    t0.Rows[3].Cells[1].Paragraphs.First().Font(ff);
    t0.Rows[3].Cells[1].Paragraphs.First().FontSize(9);
    t0.Rows[3].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[3].Cells[2].Paragraphs.First().Append("S/n");
    t0.Rows[3].Cells[2].Paragraphs.First().Font(ff);
    t0.Rows[3].Cells[2].Paragraphs.First().FontSize(9);
    t0.Rows[3].Cells[2].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[3].Cells[3].Paragraphs.First().Append(mpcoll[mpc].Sn).Bold();
    t0.Rows[3].Cells[3].Paragraphs.First().Font(ff);
    t0.Rows[3].Cells[3].Paragraphs.First().FontSize(9);
    t0.Rows[3].Cells[3].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[4].Cells[0].Paragraphs.First().Append("Matricola");
    t0.Rows[4].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[4].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[4].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[4].Cells[1].Paragraphs.First().Append(mpcoll[mpc].Matricola).Bold();
    t0.Rows[4].Cells[1].Paragraphs.First().Font(ff);
    t0.Rows[4].Cells[1].Paragraphs.First().FontSize(9);
    t0.Rows[4].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[4].Cells[2].Paragraphs.First().Append("Frequenze di funzionamento");
    t0.Rows[4].Cells[2].Paragraphs.First().Font(ff);
    t0.Rows[4].Cells[2].Paragraphs.First().FontSize(9);
    t0.Rows[4].Cells[2].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[4].Cells[3].Paragraphs.First().Append(mpcoll[mpc].WorkingFrequence).Bold();
    t0.Rows[4].Cells[3].Paragraphs.First().Font(ff);
    t0.Rows[4].Cells[3].Paragraphs.First().FontSize(9);
    t0.Rows[4].Cells[3].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[5].Cells[0].Paragraphs.First().Append("Potenza Max - Media");
    t0.Rows[5].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[5].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[5].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[5].Cells[1].Paragraphs.First().Append(mpcoll[mpc].PowerMaxMean).Bold();
    t0.Rows[5].Cells[1].Paragraphs.First().Font(ff);
    t0.Rows[5].Cells[1].Paragraphs.First().FontSize(9);
    t0.Rows[5].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[5].Cells[2].Paragraphs.First().Append("Corrente Max funzionamento");
    t0.Rows[5].Cells[2].Paragraphs.First().Font(ff);
    t0.Rows[5].Cells[2].Paragraphs.First().FontSize(9);
    t0.Rows[5].Cells[2].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[5].Cells[3].Paragraphs.First().Append(mpcoll[mpc].CurrentMax).Bold();
    t0.Rows[5].Cells[3].Paragraphs.First().Font(ff);
    t0.Rows[5].Cells[3].Paragraphs.First().FontSize(9);
    t0.Rows[5].Cells[3].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[6].Cells[0].Paragraphs.First().Append("Anno di costruzione");
    t0.Rows[6].Cells[0].Paragraphs.First().Font(ff);
    t0.Rows[6].Cells[0].Paragraphs.First().FontSize(9);
    t0.Rows[6].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[6].Cells[1].Paragraphs.First().Append(mpcoll[mpc].Year).Bold();
    t0.Rows[6].Cells[1].Paragraphs.First().Font(ff);
    t0.Rows[6].Cells[1].Paragraphs.First().FontSize(9);
    t0.Rows[6].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[6].Cells[2].Paragraphs.First().Append("Tensione");
    t0.Rows[6].Cells[2].Paragraphs.First().Font(ff);
    t0.Rows[6].Cells[2].Paragraphs.First().FontSize(9);
    t0.Rows[6].Cells[2].VerticalAlignment = VerticalAlignment.Center;
    t0.Rows[6].Cells[3].Paragraphs.First().Append(mpcoll[mpc].Tension).Bold();
    t0.Rows[6].Cells[3].Paragraphs.First().Font(ff);
    t0.Rows[6].Cells[3].Paragraphs.First().FontSize(9);
    t0.Rows[6].Cells[3].VerticalAlignment = VerticalAlignment.Center;
    t0.Alignment = Alignment.center;
    // The table is placed in front of par and auto-fitted to the page width. Later tables follow
    // it because they are also inserted before the same anchor.
    par.InsertTableBeforeSelf(t0).AutoFit = AutoFit.Window;
    // By default the notes cell shows the point's Note as it is.
    String note = mpcoll[mpc].Note;

    // The asterisk explanation is added only when some descriptor has a used weighted-peak measure
    // that is a result of an average measure. This is the same condition that underlines a value
    // and adds "*" in the weighted-peak cells below.
    if(mpcoll[mpc].DescList.Any(md => md.MethodsList.Where(me => me.Name == "Picco ponderato").Any(me => me.MeasuresList.Any(m => m.IsUsed && m.IsResultOfAverageMeasure))))
    {
     // A Note of exactly "n.d." is replaced by the explanation. Any other note is kept on the line
     // after it.
     if(mpcoll[mpc].Note == "n.d.")
     {
      note = "*Per le misure indicate con sottolineatura e asterisco è stato calcolato valore di picco medio.";
     }
     else
     {
      note = $"*Per le misure indicate con sottolineatura e asterisco è stato calcolato valore di picco medio.\n{mpcoll[mpc].Note}";
     }
    }
    // The 1-point empty paragraph separates adjacent tables so they are not joined into one.
    par.InsertParagraphBeforeSelf("").FontSize(1);
    // The notes table is one row of ten columns. Merging cells 1..9 leaves a narrow "Note" label
    // cell and one wide cell for the note text.
    Table t1 = document.AddTable(1, 10);
    t1.SetColumnWidth(0, 388);
    t1.SetColumnWidth(1, 508);
    t1.SetColumnWidth(2, 508);
    t1.SetColumnWidth(3, 508);
    t1.SetColumnWidth(4, 508);
    t1.SetColumnWidth(5, 508);
    t1.SetColumnWidth(6, 508);
    t1.SetColumnWidth(7, 508);
    t1.SetColumnWidth(8, 508);
    t1.SetColumnWidth(9, 508);
    MergeAndFormatCells(t1.Rows[0], 1, 9);
    t1.Alignment = Alignment.both;
    t1.Design = TableDesign.TableGrid;
    t1.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
    t1.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
    t1.Rows[0].Cells[0].Paragraphs.First().Append("Note");
    t1.Rows[0].Cells[0].Paragraphs.First().Font(ff);
    t1.Rows[0].Cells[0].Paragraphs.First().FontSize(9);
    t1.Rows[0].Cells[1].Paragraphs.First().Append(note).Bold();
    t1.Rows[0].Cells[1].Paragraphs.First().Font(ff);
    t1.Rows[0].Cells[1].Paragraphs.First().FontSize(9);
    t1.Alignment = Alignment.center;
    par.InsertTableBeforeSelf(t1).AutoFit = AutoFit.Window;
    par.InsertParagraphBeforeSelf("").FontSize(1);

    // The data rows are counted first because AddTable needs the final row count up front. These
    // counts must match how far r advances while the rows are filled, or the writes will go past
    // the last reserved row.
    int weightedPeakRows = 0;
    int widebandRows = 0;
    int staticFieldRows = 0;
    int highFrequencyRows = 0;
    int twentyFourHourRows = 0;

    // Rows are counted by the method's Name, but filled below by each measure's ParentMethod. The
    // two strings must agree for a measure to land in a reserved row.
    foreach(MeasureDescriptorCEM md in mpcoll[mpc].DescList)
    {
     foreach(MethodCEM me in md.MethodsList)
     {
      if(me.Name == "Picco ponderato")
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        if(m.IsUsed) weightedPeakRows++;
       }
      }
      if(me.Name == "Analisi in frequenza o Wideband")
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        if(m.IsUsed) widebandRows++;
        // A used wideband measure with more than one outcome takes a second row, which holds its
        // second limit. For example, a wideband measure with two outcomes counts 2 rows.
        if(m.IsUsed && m.OutComes.Count > 1) widebandRows++;
       }
      }
      if(me.Name == "Campo statico")
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        if(m.IsUsed) staticFieldRows++;
       }
      }
      if(me.Name == "Alta frequenza")
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        if(m.IsUsed) highFrequencyRows++;
       }
      }
      if(me.Name == "24 ore")
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        if(m.IsUsed)
        {
         // A used magnetic 24-hour measure checked against this population limit reserves three
         // rows. These are filled by LawLimits[0], [1] and [2] and vertically merged in columns 0
         // to 4 and 7. Every other used 24-hour measure reserves one row.
         if(m.Limit == "DPCM 08/07/03 n. 200" && m.Type == "Magnetico")
         {
          twentyFourHourRows += 3;
         }
         else
         {
          twentyFourHourRows++;
         }
        }
       }
      }
     }
    }

    Table t2, table;

    // When the point has no used 24-hour measure, the general results table is built. Otherwise
    // the 24-hour table is built instead, and it shows only 24-hour measures, so the point's other
    // methods get no row in that case.
    if(twentyFourHourRows == 0)
    {
     // The table has three header rows plus one row per counted measure row. For example, 2
     // weighted-peak rows, one wideband measure with two outcomes and one static-field row give 3
     // + 2 + 2 + 1 = 8 rows.
     t2 = document.AddTable(3 + weightedPeakRows + widebandRows + staticFieldRows + highFrequencyRows, 10);
     // Marking the three header rows as table headers makes the word processor repeat them at the
     // top of each page the table spans.
     t2.Rows[0].TableHeader = true;
     t2.Rows[1].TableHeader = true;
     t2.Rows[2].TableHeader = true;
     // Column layout: 0 is the position and description; 1 to 6 are measured values (magnetic
     // absolute, magnetic weighted peak %, electric absolute, electric weighted peak %, static
     // magnetic, high-frequency electric); 7 is the norm; 8 is the limit value; 9 is graph and
     // photo references.
     t2.SetColumnWidth(0, 590);
     t2.SetColumnWidth(1, 465);
     t2.SetColumnWidth(2, 465);
     t2.SetColumnWidth(3, 465);
     t2.SetColumnWidth(4, 465);
     t2.SetColumnWidth(5, 465);
     t2.SetColumnWidth(6, 485);
     t2.SetColumnWidth(7, 550);
     t2.SetColumnWidth(8, 510);
     t2.SetColumnWidth(9, 500);
     t2.Alignment = Alignment.both;
     t2.Design = TableDesign.TableGrid;
     // Columns 0, 7, 8 and 9 are merged vertically across the three header rows, so their captions
     // are written only in row 0.
     t2.MergeCellsInColumn(0, 0, 2);
     t2.MergeCellsInColumn(7, 0, 2);
     t2.MergeCellsInColumn(8, 0, 2);
     t2.MergeCellsInColumn(9, 0, 2);
     t2.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[0].Cells[0].Paragraphs.First().Append("Posizione di misura nel dettaglio").Bold();
     t2.Rows[0].Cells[0].Paragraphs.First().Font(ff);
     t2.Rows[0].Cells[0].Paragraphs.First().FontSize(8);
     t2.Rows[0].Cells[0].Paragraphs.First().Alignment = Alignment.center;
     // Cells 7, 8 and 9 of row 0 are filled before row 0's cells 1..6 are merged. After that
     // merge, the same cells would sit at indices 2, 3 and 4.
     t2.Rows[0].Cells[7].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[0].Cells[7].Paragraphs.First().Append("NORMA DI RIFERIM. APPLICATA").Bold();
     t2.Rows[0].Cells[7].Paragraphs.First().Font(ff);
     t2.Rows[0].Cells[7].Paragraphs.First().FontSize(8);
     t2.Rows[0].Cells[7].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[0].Cells[8].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[0].Cells[8].Paragraphs.First().Append("VALORE LIMITE\no\nINDICE % MASSIMO").Bold();
     t2.Rows[0].Cells[8].Paragraphs.First().Font(ff);
     t2.Rows[0].Cells[8].Paragraphs.First().FontSize(8);
     t2.Rows[0].Cells[8].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[0].Cells[9].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[0].Cells[9].Paragraphs.First().Append("GRAFICI\ne\nFOTO\n(se esistenti)").Bold();
     t2.Rows[0].Cells[9].Paragraphs.First().Font(ff);
     t2.Rows[0].Cells[9].Paragraphs.First().FontSize(8);
     t2.Rows[0].Cells[9].Paragraphs.First().Alignment = Alignment.center;
     // Cells 1..6 of row 0 become the single "Valori misurati" caption above the six value
     // columns. Rows 1 and 2 keep those six cells separate for their sub-captions and units.
     MergeAndFormatCells(t2.Rows[0], 1, 6);
     t2.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[0].Cells[1].Paragraphs.First().Append("Valori misurati");
     t2.Rows[0].Cells[1].Paragraphs.First().Font(ff);
     t2.Rows[0].Cells[1].Paragraphs.First().FontSize(8);
     t2.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.center;
     // Row 1 names the quantity in each of the six value columns.
     t2.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[1].Cells[1].Paragraphs.First().Append("Induzione Magnetica Valore Assoluto").Bold();
     t2.Rows[1].Cells[1].Paragraphs.First().Font(ff);
     t2.Rows[1].Cells[1].Paragraphs.First().FontSize(7);
     t2.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[1].Cells[2].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[1].Cells[2].Paragraphs.First().Append("Induzione Magnetica Picco Ponderato").Bold();
     t2.Rows[1].Cells[2].Paragraphs.First().Font(ff);
     t2.Rows[1].Cells[2].Paragraphs.First().FontSize(7);
     t2.Rows[1].Cells[2].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[1].Cells[3].Paragraphs.First().Append("Campo Elettrico Valore Assoluto").Bold();
     t2.Rows[1].Cells[3].Paragraphs.First().Font(ff);
     t2.Rows[1].Cells[3].Paragraphs.First().FontSize(7);
     t2.Rows[1].Cells[3].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[1].Cells[4].Paragraphs.First().Append("Campo Elettrico Picco Ponderato").Bold();
     t2.Rows[1].Cells[4].Paragraphs.First().Font(ff);
     t2.Rows[1].Cells[4].Paragraphs.First().FontSize(7);
     t2.Rows[1].Cells[4].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[1].Cells[5].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[1].Cells[5].Paragraphs.First().Append("Campo Magnetico Valore Assoluto").Bold();
     t2.Rows[1].Cells[5].Paragraphs.First().Font(ff);
     t2.Rows[1].Cells[5].Paragraphs.First().FontSize(7);
     t2.Rows[1].Cells[5].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[1].Cells[6].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[1].Cells[6].Paragraphs.First().Append("Campo Elettrico Valore Assoluto").Bold();
     t2.Rows[1].Cells[6].Paragraphs.First().Font(ff);
     t2.Rows[1].Cells[6].Paragraphs.First().FontSize(7);
     t2.Rows[1].Cells[6].Paragraphs.First().Alignment = Alignment.center;
     // Row 2 gives the unit or kind of value. The weighted-peak columns are percentages, and the
     // static column accepts mT or T.
     t2.Rows[2].Cells[1].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[2].Cells[1].Paragraphs.First().Append("Picco massimo\n(µT)").Bold();
     t2.Rows[2].Cells[1].Paragraphs.First().Font(ff);
     t2.Rows[2].Cells[1].Paragraphs.First().FontSize(7);
     t2.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[2].Cells[2].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[2].Cells[2].Paragraphs.First().Append("Picco massimo\n(%)").Bold();
     t2.Rows[2].Cells[2].Paragraphs.First().Font(ff);
     t2.Rows[2].Cells[2].Paragraphs.First().FontSize(7);
     t2.Rows[2].Cells[2].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[2].Cells[3].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[2].Cells[3].Paragraphs.First().Append("Picco massimo\n(V/m)").Bold();
     t2.Rows[2].Cells[3].Paragraphs.First().Font(ff);
     t2.Rows[2].Cells[3].Paragraphs.First().FontSize(7);
     t2.Rows[2].Cells[3].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[2].Cells[4].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[2].Cells[4].Paragraphs.First().Append("Picco massimo\n(%)").Bold();
     t2.Rows[2].Cells[4].Paragraphs.First().Font(ff);
     t2.Rows[2].Cells[4].Paragraphs.First().FontSize(7);
     t2.Rows[2].Cells[4].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[2].Cells[5].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[2].Cells[5].Paragraphs.First().Append("Picco massimo\n(mT) o (T)").Bold();
     t2.Rows[2].Cells[5].Paragraphs.First().Font(ff);
     t2.Rows[2].Cells[5].Paragraphs.First().FontSize(7);
     t2.Rows[2].Cells[5].Paragraphs.First().Alignment = Alignment.center;
     t2.Rows[2].Cells[6].VerticalAlignment = VerticalAlignment.Center;
     t2.Rows[2].Cells[6].Paragraphs.First().Append("Media RMS 6 minuti\n(V/m)").Bold();
     t2.Rows[2].Cells[6].Paragraphs.First().Font(ff);
     t2.Rows[2].Cells[6].Paragraphs.First().FontSize(7);
     t2.Rows[2].Cells[6].Paragraphs.First().Alignment = Alignment.center;
     // r counts data rows already written, so the current row is r + 3 after the three header
     // rows. firstPhotoNumber is the number of the first photo of the current descriptor, and
     // photoOffset counts how many of its photos have been listed in a row.
     int r = 0;
     int firstPhotoNumber = 1;
     int photoOffset =  0;

     // Descriptors are walked in list order, which is the same order the photo table uses further
     // down. That keeps the "F." numbers in the results table matching the "FOTO" captions.
     for(int descIndex = 0; descIndex < mpcoll[mpc].DescList.Count; descIndex++)
     {
      string desc = mpcoll[mpc].DescList[descIndex].Description;
      double dist = mpcoll[mpc].DescList[descIndex].Distance;
      UnitDistanceEnum udist = mpcoll[mpc].DescList[descIndex].UnitDistance;

      foreach(MethodCEM me in mpcoll[mpc].DescList[descIndex].MethodsList)
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        // Only used measures get a row. Unused ones do not advance r and were not counted above.
        if(m.IsUsed)
        {
         // Any graph on the descriptor adds "G. pag. seguenti" to the row's last cell, pointing to
         // the graph pages inserted after this table.
         if(mpcoll[mpc].DescList[descIndex].GraphsList.Count > 0)
         {
          t2.Rows[r + 3].Cells[9].VerticalAlignment = VerticalAlignment.Center;
          t2.Rows[r + 3].Cells[9].Paragraphs.First().Append("G. pag. seguenti").Bold();
          t2.Rows[r + 3].Cells[9].Paragraphs.First().Font(ff);
          t2.Rows[r + 3].Cells[9].Paragraphs.First().FontSize(8);
          t2.Rows[r + 3].Cells[9].Paragraphs.First().Alignment = Alignment.center;
         }
         // photoOffset is reset for each row, so every row of the same descriptor lists the same
         // photo numbers. For a descriptor with 3 photos and firstPhotoNumber 4, each of its rows
         // shows "F. 4 5 6".
         photoOffset = 0;
         if(mpcoll[mpc].DescList[descIndex].PhotosList.Count > 0)
         {
          // The photo list goes into its own new paragraph, so the graph marker stays in the first
          // paragraph. The last-column merge below compares both paragraphs.
          t2.Rows[r + 3].Cells[9].InsertParagraph();
          t2.Rows[r + 3].Cells[9].VerticalAlignment = VerticalAlignment.Center;
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().Append("F. ").Bold();
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().Font(ff);
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().FontSize(8);
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().Alignment = Alignment.center;
         }
         foreach(Photo ph in mpcoll[mpc].DescList[descIndex].PhotosList)
         {
          t2.Rows[r + 3].Cells[9].VerticalAlignment = VerticalAlignment.Center;
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().Append((firstPhotoNumber + photoOffset++) + " ").Bold();
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().Font(ff);
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().FontSize(8);
          t2.Rows[r + 3].Cells[9].Paragraphs.Last().Alignment = Alignment.center;
         }
         // Weighted-peak measures write their value into column 2 (magnetic) or column 4
         // (electric) as a percentage.
         if(m.ParentMethod == "Picco ponderato")
         {
          t2.Rows[r + 3].Cells[0].VerticalAlignment = VerticalAlignment.Center;
          // The "Descrizione" and "Distanza" labelled form is used only when the descriptor has a
          // non-negative distance. Otherwise only the description text is written.
          if(dist >= 0)
          {
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Descrizione:\n").Bold();
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc + "\n");
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Distanza:\n").Bold();
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(dist + " " + udist);
          }
          else
          {
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc);
          }
          t2.Rows[r + 3].Cells[0].Paragraphs.First().Font(ff);
          t2.Rows[r + 3].Cells[0].Paragraphs.First().FontSize(8);
          if(m.Type == "Magnetico")
          {
           t2.Rows[r + 3].Cells[2].VerticalAlignment = VerticalAlignment.Center;
           // When the measure fails and implicitPercentage is set, that text is shown instead of
           // the numeric value. A passing measure always shows its value.
           if(!m.OutComes[0] && !string.IsNullOrEmpty(implicitPercentage))
           {
            t2.Rows[r + 3].Cells[2].Paragraphs.First().Append(implicitPercentage).Bold();
           }
           else
           {
            t2.Rows[r + 3].Cells[2].Paragraphs.First().Append(m.Value.ToString()).Bold();
           }
           t2.Rows[r + 3].Cells[2].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[2].Paragraphs.First().FontSize(10);
           // The single underline and trailing "*" tie this value to the asterisk explanation
           // added to the notes table.
           if(m.IsResultOfAverageMeasure)
           {
            t2.Rows[r + 3].Cells[2].Paragraphs.First().UnderlineStyle(UnderlineStyle.singleLine);
            t2.Rows[r + 3].Cells[2].Paragraphs.First().Append("*");
           }
           // OutComes[0] is the result against the first limit: true colours the value darkBlue,
           // false colours it darkRed.
           if(m.OutComes[0])
           {
            t2.Rows[r + 3].Cells[2].Paragraphs.First().Color(darkBlue);
            // With warningThresholdHighlight on, a passing value from 75 to 100 inclusive is
            // underlined. For example, 80 is underlined and 74.9 is not.
            if(m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
             t2.Rows[r + 3].Cells[2].Paragraphs.First().UnderlineStyle(UnderlineStyle.singleLine);
            // A passing measure under either general-public limit name only marks the population
            // limit as applied, so the prohibition logic knows a population check took place.
            if(m.Limit == "GENERAL PUBLIC '98" || m.Limit == "GENERAL PUBLIC '10")
            {
             populationLimitApplied = true;
            }
           }
           else
           {
            // A failure is recorded by limit name: the LOW name clears the lower action-level
            // flag, the HIGH name clears the upper one, and the general-public names mark the
            // population limit as applied and not respected. Any other name changes no flag.
            if(m.Limit == "2013/35 LOW")
            {
             lowerActionLevelRespected = false;
            }
            else if(m.Limit == "2013/35 HIGH")
            {
             upperActionLevelRespected = false;
            }
            else if(m.Limit == "GENERAL PUBLIC '98" || m.Limit == "GENERAL PUBLIC '10")
            {
             populationLimitApplied = true;
             populationLimitRespected = false;
            }
            t2.Rows[r + 3].Cells[2].Paragraphs.First().Color(darkRed);
           }
           t2.Rows[r + 3].Cells[2].Paragraphs.First().Alignment = Alignment.center;
           t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
           // The norm cell shows the limit name followed by a field marker: "( B/H )" for magnetic
           // or "( E )" for electric.
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( B/H )").Bold();
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
          }
          else if(m.Type == "Elettrico")
          {
           t2.Rows[r + 3].Cells[4].VerticalAlignment = VerticalAlignment.Center;
           if(!m.OutComes[0] && !string.IsNullOrEmpty(implicitPercentage))
           {
            t2.Rows[r + 3].Cells[4].Paragraphs.First().Append(implicitPercentage).Bold();
           }
           else
           {
            t2.Rows[r + 3].Cells[4].Paragraphs.First().Append(m.Value.ToString()).Bold();
           }
           t2.Rows[r + 3].Cells[4].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[4].Paragraphs.First().FontSize(10);
           if(m.IsResultOfAverageMeasure)
           {
            t2.Rows[r + 3].Cells[4].Paragraphs.First().UnderlineStyle(UnderlineStyle.singleLine);
            t2.Rows[r + 3].Cells[4].Paragraphs.First().Append("*");
           }
           if(m.OutComes[0])
           {
            t2.Rows[r + 3].Cells[4].Paragraphs.First().Color(darkBlue);
            if(m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
             t2.Rows[r + 3].Cells[4].Paragraphs.First().UnderlineStyle(UnderlineStyle.singleLine);
            if(m.Limit == "GENERAL PUBLIC '98" || m.Limit == "GENERAL PUBLIC '10")
            {
             populationLimitApplied = true;
            }
           }
           else
           {
            if(m.Limit == "2013/35 LOW")
            {
             lowerActionLevelRespected = false;
            }
            else if(m.Limit == "2013/35 HIGH")
            {
             upperActionLevelRespected = false;
            }
            else if(m.Limit == "GENERAL PUBLIC '98" || m.Limit == "GENERAL PUBLIC '10")
            {
             populationLimitApplied = true;
             populationLimitRespected = false;
            }
            t2.Rows[r + 3].Cells[4].Paragraphs.First().Color(darkRed);
           }
           t2.Rows[r + 3].Cells[4].Paragraphs.First().Alignment = Alignment.center;
           t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( E )").Bold();
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
          }
          t2.Rows[r + 3].Cells[8].VerticalAlignment = VerticalAlignment.Center;
          // The limit-value cell shows the first law limit value formatted by
          // FormatNotDecimalValues, plus its unit description. This is written for every
          // weighted-peak row, whatever the measure type.
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[0]) + " " + m.LawLimitsUM[0].EnumDescription()).Bold();
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Font(ff);
          t2.Rows[r + 3].Cells[8].Paragraphs.First().FontSize(10);
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Color(darkBlue);
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Alignment = Alignment.center;
         }
         else if(m.ParentMethod == "Analisi in frequenza o Wideband")
         {
          t2.Rows[r + 3].Cells[0].VerticalAlignment = VerticalAlignment.Center;
          if(dist >= 0)
          {
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Descrizione:\n").Bold();
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc + "\n");
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Distanza:\n").Bold();
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(dist + " " + udist);
          }
          else
          {
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc);
          }
          t2.Rows[r + 3].Cells[0].Paragraphs.First().Font(ff);
          t2.Rows[r + 3].Cells[0].Paragraphs.First().FontSize(8);
          if(m.Type == "Magnetico")
          {
           t2.Rows[r + 3].Cells[1].VerticalAlignment = VerticalAlignment.Center;
           t2.Rows[r + 3].Cells[1].Paragraphs.First().Append(m.Value.ToString()).Bold();
           t2.Rows[r + 3].Cells[1].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[1].Paragraphs.First().FontSize(10);
           if(m.OutComes[0])
           {
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Color(darkBlue);
            // For wideband measures, the population recommendation name and the national
            // population name are the ones that mark the population limit as applied.
            if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200")
            {
             populationLimitApplied = true;
            }
           }
           else
           {
            // On the first outcome, a failure against the worker limit clears the lower
            // action-level flag. The second outcome, handled further down, clears the upper one.
            if(m.Limit == "Lavoratori 2013/35")
            {
             lowerActionLevelRespected = false;
            }
            else if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200")
            {
             populationLimitApplied = true;
             populationLimitRespected = false;
            }
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Color(darkRed);
           }
           t2.Rows[r + 3].Cells[1].Paragraphs.First().Alignment = Alignment.center;
           t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;

           // For the worker limit, the norm cell also shows the first law-limit label, so the two
           // rows of one measure can be told apart.
           if(m.Limit == "Lavoratori 2013/35")
           {
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit + "\n" + m.LawLimits[0]).Bold();
           }
           else
           {
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
           }
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( B/H )").Bold();
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
          }
          else if(m.Type == "Elettrico")
          {
           t2.Rows[r + 3].Cells[3].VerticalAlignment = VerticalAlignment.Center;
           // The electric value is converted from its own unit to V/m before display, to match the
           // column caption.
           t2.Rows[r + 3].Cells[3].Paragraphs.First().Append(CalculatorCEM.ConvertUMValue(m.Value, m.UnitValue, UnitValueEnumCEM.VoltPerMeter).ToString()).Bold();
           t2.Rows[r + 3].Cells[3].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[3].Paragraphs.First().FontSize(10);
           if(m.OutComes[0])
           {
            t2.Rows[r + 3].Cells[3].Paragraphs.First().Color(darkBlue);
            if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200")
            {
             populationLimitApplied = true;
            }
           }
           else
           {
            if(m.Limit == "Lavoratori 2013/35")
            {
             lowerActionLevelRespected = false;
            }
            else if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200")
            {
             populationLimitApplied = true;
             populationLimitRespected = false;
            }
            t2.Rows[r + 3].Cells[3].Paragraphs.First().Color(darkRed);
           }
           t2.Rows[r + 3].Cells[3].Paragraphs.First().Alignment = Alignment.center;
           t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
           if(m.Limit == "Lavoratori 2013/35")
           {
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit + "\n" + m.LawLimits[0]).Bold();
           }
           else
           {
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
           }
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( E )").Bold();
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
           t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
          }
          t2.Rows[r + 3].Cells[8].VerticalAlignment = VerticalAlignment.Center;
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[0]) + " " + m.LawLimitsUM[0].EnumDescription()).Bold();
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Font(ff);
          t2.Rows[r + 3].Cells[8].Paragraphs.First().FontSize(10);
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Color(darkBlue);
          t2.Rows[r + 3].Cells[8].Paragraphs.First().Alignment = Alignment.center;
          // A second outcome means the measure was checked against a second limit. r advances to
          // the row reserved for it, and that row repeats the description and value but shows
          // LawLimits[1], LawLimitsValues[1] and OutComes[1].
          if(m.OutComes.Count > 1)
          {
           r++;
           t2.Rows[r + 3].Cells[0].VerticalAlignment = VerticalAlignment.Center;
           if(dist >= 0)
           {
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Descrizione:\n").Bold();
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc + "\n");
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Distanza:\n").Bold();
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(dist + " " + udist);
           }
           else
           {
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc);
           }
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[0].Paragraphs.First().FontSize(8);
           if(m.Type == "Magnetico")
           {
            t2.Rows[r + 3].Cells[1].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Append(m.Value.ToString()).Bold();
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[1].Paragraphs.First().FontSize(10);
            // A failure on the second outcome against the worker limit clears the upper
            // action-level flag. Other limit names only change the colour here.
            if(m.OutComes[1])
            {
             t2.Rows[r + 3].Cells[1].Paragraphs.First().Color(darkBlue);
            }
            else
            {
             if(m.Limit == "Lavoratori 2013/35")
             {
              upperActionLevelRespected = false;
             }
             t2.Rows[r + 3].Cells[1].Paragraphs.First().Color(darkRed);
            }
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Alignment = Alignment.center;
            t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit + "\n" + m.LawLimits[1]).Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( B/H )").Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
           }
           else if(m.Type == "Elettrico")
           {
            t2.Rows[r + 3].Cells[3].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[3].Paragraphs.First().Append(CalculatorCEM.ConvertUMValue(m.Value, m.UnitValue, UnitValueEnumCEM.VoltPerMeter).ToString()).Bold();
            t2.Rows[r + 3].Cells[3].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[3].Paragraphs.First().FontSize(10);
            if(m.OutComes[1])
            {
             t2.Rows[r + 3].Cells[3].Paragraphs.First().Color(darkBlue);
            }
            else
            {
             if(m.Limit == "Lavoratori 2013/35")
             {
              upperActionLevelRespected = false;
             }
             t2.Rows[r + 3].Cells[3].Paragraphs.First().Color(darkRed);
            }
            t2.Rows[r + 3].Cells[3].Paragraphs.First().Alignment = Alignment.center;
            t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit + "\n" + m.LawLimits[1]).Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( E )").Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
           }
           t2.Rows[r + 3].Cells[8].VerticalAlignment = VerticalAlignment.Center;
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[1]) + " " + m.LawLimitsUM[1].EnumDescription()).Bold();
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().FontSize(10);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Color(darkBlue);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Alignment = Alignment.center;
           // The graph marker and photo numbers are repeated on the second row, so both rows carry
           // identical last-cell text and get merged by the loop after the table is filled.
           if(mpcoll[mpc].DescList[descIndex].GraphsList.Count > 0)
           {
            t2.Rows[r + 3].Cells[9].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[9].Paragraphs.First().Append("G. pag. seguenti").Bold();
            t2.Rows[r + 3].Cells[9].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[9].Paragraphs.First().FontSize(8);
            t2.Rows[r + 3].Cells[9].Paragraphs.First().Alignment = Alignment.center;
           }
           photoOffset = 0;
           if(mpcoll[mpc].DescList[descIndex].PhotosList.Count > 0)
           {
            t2.Rows[r + 3].Cells[9].InsertParagraph();
            t2.Rows[r + 3].Cells[9].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().Append("F. ").Bold();
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().Font(ff);
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().FontSize(8);
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().Alignment = Alignment.center;
           }
           foreach(Photo ph in mpcoll[mpc].DescList[descIndex].PhotosList)
           {
            t2.Rows[r + 3].Cells[9].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().Append((firstPhotoNumber + photoOffset++) + " ").Bold();
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().Font(ff);
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().FontSize(8);
            t2.Rows[r + 3].Cells[9].Paragraphs.Last().Alignment = Alignment.center;
           }
          }
         }
         else if(m.ParentMethod == "Alta frequenza")
         {
          if(m.IsUsed)
          {
           t2.Rows[r + 3].Cells[0].VerticalAlignment = VerticalAlignment.Center;
           if(dist >= 0)
           {
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Descrizione:\n").Bold();
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc + "\n");
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Distanza:\n").Bold();
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(dist + " " + udist);
           }
           else
           {
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc);
           }
           t2.Rows[r + 3].Cells[0].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[0].Paragraphs.First().FontSize(8);
           if(m.Type == "Magnetico")
           {
            t2.Rows[r + 3].Cells[1].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Append(m.Value.ToString()).Bold();
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[1].Paragraphs.First().FontSize(10);
            if(m.OutComes[0])
            {
             t2.Rows[r + 3].Cells[1].Paragraphs.First().Color(darkBlue);
            }
            else
            {
             highFrequencyLimitsRespected = false;
             t2.Rows[r + 3].Cells[1].Paragraphs.First().Color(darkRed);
            }
            t2.Rows[r + 3].Cells[1].Paragraphs.First().Alignment = Alignment.center;
            t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( B/H )").Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
           }
           else if(m.Type == "Elettrico")
           {
            t2.Rows[r + 3].Cells[6].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[6].Paragraphs.First().Append(CalculatorCEM.ConvertUMValue(m.Value, m.UnitValue, UnitValueEnumCEM.VoltPerMeter).ToString()).Bold();
            t2.Rows[r + 3].Cells[6].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[6].Paragraphs.First().FontSize(10);

            if(m.OutComes[0])
            {
             t2.Rows[r + 3].Cells[6].Paragraphs.First().Color(darkBlue);
            }
            else
            {
             highFrequencyLimitsRespected = false;
             t2.Rows[r + 3].Cells[6].Paragraphs.First().Color(darkRed);
            }
            t2.Rows[r + 3].Cells[6].Paragraphs.First().Alignment = Alignment.center;
            t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( E )").Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
           }
           t2.Rows[r + 3].Cells[8].VerticalAlignment = VerticalAlignment.Center;
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[0]) + " " + m.LawLimitsUM[0].EnumDescription()).Bold();
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().FontSize(10);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Color(darkBlue);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Alignment = Alignment.center;
          }
         }
         else if(m.ParentMethod == "Campo statico")
         {
          if(m.IsUsed)
          {
           t2.Rows[r + 3].Cells[0].VerticalAlignment = VerticalAlignment.Center;

           if(dist >= 0)
           {
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Descrizione:\n").Bold();
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc + "\n");
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append("Distanza:\n").Bold();
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(dist + " " + udist);
           }
           else
           {
            t2.Rows[r + 3].Cells[0].Paragraphs.First().Append(desc);
           }

           t2.Rows[r + 3].Cells[0].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[0].Paragraphs.First().FontSize(8);
           if(m.Type == "Magnetico")
           {
            t2.Rows[r + 3].Cells[5].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[5].Paragraphs.First().Append(m.Value.ToString()).Bold();
            t2.Rows[r + 3].Cells[5].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[5].Paragraphs.First().FontSize(10);
            if(m.OutComes[0])
            {
             t2.Rows[r + 3].Cells[5].Paragraphs.First().Color(darkBlue);
            }
            else
            {
             // Any failing static measure clears the static-field flag. If it failed against the
             // propulsion limit name, it also clears the propulsion flag, which switches the
             // propulsive-risk answer in the action table to "Si".
             staticFieldLimitsRespected = false;
             t2.Rows[r + 3].Cells[5].Paragraphs.First().Color(darkRed);
             if(m.Limit == "2013/35 LA AP (3 mT)") propulsionActionLevelRespected = false;
            }
            t2.Rows[r + 3].Cells[5].Paragraphs.First().Alignment = Alignment.center;
            t2.Rows[r + 3].Cells[7].VerticalAlignment = VerticalAlignment.Center;
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append(m.Limit).Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Append("\n( B/H )").Bold();
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Font(ff);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().FontSize(8);
            t2.Rows[r + 3].Cells[7].Paragraphs.First().Alignment = Alignment.center;
           }
           // The limit value is written for every used static measure, whatever its type.
           t2.Rows[r + 3].Cells[8].VerticalAlignment = VerticalAlignment.Center;
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[0]) + " " + m.LawLimitsUM[0].EnumDescription()).Bold();
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Font(ff);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().FontSize(10);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Color(darkBlue);
           t2.Rows[r + 3].Cells[8].Paragraphs.First().Alignment = Alignment.center;
          }
         }
         // r advances once per used measure. Any second-outcome row has already advanced it inside
         // the wideband branch.
         r++;
        }
       }
      }
      // After a descriptor, the photo numbering moves past the photos it listed. For example, with
      // 2 photos then 3 photos, the second descriptor starts at 3 and lists "F. 3 4 5".
      firstPhotoNumber += photoOffset;
     }
     // Consecutive rows with the same non-empty column-0 text are merged vertically, so one
     // description spans all of its measure rows. Empty cells, such as those under the vertically
     // merged header, never match.
     for(int rr = 0; rr < t2.Rows.Count; rr++)
     {
      bool exitloop = false;
      if(rr + 1 >= t2.Rows.Count) break;
      if(t2.Rows[rr].Cells[0].Paragraphs.First().Text == t2.Rows[rr + 1].Cells[0].Paragraphs.First().Text && !string.IsNullOrEmpty(t2.Rows[rr].Cells[0].Paragraphs.First().Text))
      {
       int lastEqualRow = rr;

        // The inner scan extends the run while the next row has the same text. Reaching the last
        // row sets exitloop, because no further pair remains to compare.
        while(t2.Rows[lastEqualRow].Cells[0].Paragraphs.First().Text == t2.Rows[lastEqualRow + 1].Cells[0].Paragraphs.First().Text && !string.IsNullOrEmpty(t2.Rows[lastEqualRow].Cells[0].Paragraphs.First().Text))
        {
         lastEqualRow++;
         if(lastEqualRow + 1 >= t2.Rows.Count)
         {
          exitloop = true;
          break;
         }
        }
        t2.MergeCellsInColumn(0, rr, lastEqualRow);
        // After merging rows rr..lastEqualRow, rr is set so that the loop's increment resumes at
        // lastEqualRow. For example, merging rows 3 to 5 sets rr to 4, and the next pass compares
        // row 5 with row 6.
        rr = lastEqualRow - 1;
      }
      if(exitloop) break;
     }
     // The same run-merging is applied to the last cell (graphs and photos). Here both the first
     // paragraph (graph marker) and the last paragraph (photo list) must be equal and non-empty.
     for(int rr = 0; rr < t2.Rows.Count; rr++)
     {
      bool exitloop = false;
      if(rr + 1 >= t2.Rows.Count) break;
      if(t2.Rows[rr].Cells.Last().Paragraphs.First().Text == t2.Rows[rr + 1].Cells.Last().Paragraphs.First().Text && !string.IsNullOrEmpty(t2.Rows[rr].Cells.Last().Paragraphs.First().Text) && t2.Rows[rr].Cells.Last().Paragraphs.Last().Text == t2.Rows[rr + 1].Cells.Last().Paragraphs.Last().Text && !string.IsNullOrEmpty(t2.Rows[rr].Cells.Last().Paragraphs.Last().Text))
      {
       int lastEqualRow = rr;
       // The column to merge is taken from the row's actual cell count rather than a fixed index.
       int lastColumn = t2.Rows[lastEqualRow].Cells.Count - 1;
       while(t2.Rows[lastEqualRow].Cells.Last().Paragraphs.First().Text == t2.Rows[lastEqualRow + 1].Cells.Last().Paragraphs.First().Text && !string.IsNullOrEmpty(t2.Rows[lastEqualRow].Cells.Last().Paragraphs.First().Text) && t2.Rows[lastEqualRow].Cells.Last().Paragraphs.Last().Text == t2.Rows[lastEqualRow + 1].Cells.Last().Paragraphs.Last().Text && !string.IsNullOrEmpty(t2.Rows[lastEqualRow].Cells.Last().Paragraphs.Last().Text))
       {
        lastEqualRow++;
        if(lastEqualRow + 1 >= t2.Rows.Count)
        {
         exitloop = true;
         break;
        }
       }
       t2.MergeCellsInColumn(lastColumn, rr, lastEqualRow);
       rr = lastEqualRow - 1;
      }
      if(exitloop) break;
     }
     t2.Alignment = Alignment.center;
     par.InsertTableBeforeSelf(t2).AutoFit = AutoFit.Window;
    }
    else
    {
     // The 24-hour table has two header rows, one row per counted 24-hour row, and eight columns.
     // Columns are: position; magnetic median and max; electric median and max; norm; limit value;
     // graphs and photos.
     table = document.AddTable(2 + twentyFourHourRows, 8);
     table.Rows[0].TableHeader = true;
     table.Rows[1].TableHeader = true;
     table.SetColumnWidth(0, 590);
     table.SetColumnWidth(1, 700);
     table.SetColumnWidth(2, 700);
     table.SetColumnWidth(3, 700);
     table.SetColumnWidth(4, 700);
     table.SetColumnWidth(5, 500);
     table.SetColumnWidth(6, 480);
     table.SetColumnWidth(7, 590);
     table.Alignment = Alignment.both;
     table.Design = TableDesign.TableGrid;
     // Columns 0, 5, 6 and 7 are merged across the two header rows, so only row 0 carries their
     // captions.
     table.MergeCellsInColumn(0, 0, 1);
     table.MergeCellsInColumn(5, 0, 1);
     table.MergeCellsInColumn(6, 0, 1);
     table.MergeCellsInColumn(7, 0, 1);
     // The merge is done before the captions are written, so row 0's cells shift. The original
     // columns 5, 6 and 7 are addressed as Cells[2], Cells[3] and Cells[4], while the data rows
     // keep all eight cells.
     MergeAndFormatCells(table.Rows[0], 1, 4);
     table.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[0].Cells[0].Paragraphs.First().Append("Posizione di misura nel dettaglio").Bold();
     table.Rows[0].Cells[0].Paragraphs.First().Font(ff);
     table.Rows[0].Cells[0].Paragraphs.First().FontSize(8);
     table.Rows[0].Cells[0].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[0].Cells[2].Paragraphs.First().Append("NORMA DI RIFERIM. APPLICATA").Bold();
     table.Rows[0].Cells[2].Paragraphs.First().Font(ff);
     table.Rows[0].Cells[2].Paragraphs.First().FontSize(8);
     table.Rows[0].Cells[2].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[0].Cells[3].Paragraphs.First().Append("VALORE LIMITE\no\nINDICE % MASSIMO").Bold();
     table.Rows[0].Cells[3].Paragraphs.First().Font(ff);
     table.Rows[0].Cells[3].Paragraphs.First().FontSize(8);
     table.Rows[0].Cells[3].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[0].Cells[4].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[0].Cells[4].Paragraphs.First().Append("GRAFICI\ne\nFOTO\n(se esistenti)").Bold();
     table.Rows[0].Cells[4].Paragraphs.First().Font(ff);
     table.Rows[0].Cells[4].Paragraphs.First().FontSize(8);
     table.Rows[0].Cells[4].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[0].Cells[1].Paragraphs.First().Append("Valori misurati");
     table.Rows[0].Cells[1].Paragraphs.First().Font(ff);
     table.Rows[0].Cells[1].Paragraphs.First().FontSize(8);
     table.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[1].Cells[1].Paragraphs.First().Append("Campo\nMagnetico\nValore Assoluto\nMediana\nWIDEBAND\n(µT)").Bold();
     table.Rows[1].Cells[1].Paragraphs.First().Font(ff);
     table.Rows[1].Cells[1].Paragraphs.First().FontSize(7);
     table.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[1].Cells[2].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[1].Cells[2].Paragraphs.First().Append("Campo\nMagnetico\nValore Assoluto\nMediana\nMAX\n(µT)").Bold();
     table.Rows[1].Cells[2].Paragraphs.First().Font(ff);
     table.Rows[1].Cells[2].Paragraphs.First().FontSize(7);
     table.Rows[1].Cells[2].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[1].Cells[3].Paragraphs.First().Append("Campo\nElettrico\nValore Assoluto\nMediana\nWIDEBAND\n(V/m)").Bold();
     table.Rows[1].Cells[3].Paragraphs.First().Font(ff);
     table.Rows[1].Cells[3].Paragraphs.First().FontSize(7);
     table.Rows[1].Cells[3].Paragraphs.First().Alignment = Alignment.center;
     table.Rows[1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
     table.Rows[1].Cells[4].Paragraphs.First().Append("Campo\nElettrico\nValore Assoluto\nMediana\nMAX\n(V/m)").Bold();
     table.Rows[1].Cells[4].Paragraphs.First().Font(ff);
     table.Rows[1].Cells[4].Paragraphs.First().FontSize(7);
     table.Rows[1].Cells[4].Paragraphs.First().Alignment = Alignment.center;
     // Here the current row is r + 2 because there are only two header rows. Photo numbering works
     // as in the general table.
     int r = 0;
     int firstPhotoNumber = 1;
     int photoOffset = 0;

     for(int descIndex = 0; descIndex < mpcoll[mpc].DescList.Count; descIndex++)
     {
      string desc = mpcoll[mpc].DescList[descIndex].Description;
      double dist = mpcoll[mpc].DescList[descIndex].Distance;
      UnitDistanceEnum udist = mpcoll[mpc].DescList[descIndex].UnitDistance;

      foreach(MethodCEM me in mpcoll[mpc].DescList[descIndex].MethodsList)
      {
       foreach(MeasureCEM m in me.MeasuresList)
       {
        // Only used 24-hour measures are written. Their count, including the extra rows of the
        // three-row case, was reserved above.
        if(m.IsUsed && m.ParentMethod == "24 ore")
        {
         table.Rows[r + 2].Cells[0].VerticalAlignment = VerticalAlignment.Center;
         if(dist >= 0)
         {
          table.Rows[r + 2].Cells[0].Paragraphs.First().Append("Descrizione:\n").Bold();
          table.Rows[r + 2].Cells[0].Paragraphs.First().Append(desc + "\n");
          table.Rows[r + 2].Cells[0].Paragraphs.First().Append("Distanza:\n").Bold();
          table.Rows[r + 2].Cells[0].Paragraphs.First().Append(dist + " " + udist);
         }
         else
         {
          table.Rows[r + 2].Cells[0].Paragraphs.First().Append(desc);
         }
         table.Rows[r + 2].Cells[0].Paragraphs.First().Font(ff);
         table.Rows[r + 2].Cells[0].Paragraphs.First().FontSize(8);
         // In the three-row case, every column except 5 and 6 is merged across the three rows.
         // Each row then keeps its own limit name and limit value.
         if(m.Limit == "DPCM 08/07/03 n. 200" && m.Type == "Magnetico")
         {
          table.MergeCellsInColumn(0, r + 2, r + 4);
          table.MergeCellsInColumn(7, r + 2, r + 4);
          table.MergeCellsInColumn(1, r + 2, r + 4);
          table.MergeCellsInColumn(2, r + 2, r + 4);
          table.MergeCellsInColumn(3, r + 2, r + 4);
          table.MergeCellsInColumn(4, r + 2, r + 4);
         }
         if(mpcoll[mpc].DescList[descIndex].GraphsList.Count > 0)
         {
          table.Rows[r + 2].Cells[7].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[7].Paragraphs.First().Append("G. pag. seguenti").Bold();
          table.Rows[r + 2].Cells[7].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[7].Paragraphs.First().FontSize(8);
          table.Rows[r + 2].Cells[7].Paragraphs.First().Alignment = Alignment.center;
         }
         photoOffset = 0;
         if(mpcoll[mpc].DescList[descIndex].PhotosList.Count > 0)
         {
          table.Rows[r + 2].Cells[7].InsertParagraph();
          table.Rows[r + 2].Cells[7].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[7].Paragraphs.Last().Append("F. ").Bold();
          table.Rows[r + 2].Cells[7].Paragraphs.Last().Font(ff);
          table.Rows[r + 2].Cells[7].Paragraphs.Last().FontSize(8);
          table.Rows[r + 2].Cells[7].Paragraphs.Last().Alignment = Alignment.center;
         }
         foreach(Photo ph in mpcoll[mpc].DescList[descIndex].PhotosList)
         {
          table.Rows[r + 2].Cells[7].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[7].Paragraphs.Last().Append((firstPhotoNumber + photoOffset++) + " ").Bold();
          table.Rows[r + 2].Cells[7].Paragraphs.Last().Font(ff);
          table.Rows[r + 2].Cells[7].Paragraphs.Last().FontSize(8);
          table.Rows[r + 2].Cells[7].Paragraphs.Last().Alignment = Alignment.center;
         }
         // For magnetic measures, SecondValue goes to column 1 only when TypeSecondValue is set.
         // Value always goes to column 2, bold and underlined, coloured by OutComes[0].
         if(m.Type == "Magnetico")
         {
          if(!string.IsNullOrEmpty(m.TypeSecondValue))
          {
           table.Rows[r + 2].Cells[1].VerticalAlignment = VerticalAlignment.Center;
           table.Rows[r + 2].Cells[1].Paragraphs.First().Append(m.SecondValue.ToString()).Bold();
           table.Rows[r + 2].Cells[1].Paragraphs.First().Font(ff);
           table.Rows[r + 2].Cells[1].Paragraphs.First().FontSize(11);
           table.Rows[r + 2].Cells[1].Paragraphs.First().Color(darkBlue);
           table.Rows[r + 2].Cells[1].Paragraphs.First().Alignment = Alignment.center;
          }
          table.Rows[r + 2].Cells[2].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[2].Paragraphs.First().Append(m.Value.ToString()).Bold().UnderlineStyle(UnderlineStyle.singleLine);
          table.Rows[r + 2].Cells[2].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[2].Paragraphs.First().FontSize(11);
          if(m.OutComes[0])
          {
           // A passing magnetic measure under a population name marks the population limit as
           // applied. A failing one also clears the population flag, and so does a failure against
           // the worker limit.
           if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200")
           {
            populationLimitApplied = true;
           }
           table.Rows[r + 2].Cells[2].Paragraphs.First().Color(darkBlue);
          }
          else
          {
           if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200")
           {
            populationLimitApplied = true;
            populationLimitRespected = false;
           }
           else if(m.Limit == "Lavoratori 2013/35")
           {
            populationLimitRespected = false;
           }
           table.Rows[r + 2].Cells[2].Paragraphs.First().Color(darkRed);
          }
          table.Rows[r + 2].Cells[2].Paragraphs.First().Alignment = Alignment.center;
         }
         else
         {
          // The non-magnetic branch mirrors the magnetic one in columns 3 and 4, with both values
          // converted to V/m. It also accepts two more population limit names when setting the
          // population flags.
          if(!string.IsNullOrEmpty(m.TypeSecondValue))
          {
           table.Rows[r + 2].Cells[3].VerticalAlignment = VerticalAlignment.Center;
           table.Rows[r + 2].Cells[3].Paragraphs.First().Append(CalculatorCEM.ConvertUMValue(m.SecondValue, m.UnitValue, UnitValueEnumCEM.VoltPerMeter).ToString()).Bold();
           table.Rows[r + 2].Cells[3].Paragraphs.First().Font(ff);
           table.Rows[r + 2].Cells[3].Paragraphs.First().FontSize(11);
           table.Rows[r + 2].Cells[3].Paragraphs.First().Color(darkBlue);
           table.Rows[r + 2].Cells[3].Paragraphs.First().Alignment = Alignment.center;
          }
          table.Rows[r + 2].Cells[4].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[4].Paragraphs.First().Append(CalculatorCEM.ConvertUMValue(m.Value, m.UnitValue, UnitValueEnumCEM.VoltPerMeter).ToString()).Bold().UnderlineStyle(UnderlineStyle.singleLine);
          table.Rows[r + 2].Cells[4].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[4].Paragraphs.First().FontSize(11);

          if(m.OutComes[0])
          {
           if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200" || m.Limit == "DPCM 08/07/03 n. 199" || m.Limit == "Legge 30 Dicembre 2023 n. 214")
           {
            populationLimitApplied = true;
           }
           table.Rows[r + 2].Cells[4].Paragraphs.First().Color(darkBlue);
          }
          else
          {
           if(m.Limit == "Popolazione Racc. '99/519" || m.Limit == "DPCM 08/07/03 n. 200" || m.Limit == "DPCM 08/07/03 n. 199" || m.Limit == "Legge 30 Dicembre 2023 n. 214")
           {
            populationLimitApplied = true;
            populationLimitRespected = false;
           }
           else if(m.Limit == "Lavoratori 2013/35")
           {
            populationLimitRespected = false;
           }
           table.Rows[r + 2].Cells[4].Paragraphs.First().Color(darkRed);
          }
          table.Rows[r + 2].Cells[4].Paragraphs.First().Alignment = Alignment.center;
         }
         // The norm cell shows the limit name underlined. The first law-limit label is added
         // unless it is "Single", and "( H )" always ends the cell.
         table.Rows[r + 2].Cells[5].VerticalAlignment = VerticalAlignment.Center;
         table.Rows[r + 2].Cells[5].Paragraphs.First().Append(m.Limit).Bold().UnderlineStyle(UnderlineStyle.singleLine);
         if(m.LawLimits[0] != "Single") table.Rows[r + 2].Cells[5].Paragraphs.First().Append("\n" + m.LawLimits[0]).Bold();
         table.Rows[r + 2].Cells[5].Paragraphs.First().Append("\n( H )").Bold();
         table.Rows[r + 2].Cells[5].Paragraphs.First().Font(ff);
         table.Rows[r + 2].Cells[5].Paragraphs.First().FontSize(8);
         table.Rows[r + 2].Cells[5].Paragraphs.First().Alignment = Alignment.center;
         table.Rows[r + 2].Cells[6].VerticalAlignment = VerticalAlignment.Center;
         table.Rows[r + 2].Cells[6].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[0]) + " " + m.LawLimitsUM[0].EnumDescription()).Bold();
         table.Rows[r + 2].Cells[6].Paragraphs.First().Font(ff);
         table.Rows[r + 2].Cells[6].Paragraphs.First().FontSize(10);
         table.Rows[r + 2].Cells[6].Paragraphs.First().Color(darkBlue);
         table.Rows[r + 2].Cells[6].Paragraphs.First().Alignment = Alignment.center;
         // Each further law limit takes the next row and repeats the limit name with that label
         // and value. With three law limits, r advances twice here and once at the end, using
         // exactly the three rows reserved for that case.
         if(m.LawLimits.Count > 1)
         {
          r++;
          table.Rows[r + 2].Cells[5].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[5].Paragraphs.First().Append(m.Limit + "\n").Bold().UnderlineStyle(UnderlineStyle.singleLine);
          table.Rows[r + 2].Cells[5].Paragraphs.First().Append(m.LawLimits[1]).Bold();
          table.Rows[r + 2].Cells[5].Paragraphs.First().Append("\n( H )").Bold();
          table.Rows[r + 2].Cells[5].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[5].Paragraphs.First().FontSize(8);
          table.Rows[r + 2].Cells[5].Paragraphs.First().Alignment = Alignment.center;
          table.Rows[r + 2].Cells[6].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[6].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[1]) + " " + m.LawLimitsUM[1].EnumDescription()).Bold();
          table.Rows[r + 2].Cells[6].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[6].Paragraphs.First().FontSize(10);
          table.Rows[r + 2].Cells[6].Paragraphs.First().Color(darkBlue);
          table.Rows[r + 2].Cells[6].Paragraphs.First().Alignment = Alignment.center;
         }
         if(m.LawLimits.Count > 2)
         {
          r++;
          table.Rows[r + 2].Cells[5].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[5].Paragraphs.First().Append(m.Limit + "\n").Bold().UnderlineStyle(UnderlineStyle.singleLine);
          table.Rows[r + 2].Cells[5].Paragraphs.First().Append(m.LawLimits[2]).Bold();
          table.Rows[r + 2].Cells[5].Paragraphs.First().Append("\n( H )").Bold();
          table.Rows[r + 2].Cells[5].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[5].Paragraphs.First().FontSize(8);
          table.Rows[r + 2].Cells[5].Paragraphs.First().Alignment = Alignment.center;
          table.Rows[r + 2].Cells[6].VerticalAlignment = VerticalAlignment.Center;
          table.Rows[r + 2].Cells[6].Paragraphs.First().Append(FormatNotDecimalValues(m.LawLimitsValues[2]) + " " + m.LawLimitsUM[2].EnumDescription()).Bold();
          table.Rows[r + 2].Cells[6].Paragraphs.First().Font(ff);
          table.Rows[r + 2].Cells[6].Paragraphs.First().FontSize(10);
          table.Rows[r + 2].Cells[6].Paragraphs.First().Color(darkBlue);
          table.Rows[r + 2].Cells[6].Paragraphs.First().Alignment = Alignment.center;
         }
         r++;
        }
       }
      }
      firstPhotoNumber += photoOffset;
     }

     table.Alignment = Alignment.center;
     par.InsertTableBeforeSelf(table).AutoFit = AutoFit.Window;
    }
    // Progress for this point reaches 0.5 once its results table is in place.
    pdc.SetProgress(0.5);

    // Graphs are collected across the point's descriptors in list order, which is the same order
    // they are numbered on the pages.
    List<Graph> graphs = new List<Graph>();

    foreach(MeasureDescriptorCEM md in mpcoll[mpc].DescList)
    {
     foreach(Graph gr in md.GraphsList)
     {
      // Graphs whose type mentions static field or 24 hours are included only when their Status is
      // true. Any other graph is always included.
      if(!gr.GraphType.Contains("Campo statico") || gr.Status)
      {
       if(!gr.GraphType.Contains("24 ore") || gr.Status)
       {
        graphs.Add(gr);
       }
      }
     }
    }

    int numberOfGraphs = graphs.Count;
    if(numberOfGraphs > 0)
    {
     // The graph pages start on a new page after the results and notes tables.
     par.InsertParagraphBeforeSelf("").InsertPageBreakAfterSelf();

     // Graphs are placed three per table, with a last partial table if needed. For example, 7
     // graphs give 7 % 3 = 1 in the last table, so 7 / 3 + 1 = 3 tables.
     int graphsInLastTable = numberOfGraphs % 3;
     int partialTable = 0;

     if(graphsInLastTable > 0)
      partialTable = 1;

     int numberOfTables = numberOfGraphs / 3 + partialTable;
     int countGraphs = 0;

     for(int tableIndex = 0; tableIndex < numberOfTables; tableIndex++)
     {
      // Each graph table is a single 3-row column, one graph per row, at the same width used by
      // the other tables of the section.
      Table grTable = document.AddTable(3, 1);

      grTable.SetColumnWidth(0, 5320);
      grTable.Alignment = Alignment.both;
      grTable.Design = TableDesign.TableGrid;

      // countGraphs runs across all tables, and countGraphs % 3 picks the row. The loop stops when
      // a table's third row is filled or the graphs run out. With 7 graphs: table one holds 0 to
      // 2, table two holds 3 to 5, and table three holds only 6.
      do
      {
       // Each graph gets a bold, underlined dark blue caption "Parent - GraphType" above its
       // picture.
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().Append(graphs[countGraphs].Parent + " - " + graphs[countGraphs].GraphType + "\n").Bold().UnderlineStyle(UnderlineStyle.singleLine);
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().Font(ff);
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().FontSize(10);
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().Color(darkBlue);
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().Alignment = Alignment.center;
       Picture graphPicture;

       // Any load failure is replaced by a message naming the measure point, so the caller sees
       // which point's graph list to check. The original exception is not kept.
       try
       {
        graphPicture = PicFromFile2(graphs[countGraphs].Location, document, 12);
       }
       catch(Exception)
       {
        throw new Exception($"Si è verificato un problema con l'inserimento del grafico a livello del punto di misura {mpc + 1}; controllare la lista dei grafici e verificare che i file associati siano aggiornati.");
       }
       // Every graph is drawn at the same fixed width and height, regardless of the image's own
       // size.
       graphPicture.Height = 230;
       graphPicture.Width = 610;
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().AppendPicture(graphPicture);
       grTable.Rows[countGraphs % 3].Cells[0].Paragraphs.First().Alignment = Alignment.center;
       // The borders of all three rows are reset with blank after every graph, so the graph pages
       // show no grid lines.
       foreach(Novacode.Row rw in grTable.Rows)
        ReformatBorders(rw, blank);
       countGraphs++;
      }
      while(countGraphs % 3 != 0 && countGraphs < numberOfGraphs);
      grTable.Alignment = Alignment.center;
      par.InsertTableBeforeSelf(grTable).AutoFit = AutoFit.Window;
      // A page break is placed between graph tables but not after the last one. The photo section
      // or the action programme adds its own break.
      if(tableIndex != numberOfTables - 1) par.InsertParagraphBeforeSelf("").InsertPageBreakAfterSelf();
      // A full collection, with a wait for finalizers, runs after each graph table and after each
      // photo. This reclaims memory held by loaded images before the next ones are read.
      GC.Collect();
      GC.WaitForPendingFinalizers();
     }
    }
    // Photos from all descriptors of the point are counted, to size one shared photo table.
    int numberOfPhotos = 0;

    foreach(MeasureDescriptorCEM md in mpcoll[mpc].DescList)
    {
     numberOfPhotos += md.PhotosList.Count;
    }

    if(numberOfPhotos > 0)
    {
     par.InsertParagraphBeforeSelf("").InsertPageBreakAfterSelf();
     // Two photos per row, with a last half row when the count is odd. For example, 5 photos give
     // 2 + 1 = 3 rows, and the photo count variable is reused to hold the row count.
     int fullPhotoRows = numberOfPhotos / 2;
     int halfPhotoRow = numberOfPhotos % 2;
     numberOfPhotos = fullPhotoRows + halfPhotoRow;

     Table photoTable = document.AddTable(numberOfPhotos, 2);

     photoTable.SetColumnWidth(0, 2660);
     photoTable.SetColumnWidth(1, 2660);
     photoTable.Alignment = Alignment.both;
     photoTable.Design = TableDesign.TableGrid;
     // Borders are blanked once, right after creation, since the row count is fixed.
     foreach(Novacode.Row rw in photoTable.Rows)
      ReformatBorders(rw, blank);

     int photoIndex = 0;

     // Photos are walked in the same descriptor order as the "F." numbers in the results table, so
     // "FOTO n" here matches the numbers listed there.
     foreach(MeasureDescriptorCEM md in mpcoll[mpc].DescList)
     {
      foreach(Photo ph in md.PhotosList)
      {
       // photoIndex / 2 gives the row and photoIndex % 2 the column. For example, the fifth photo
       // (index 4) goes to row 2, column 0, and is captioned "FOTO 5".
       int row = photoIndex / 2;
       int column = photoIndex % 2;

       photoTable.Rows[row].Cells[column].Paragraphs.First().Append("FOTO " + (photoIndex + 1) + "\n").Bold().UnderlineStyle(UnderlineStyle.singleLine);
       photoTable.Rows[row].Cells[column].Paragraphs.First().Font(ff);
       photoTable.Rows[row].Cells[column].Paragraphs.First().FontSize(10);
       photoTable.Rows[row].Cells[column].Paragraphs.First().Color(darkBlue);
       photoTable.Rows[row].Cells[column].Paragraphs.First().Alignment = Alignment.center;
       Picture photoPicture;

       try
       {
        // A photo that fails to load aborts the whole generation with a message naming the measure
        // point.
        photoPicture = PicFromFile2(ph.Location, document, 2);
       }
       catch(Exception)
       {
        throw new Exception($"Si è verificato un problema con l'inserimento di una foto a livello del punto di misura {mpc + 1}; controllare la lista delle foto e verificare che i file associati siano inseriti e aggiornati.");
       }
       photoTable.Rows[row].Cells[column].Paragraphs.First().AppendPicture(photoPicture);
       photoTable.Rows[row].Cells[column].Paragraphs.First().Alignment = Alignment.center;
       photoIndex++;
       GC.Collect();
       GC.WaitForPendingFinalizers();
      }
     }
     photoTable.Alignment = Alignment.center;
     par.InsertTableBeforeSelf(photoTable).AutoFit = AutoFit.Window;
    }
    // The action programme always starts on a new page, whether or not graphs or photos were
    // inserted.
    par.InsertParagraphBeforeSelf("").InsertPageBreakAfterSelf();
    pdc.SetProgress(0.7);

    Paragraph actionTitle = par.InsertParagraphBeforeSelf("Programma di azione per il punto " + (mpc + 1) + "\n");
    actionTitle.Bold().UnderlineStyle(UnderlineStyle.singleLine);
    actionTitle.Font(ff);
    actionTitle.FontSize(12);

    // The action table has six rows of label and answer. In order: prohibitions, improvement
    // suggestions, signage, further risk-reduction measures, propulsive risk of ferromagnetic
    // objects above the static threshold, and alternative equipment.
    Table t3 = document.AddTable(6, 2);
    t3.SetColumnWidth(0, 1330);
    t3.SetColumnWidth(1, 3990);
    t3.Alignment = Alignment.both;
    t3.Design = TableDesign.TableGrid;
    // The outer left and right borders are blanked, leaving only horizontal rules and the divider
    // between label and answer.
    t3.Rows[0].Cells[0].SetBorder(Novacode.TableCellBorderType.Left, blank);
    t3.Rows[0].Cells[1].SetBorder(Novacode.TableCellBorderType.Right, blank);
    t3.Rows[1].Cells[0].SetBorder(Novacode.TableCellBorderType.Left, blank);
    t3.Rows[1].Cells[1].SetBorder(Novacode.TableCellBorderType.Right, blank);
    t3.Rows[2].Cells[0].SetBorder(Novacode.TableCellBorderType.Left, blank);
    t3.Rows[2].Cells[1].SetBorder(Novacode.TableCellBorderType.Right, blank);
    t3.Rows[3].Cells[0].SetBorder(Novacode.TableCellBorderType.Left, blank);
    t3.Rows[3].Cells[1].SetBorder(Novacode.TableCellBorderType.Right, blank);
    t3.Rows[4].Cells[0].SetBorder(Novacode.TableCellBorderType.Left, blank);
    t3.Rows[4].Cells[1].SetBorder(Novacode.TableCellBorderType.Right, blank);
    t3.Rows[5].Cells[0].SetBorder(Novacode.TableCellBorderType.Left, blank);
    t3.Rows[5].Cells[1].SetBorder(Novacode.TableCellBorderType.Right, blank);
    // Each cell gets the same top and bottom margins, to space out the long texts.
    t3.Rows[0].Cells[0].MarginTop = 10;
    t3.Rows[0].Cells[0].MarginBottom = 10;
    t3.Rows[0].Cells[1].MarginTop = 10;
    t3.Rows[0].Cells[1].MarginBottom = 10;
    t3.Rows[1].Cells[0].MarginTop = 10;
    t3.Rows[1].Cells[0].MarginBottom = 10;
    t3.Rows[1].Cells[1].MarginTop = 10;
    t3.Rows[1].Cells[1].MarginBottom = 10;
    t3.Rows[2].Cells[0].MarginTop = 10;
    t3.Rows[2].Cells[0].MarginBottom = 10;
    t3.Rows[2].Cells[1].MarginTop = 10;
    t3.Rows[2].Cells[1].MarginBottom = 10;
    t3.Rows[3].Cells[0].MarginTop = 10;
    t3.Rows[3].Cells[0].MarginBottom = 10;
    t3.Rows[3].Cells[1].MarginTop = 10;
    t3.Rows[3].Cells[1].MarginBottom = 10;
    t3.Rows[4].Cells[0].MarginTop = 10;
    t3.Rows[4].Cells[0].MarginBottom = 10;
    t3.Rows[4].Cells[1].MarginTop = 10;
    t3.Rows[4].Cells[1].MarginBottom = 10;
    t3.Rows[5].Cells[0].MarginTop = 10;
    t3.Rows[5].Cells[0].MarginBottom = 10;
    t3.Rows[5].Cells[1].MarginTop = 10;
    t3.Rows[5].Cells[1].MarginBottom = 10;
    t3.Rows[0].Cells[0].Paragraphs.First().Append("Divieti").Bold();
    t3.Rows[0].Cells[0].Paragraphs.First().Font(ff);
    t3.Rows[0].Cells[0].Paragraphs.First().FontSize(11);
    t3.Rows[0].Cells[0].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Top;
    t3.Rows[1].Cells[0].Paragraphs.First().Append("Suggerimenti migliorativi").Bold();
    t3.Rows[1].Cells[0].Paragraphs.First().Font(ff);
    t3.Rows[1].Cells[0].Paragraphs.First().FontSize(11);
    t3.Rows[1].Cells[0].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[1].Cells[0].VerticalAlignment = VerticalAlignment.Top;
    t3.Rows[2].Cells[0].Paragraphs.First().Append("Segnaletica").Bold();
    t3.Rows[2].Cells[0].Paragraphs.First().Font(ff);
    t3.Rows[2].Cells[0].Paragraphs.First().FontSize(11);
    t3.Rows[2].Cells[0].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[2].Cells[0].VerticalAlignment = VerticalAlignment.Top;
    t3.Rows[3].Cells[0].Paragraphs.First().Append("Ulteriori misure volte alla riduzione del rischio").Bold();
    t3.Rows[3].Cells[0].Paragraphs.First().Font(ff);
    t3.Rows[3].Cells[0].Paragraphs.First().FontSize(11);
    t3.Rows[3].Cells[0].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[3].Cells[0].VerticalAlignment = VerticalAlignment.Top;
    t3.Rows[4].Cells[0].Paragraphs.First().Append("Rischio propulsivo di oggetti ferromagnetici in campi magnetici statici con induzione magnetica superiore a 3 mT").Bold();
    t3.Rows[4].Cells[0].Paragraphs.First().Font(ff);
    t3.Rows[4].Cells[0].Paragraphs.First().FontSize(11);
    t3.Rows[4].Cells[0].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[4].Cells[0].VerticalAlignment = VerticalAlignment.Top;
    t3.Rows[5].Cells[0].Paragraphs.First().Append("Esistono attrezzature di lavoro alternative progettate per ridurre i livelli di esposizione a campi elettromagnetici?").Bold();
    t3.Rows[5].Cells[0].Paragraphs.First().Font(ff);
    t3.Rows[5].Cells[0].Paragraphs.First().FontSize(11);
    t3.Rows[5].Cells[0].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[5].Cells[0].VerticalAlignment = VerticalAlignment.Top;
    // bansListed records that the prohibitions cell already holds a bulleted list. A later
    // static-field prohibition is then added as another list instead of as plain text.
    bool bansListed = false;

    // Prohibitions when the population limit failed. Both action levels exceeded gives the
    // population ban plus the upper-level text. Only the lower level gives the population ban plus
    // the lower-level text. Only the upper level gives the population ban plus the upper-level
    // text. Neither gives the population ban alone, as plain text.
    if(populationLimitApplied && !populationLimitRespected)
    {
     if(!lowerActionLevelRespected)
     {
      if(!upperActionLevelRespected)
      {
       bansListed = true;
       // The bulleted list is created on the document, styled item by item, and then inserted into
       // the answer cell of the first row.
       List bans = document.AddList(null, 0, Novacode.ListItemType.Bulleted);
       document.AddListItem(bans, "Essendo superato il limite per la popolazione, limite valido anche per i lavoratori non addetti alla mansione specifica e per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla raccomandazione del consiglio europeo 519/1999 che riporta i valori limite prescritti dalla guida ICNIRP 1998, SI VIETA la permanenza o l’eventuale transito del personale sopra citato.\nVIETARE inoltre l’utilizzo della sorgente al personale sopracitato.");
       document.AddListItem(bans, "Essendo superato il Livello di Azione Superiore, non è più garantita la conformità ai Valori Limite di Esposizione, di conseguenza l’operatore e la postazione non risultano a norma ai sensi di quanto riportanto nel D.Lgs 81/08 Titolo VIII capo IV. Risulta pertanto obbligatorio che il datore di lavoro provveda, valutando in maniera opportuna la situazione, ad apportare interventi migliorativi per riportare il livello di campo entro i limiti in modo da garantire le migliori condizioni di lavoro possibili. Se presenti, seguire i suggerimenti riportati di seguito.");
       foreach(Paragraph l in bans.Items)
       { 
        l.Font(ff);
        l.FontSize(11);
       }
       t3.Rows[0].Cells[1].InsertList(bans);
       t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
      else
      {
       bansListed = true;
       List bans = document.AddList(null, 0, Novacode.ListItemType.Bulleted);
       document.AddListItem(bans, "Essendo superato il limite per la popolazione, limite valido anche per i lavoratori non addetti alla mansione specifica e per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla raccomandazione del consiglio europeo 519/1999 che riporta i valori limite prescritti dalla guida ICNIRP 1998, SI VIETA la permanenza o l’eventuale transito del personale sopra citato.\nVIETARE inoltre l’utilizzo della sorgente al personale sopracitato.");
       document.AddListItem(bans, "Essendo superato il Livello di Azione Inferiore, ma non il Livello di Azione Superiore, il lavoratore rientra nei limiti di legge. È comunque fortemente consigliato che il datore di lavoro provveda, valutando in maniera opportuna la situazione, ad apportare interventi migliorativi per riportare il livello di campo entro i LA inferiori in modo da garantire le migliori condizioni di lavoro possibili. Se presenti, seguire i suggerimenti riportati di seguito.");
       foreach(Paragraph l in bans.Items)
       { 
        l.Font(ff);
        l.FontSize(11);
       }
       t3.Rows[0].Cells[1].InsertList(bans);
       t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
     }
     else if(!upperActionLevelRespected)
     {
      bansListed = true;
      List bans = document.AddList(null, 0, Novacode.ListItemType.Bulleted);
      document.AddListItem(bans, "Essendo superato il limite per la popolazione, limite valido anche per i lavoratori non addetti alla mansione specifica e per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla raccomandazione del consiglio europeo 519/1999 che riporta i valori limite prescritti dalla guida ICNIRP 1998, SI VIETA la permanenza o l’eventuale transito del personale sopra citato.\nVIETARE inoltre l’utilizzo della sorgente al personale sopracitato.");
      document.AddListItem(bans, "Essendo superato il Livello di Azione Superiore, non è più garantita la conformità ai Valori Limite di Esposizione, di conseguenza l’operatore e la postazione non risultano a norma ai sensi di quanto riportanto nel D.Lgs 81/08 Titolo VIII capo IV. Risulta pertanto obbligatorio che il datore di lavoro provveda, valutando in maniera opportuna la situazione, ad apportare interventi migliorativi per riportare il livello di campo entro i limiti in modo da garantire le migliori condizioni di lavoro possibili. Se presenti, seguire i suggerimenti riportati di seguito.");
      foreach(Paragraph l in bans.Items)
      { 
       l.Font(ff);
       l.FontSize(11);
      }
      t3.Rows[0].Cells[1].InsertList(bans);
      t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     else if(bansListed)
     {
      List bans = document.AddList(null, 0, Novacode.ListItemType.Bulleted);
      document.AddListItem(bans, "Essendo superato il limite per la popolazione, limite valido anche per i lavoratori non addetti alla mansione specifica e per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla raccomandazione del consiglio europeo 519/1999 che riporta i valori limite prescritti dalla guida ICNIRP 1998, si vieta la permanenza o l’eventuale transito del personale sopra citato.\nVIETARE inoltre l’utilizzo della sorgente al personale sopracitato.");
      foreach(Paragraph l in bans.Items)
      { 
       l.Font(ff);
       l.FontSize(11);
      }
      t3.Rows[0].Cells[1].InsertList(bans);
      t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     else
     {
      t3.Rows[0].Cells[1].Paragraphs.First().Append("Essendo superato il limite per la popolazione, limite valido anche per i lavoratori non addetti alla mansione specifica e per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla raccomandazione del consiglio europeo 519/1999 che riporta i valori limite prescritti dalla guida ICNIRP 1998, si vieta la permanenza o l’eventuale transito del personale sopra citato.\nVIETARE inoltre l’utilizzo della sorgente al personale sopracitato.");
      t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     // A static-field failure adds its own prohibition after the population ones. It is a list
     // when a list is already present, and a plain appended paragraph otherwise.
     if(!staticFieldLimitsRespected)
     {
      if(bansListed)
      {
       List bans = document.AddList(null, 0, Novacode.ListItemType.Bulleted);
       document.AddListItem(bans, "Essendo superato il limite dei campi statici per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla direttiva europea 2013/35, recepita nel D.Lgs 81/08 tramite il D.Lgs 159/2016 SI VIETA la permanenza o l'eventuale transito del personale sopra citato.");
       foreach(Paragraph l in bans.Items)
       {
        l.Font(ff);
        l.FontSize(11);
       }
       t3.Rows[0].Cells[1].InsertList(bans);
       t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
      else
      {
       t3.Rows[0].Cells[1].Paragraphs.First().Append("Essendo superato il limite dei campi statici per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla direttiva europea 2013/35, recepita nel D.Lgs 81/08 tramite il D.Lgs 159/2016 SI VIETA la permanenza o l'eventuale transito del personale sopra citato.\n");
       t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
     }
    }
    else
    {
     if(!staticFieldLimitsRespected)
     {
      t3.Rows[0].Cells[1].Paragraphs.First().Append("Essendo superato il limite dei campi statici per i \"soggetti particolarmente a rischio\" come riportato negli specifici paragrafi di questo report, previsto dalla direttiva europea 2013/35, recepita nel D.Lgs 81/08 tramite il D.Lgs 159/2016 SI VIETA la permanenza o l'eventuale transito del personale sopra citato.\n");
      t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     if(!lowerActionLevelRespected)
     {
      if(!upperActionLevelRespected)
      {
       t3.Rows[0].Cells[1].Paragraphs.First().Append("Essendo superato il Livello di Azione Superiore, non è più garantita la conformità ai Valori Limite di Esposizione, di conseguenza l’operatore e la postazione non risultano a norma ai sensi di quanto riportanto nel D.Lgs 81/08 Titolo VIII capo IV. Risulta pertanto obbligatorio che il datore di lavoro provveda, valutando in maniera opportuna la situazione, ad apportare interventi migliorativi per riportare il livello di campo entro i limiti in modo da garantire le migliori condizioni di lavoro possibili. Se presenti, seguire i suggerimenti riportati di seguito.");
       t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
      else
      {
       t3.Rows[0].Cells[1].Paragraphs.First().Append("Essendo superato il Livello di Azione Inferiore, ma non il Livello di Azione Superiore, il lavoratore rientra nei limiti di legge.È comunque fortemente consigliato che il datore di lavoro provveda, valutando in maniera opportuna la situazione, ad apportare interventi migliorativi per riportare il livello di campo entro i LA inferiori in modo da garantire le migliori condizioni di lavoro possibili.Se presenti, seguire i suggerimenti riportati di seguito.");
       t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
     }
     else if(!upperActionLevelRespected)
     {
      t3.Rows[0].Cells[1].Paragraphs.First().Append("Essendo superato il Livello di Azione Superiore, non è più garantita la conformità ai Valori Limite di Esposizione, di conseguenza l’operatore e la postazione non risultano a norma ai sensi di quanto riportanto nel D.Lgs 81/08 Titolo VIII capo IV. Risulta pertanto obbligatorio che il datore di lavoro provveda, valutando in maniera opportuna la situazione, ad apportare interventi migliorativi per riportare il livello di campo entro i limiti in modo da garantire le migliori condizioni di lavoro possibili. Se presenti, seguire i suggerimenti riportati di seguito.");
      t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     else if(staticFieldLimitsRespected)
     {
      t3.Rows[0].Cells[1].Paragraphs.First().Append("Nessun divieto da applicare.");
      t3.Rows[0].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[0].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[0].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
    }
    // Suggestions mirror the prohibitions tree. With a population failure, the population advice
    // is combined with worker advice when the upper level was exceeded, and the implanted-device
    // advice is appended after it on a static-field failure.
    if(populationLimitApplied && !populationLimitRespected)
    {
     if(!lowerActionLevelRespected)
     {
      if(!upperActionLevelRespected)
      {
       t3.Rows[1].Cells[1].Paragraphs.First().Append("Popolazione: se previsto, e riportato nella tabella dettagliata, si raccomanda di tenere la distanza prescritta dalla suddetta sorgente mentre è in funzione.\nLavoratori: come riportato nella tabella dettagliata, è necessario mantenere la distanza sopra prescritta dalla suddetta sorgente mentre è in funzione.");
       t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
      else
      {
       t3.Rows[1].Cells[1].Paragraphs.First().Append("Popolazione: Se previsto, e riportato nella tabella dettagliata, si raccomanda di tenere la distanza prescritta dalla suddetta sorgente mentre è in funzione.");
       t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
     }
     else if(!upperActionLevelRespected)
     {
      t3.Rows[1].Cells[1].Paragraphs.First().Append("Popolazione: se previsto, e riportato nella tabella dettagliata, si raccomanda di tenere la distanza prescritta dalla suddetta sorgente mentre è in funzione.\nLavoratori: come riportato nella tabella dettagliata, è necessario mantenere la distanza sopra prescritta dalla suddetta sorgente mentre è in funzione.");
      t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     else
     {
      t3.Rows[1].Cells[1].Paragraphs.First().Append("Se previsto, e riportato nella tabella dettagliata, si raccomanda di tenere la distanza prescritta dalla suddetta sorgente mentre è in funzione.");
      t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     if(!staticFieldLimitsRespected)
     {
      t3.Rows[1].Cells[1].Paragraphs.First().Append("\nVietare la presenza e/o il lavoro sulla sorgente oggetto del punto di misura da parte dei soggetti portatori di dispositivi medici impiantati attivi.\nMantenere da parte degli stessi soggetti una distanza minima come riportato nella tabella dettagliata.");
      t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
    }
    else
    {
     if(!staticFieldLimitsRespected)
     {
      t3.Rows[1].Cells[1].Paragraphs.First().Append("Vietare la presenza e/o il lavoro sulla sorgente oggetto del punto di misura da parte dei soggetti portatori di dispositivi medici impiantati attivi.\nMantenere da parte degli stessi soggetti una distanza minima come riportato nella tabella dettagliata.\n");
      t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     if(!lowerActionLevelRespected)
     {
      if(!upperActionLevelRespected)
      {
       t3.Rows[1].Cells[1].Paragraphs.First().Append("Come riportato nella tabella dettagliata, è necessario mantenere la distanza sopra prescritta dalla suddetta sorgente mentre è in funzione.");
       t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
      else
      {
       t3.Rows[1].Cells[1].Paragraphs.First().Append("Se previsto e riportato nella tabella dettagliata, si raccomanda di tenere la distanza prescritta dalla suddetta sorgente mentre è in funzione.");
       t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
       t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
       t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
       t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
      }
     }
     else if(!upperActionLevelRespected)
     {
      t3.Rows[1].Cells[1].Paragraphs.First().Append("Come riportato nella tabella dettagliata, è necessario mantenere la distanza sopra prescritta dalla suddetta sorgente mentre è in funzione.");
      t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
     else if(staticFieldLimitsRespected)
     {
      t3.Rows[1].Cells[1].Paragraphs.First().Append("Nessun suggerimento applicabile.");
      t3.Rows[1].Cells[1].Paragraphs.First().Font(ff);
      t3.Rows[1].Cells[1].Paragraphs.First().FontSize(11);
      t3.Rows[1].Cells[1].Paragraphs.First().Alignment = Alignment.left;
      t3.Rows[1].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     }
    }
    // Signage is needed when the population limit or either action level failed, or when
    // high-frequency or static limits failed. The pacemaker and prosthesis signs are always shown
    // in that case; the electromagnetic-fields and strong-magnetic-field signs are added only for
    // high-frequency and static failures respectively.
    if(!populationLimitRespected || !lowerActionLevelRespected || !upperActionLevelRespected)
    {
     t3.Rows[2].Cells[1].Paragraphs.First().Append("Applicare la seguente segnaletica:\n\n");
     t3.Rows[2].Cells[1].Paragraphs.First().Font(ff);
     t3.Rows[2].Cells[1].Paragraphs.First().FontSize(11);
     t3.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     t3.Rows[2].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     // Sign images are read from the Helpers folder under the application's base directory, so
     // those files must be deployed with the program.
     Picture pacemakerSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/pacemaker.png", document);
     // Each sign is scaled to 52% of its size with integer arithmetic, so fractions are dropped.
     // For example, a width of 201 becomes 201 * 52 / 100 = 104.
     pacemakerSign.Width = pacemakerSign.Width * 52 / 100;
     pacemakerSign.Height = pacemakerSign.Height * 52 / 100;
     Picture prosthesisSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/protesi.png", document);
     prosthesisSign.Width = prosthesisSign.Width * 52 / 100;
     prosthesisSign.Height = prosthesisSign.Height * 52 / 100;
     t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(pacemakerSign);
     t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(prosthesisSign);
     if(!highFrequencyLimitsRespected)
     {
      Picture electromagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/electromagneticfields.png", document);
      electromagneticFieldsSign.Width = electromagneticFieldsSign.Width * 52 / 100;
      electromagneticFieldsSign.Height = electromagneticFieldsSign.Height * 52 / 100;
      t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(electromagneticFieldsSign);
     }
     if(!staticFieldLimitsRespected)
     {
      Picture strongMagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/strongmagneticfields.png", document);
      strongMagneticFieldsSign.Width = strongMagneticFieldsSign.Width * 52 / 100;
      strongMagneticFieldsSign.Height = strongMagneticFieldsSign.Height * 52 / 100;
      t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(strongMagneticFieldsSign);
     }
     t3.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.left;
    }
    else if(!highFrequencyLimitsRespected || !staticFieldLimitsRespected)
    {
     t3.Rows[2].Cells[1].Paragraphs.First().Append("Applicare la seguente segnaletica:\n\n");
     t3.Rows[2].Cells[1].Paragraphs.First().Font(ff);
     t3.Rows[2].Cells[1].Paragraphs.First().FontSize(11);
     t3.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     t3.Rows[2].Cells[1].VerticalAlignment = VerticalAlignment.Top;
     Picture pacemakerSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/pacemaker.png", document);
     pacemakerSign.Width = pacemakerSign.Width * 52 / 100;
     pacemakerSign.Height = pacemakerSign.Height * 52 / 100;
     Picture prosthesisSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/protesi.png", document);
     prosthesisSign.Width = prosthesisSign.Width * 52 / 100;
     prosthesisSign.Height = prosthesisSign.Height * 52 / 100;
     t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(pacemakerSign);
     t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(prosthesisSign);
     if(!highFrequencyLimitsRespected)
     {
      Picture electromagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/electromagneticfields.png", document);
      electromagneticFieldsSign.Width = electromagneticFieldsSign.Width * 52 / 100;
      electromagneticFieldsSign.Height = electromagneticFieldsSign.Height * 52 / 100;
      t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(electromagneticFieldsSign);
      t3.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     }
     if(!staticFieldLimitsRespected)
     {
      Picture strongMagneticFieldsSign = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/strongmagneticfields.png", document);
      strongMagneticFieldsSign.Width = strongMagneticFieldsSign.Width * 52 / 100;
      strongMagneticFieldsSign.Height = strongMagneticFieldsSign.Height * 52 / 100;
      t3.Rows[2].Cells[1].Paragraphs.First().AppendPicture(strongMagneticFieldsSign);
      t3.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     }
    }
    else
    {
     t3.Rows[2].Cells[1].Paragraphs.First().Append("Nessuna segnaletica da applicare.");
     t3.Rows[2].Cells[1].Paragraphs.First().Font(ff);
     t3.Rows[2].Cells[1].Paragraphs.First().FontSize(11);
     t3.Rows[2].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     t3.Rows[2].Cells[1].VerticalAlignment = VerticalAlignment.Top;
    }
    // The further-measures answer is fixed text, leaving the decision to the employer together
    // with the occupational doctor.
    t3.Rows[3].Cells[1].Paragraphs.First().Append("Da definire a cura del Datore di Lavoro in collaborazione con il Medico Competente.");
    t3.Rows[3].Cells[1].Paragraphs.First().Font(ff);
    t3.Rows[3].Cells[1].Paragraphs.First().FontSize(11);
    t3.Rows[3].Cells[1].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[3].Cells[1].VerticalAlignment = VerticalAlignment.Top;
    // The propulsive-risk answer depends only on the propulsion flag, which is cleared by a static
    // measure failing against the propulsion limit name.
    if(!propulsionActionLevelRespected)
    {
     t3.Rows[4].Cells[1].Paragraphs.First().Append("Si, fino alla distanza indicata nella tabella dettagliata e nel sommario conclusivo.");
     t3.Rows[4].Cells[1].Paragraphs.First().Font(ff);
     t3.Rows[4].Cells[1].Paragraphs.First().FontSize(11);
     t3.Rows[4].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     t3.Rows[4].Cells[1].VerticalAlignment = VerticalAlignment.Top;
    }
    else
    {
     t3.Rows[4].Cells[1].Paragraphs.First().Append("Non applicabile.");
     t3.Rows[4].Cells[1].Paragraphs.First().Font(ff);
     t3.Rows[4].Cells[1].Paragraphs.First().FontSize(11);
     t3.Rows[4].Cells[1].Paragraphs.First().Alignment = Alignment.left;
     t3.Rows[4].Cells[1].VerticalAlignment = VerticalAlignment.Top;
    }
    t3.Rows[5].Cells[1].Paragraphs.First().Append("Questo aspetto sarà valutato preventivamente in caso di acquisto - sostituzione di macchine, impianti, attrezzature, nell’ambito degli interventi migliorativi delle condizioni di lavoro.");
    t3.Rows[5].Cells[1].Paragraphs.First().Font(ff);
    t3.Rows[5].Cells[1].Paragraphs.First().FontSize(11);
    t3.Rows[5].Cells[1].Paragraphs.First().Alignment = Alignment.left;
    t3.Rows[5].Cells[1].VerticalAlignment = VerticalAlignment.Top;
    t3.Alignment = Alignment.center;
    par.InsertTableBeforeSelf(t3).AutoFit = AutoFit.Window;
    // A page break separates consecutive points but is not added after the last one.
    if(mpc < mpcoll.Count - 1)
    {
     par.InsertParagraphBeforeSelf("").InsertPageBreakAfterSelf();
    }
    pdc.SetProgress(0.8);
   }
   // The zero-area check runs only when the cached constant is greater than zero.
   if(Cache.GetInstance().GetConstant<int>(Constant.UseZeroAreaColumns) > 0)
   {
    bool isThereAreaZeroWarning = false;

    foreach(MeasurePointCEM mp in mpcoll)
    {
     // Descriptors of a point that share the same Description are grouped, and only groups with
     // more than one descriptor are examined. For example, three descriptors all described as
     // "Banco 1" form one group.
     foreach(IGrouping<string, MeasureDescriptorCEM> mdg in mp.DescList.GroupBy(x => x.Description).Where(g => g.Count() > 1))
     {
      // A group qualifies when any of its descriptors has a used weighted-peak or wideband
      // measure.
      if(mdg.Any(item => item.MethodsList.Where(me => me.Name == "Picco ponderato" && me.MeasuresList.Where(m => m.IsUsed).Any() || me.Name == "Analisi in frequenza o Wideband" && me.MeasuresList.Where(m => m.IsUsed).Any()).Any()))
      {
       // The warning is raised when no used measure in the group, checked against either of the
       // two population limit names, has OutCome true. Such a group has no distance at which that
       // limit passes.
       if(!mdg.Any(item => item.MethodsList.Where(me => me.MeasuresList.Where(m => m.Limit == "GENERAL PUBLIC '98" && m.IsUsed && m.OutCome || m.Limit == "Popolazione Racc. '99/519" && m.IsUsed && m.OutCome).Any()).Any()))
       {
        isThereAreaZeroWarning = true;
       }
      }
     }
    }
    // At most one warning is added, however many groups or points triggered the check.
    if(isThereAreaZeroWarning)
    {
     warningMessages.Add("Attenzione, all'interno di alcuni punti di misura che prevedono distanze di sicurezza non è stato possibile determinare la zona 0. Verrà assegnata di default la zona definita dai limiti analizzati in ciascun punto.");
    }
   }
   // The planimetry is inserted only when an image path is set, after all measure points.
   if(!string.IsNullOrEmpty(_planimetryImagePath))
   {
    InsertPlanimetry(document);
   }
  }
 }
}
