/*
 * Builds the summary tables of a Word report from a list of measure points and places them in the
 * document through the DocX library. The method first replaces ten confidence-level placeholders.
 * It then walks points, descriptors and methods once to count, per kind of method, how many
 * methods have at least one used measure. Each nonzero count sizes one table: weighted peak,
 * wideband, high-frequency electric field or static field. A second walk with the same filters
 * fills the data rows, and each table goes after its own anchor paragraph when one is given,
 * otherwise before the main paragraph.
 */
using Novacode;
using PelnoDor;
using static PelnoDor.DAL.Enums;
using PelnoDor.Models;
using PelnoDor.Shared;
using static PelnoDor.Shared.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace PelnoDor.Models
{
    internal partial class CEMDocXGenerator
    {
        /// <summary>
        /// Takes the document being filled, the measure points in report order, and up to four
        /// paragraphs that decide placement. mainPar is dereferenced whenever the weighted-peak
        /// table is built, a table has no anchor of its own, or the 24-hour note is added. The
        /// three table anchors may be null, and a null anchor sends its table before mainPar. The
        /// method also reads instance members declared elsewhere in the class: implicitPercentage,
        /// warningThresholdHighlight and the two legend formatting objects used with the check and
        /// cross symbols.
        /// </summary>
        private void InsertOverviewTables(DocX document, ObservableCollection<MeasurePointCEM> mpcoll, Paragraph mainPar, Paragraph widebandTablePar, Paragraph staticFieldTablePar, Paragraph HFTablePar)
        {
            // These three fills are computed once and shared by every result cell of the
            // weighted-peak table. Green marks a passing outcome and red a failing one. Orange is
            // laid over either of them afterwards by the warning-band check. The green and red
            // values come from HTML colour strings in GlobalConstants, translated through
            // ColorTranslator.FromHtml.
            Color cell_green = ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend);
            // Orange is built directly from ARGB components instead of a GlobalConstants entry. It
            // is used only in the weighted-peak table, and only when warningThresholdHighlight is
            // true.
            Color cell_orange = Color.FromArgb(255, 192, 000);
            Color cell_red = ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend);

            // The confidence level is read once from the application cache and used in two ways
            // below: as the text put into the ten placeholders, and as the gate and argument for
            // zonization. Each of the four tables calls CalculateZonization only inside a
            // zonConfLvl > 0 test. A level of 0 or less therefore leaves every zone cell without a
            // label.
            int zonConfLvl = Cache.GetInstance().GetConstant<int>(Constant.CemZonizationThresholdLevel);
            #region ZonizationConfidenceLevel
            // ReplaceText swaps every occurrence of each placeholder name in the document for the
            // same text. With zonConfLvl = 70, all ten names become "70 %". The template is
            // expected to contain these exact names. A name that does not occur in it matches
            // nothing, and no other name is looked for.
            if (zonConfLvl > 0)
            {
                document.ReplaceText("zonizationconfidencelevelfirst", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelsecond", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelthird", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelfourth", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelfifth", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelsixth", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelseventh", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidenceleveleighth", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidencelevelninth", $"{zonConfLvl} %");
                document.ReplaceText("zonizationconfidenceleveltenth", $"{zonConfLvl} %");
            }
            else
            {
                // With a level of 0 or less the placeholders still receive text, the fixed "50 %",
                // so none of the ten names stays visible in the output. The tables, however, get
                // no zone labels in this case, because every zonization step below is skipped when
                // the level is not positive.
                document.ReplaceText("zonizationconfidencelevelfirst", "50 %");
                document.ReplaceText("zonizationconfidencelevelsecond", "50 %");
                document.ReplaceText("zonizationconfidencelevelthird", "50 %");
                document.ReplaceText("zonizationconfidencelevelfourth", "50 %");
                document.ReplaceText("zonizationconfidencelevelfifth", "50 %");
                document.ReplaceText("zonizationconfidencelevelsixth", "50 %");
                document.ReplaceText("zonizationconfidencelevelseventh", "50 %");
                document.ReplaceText("zonizationconfidenceleveleighth", "50 %");
                document.ReplaceText("zonizationconfidencelevelninth", "50 %");
                document.ReplaceText("zonizationconfidenceleveltenth", "50 %");
            }
            #endregion
            // One counter per kind of method. Each counts methods, not measures, so a method with
            // five used measures adds 1. The counts size the tables created below. The later fill
            // loops apply the same name and measure filters, which is what keeps the rows created
            // equal to the rows written. If one side changes without the other, the table ends
            // with empty rows or the fill runs past the last row.
            int wbMeasureQty = 0;
            int pwMeasureQty = 0;
            int hfMMeasureQty = 0;
            int hfMHasData = 0;
            int hfEMeasureQty = 0;
            int sfMeasureQty = 0;
            int twfMeasureQty = 0;
            // Methods are matched by exact, case-sensitive comparison of Name, so any spelling
            // difference keeps a method out of every table. Example: point 1 has one descriptor
            // whose "Picco ponderato" method has a used measure, and point 2 has two such
            // descriptors. Then pwMeasureQty ends at 3, and the weighted-peak table gets three
            // data rows.
            foreach (MeasurePointCEM mp in mpcoll)
            {
                foreach (MeasureDescriptorCEM desc in mp.DescList)
                {
                    foreach (MethodCEM method in desc.MethodsList)
                    {
                        if (method.Name == "Picco ponderato")
                        {
                            if (method.MeasuresList.Any(item => item.IsUsed))
                                pwMeasureQty++;
                        }
                        if (method.Name == "Analisi in frequenza o Wideband")
                        {
                            if (method.MeasuresList.Any(item => item.IsUsed))
                                wbMeasureQty++;
                        }
                        // An "Alta frequenza" method is tested twice: once for a used magnetic
                        // measure and once for a used electric one. A method holding both kinds
                        // raises hfMMeasureQty and hfEMeasureQty together. Only hfEMeasureQty
                        // decides whether the high-frequency electric table below is built, and it
                        // sizes that table at two rows per counted method.
                        if (method.Name == "Alta frequenza")
                        {
                            if (method.MeasuresList.Any(item => item.IsUsed && item.Type == "Magnetico"))
                            {
                                hfMHasData = 1;
                                hfMMeasureQty++;
                            }
                        }
                        if (method.Name == "Alta frequenza")
                        {
                            if (method.MeasuresList.Any(item => item.IsUsed && item.Type == "Elettrico"))
                                hfEMeasureQty++;
                        }
                        if (method.Name == "Campo statico")
                        {
                            if (method.MeasuresList.Any(item => item.IsUsed))
                                sfMeasureQty++;
                        }
                        // Methods named "24 ore" get no table in this method. Their count only
                        // decides whether the closing note is appended to mainPar at the very end.
                        if (method.Name == "24 ore")
                        {
                            if (method.MeasuresList.Any(item => item.IsUsed))
                                twfMeasureQty++;
                        }
                    }
                }
            }
            #region Picco ponderato
            // Weighted-peak table, built only when at least one matching method was counted.
            // Unlike the other three tables it has no anchor paragraph of its own. Whenever it is
            // built, it is inserted before mainPar, ahead of any later table placed there.
            if (pwMeasureQty > 0)
            {
                // Three header rows plus one data row per counted method, in 17 columns. With
                // pwMeasureQty = 3 the table has 6 rows, and the data rows are 3, 4 and 5. This
                // matches rIndx starting at 3 and stepping once per qualifying method below.
                Table contentTable = document.AddTable(3 + pwMeasureQty, 17);
                contentTable.Design = TableDesign.TableGrid;
                #region Set width
                // Widths are set by column index on the freshly created grid, before any merge is
                // applied to its rows.
                contentTable.SetColumnWidth(0, 350);
                contentTable.SetColumnWidth(1, 150);
                contentTable.SetColumnWidth(2, 150);

                contentTable.SetColumnWidth(3, 150);
                contentTable.SetColumnWidth(4, 150);
                contentTable.SetColumnWidth(5, 150);
                contentTable.SetColumnWidth(6, 150);
                contentTable.SetColumnWidth(7, 100);
                contentTable.SetColumnWidth(8, 470);
                contentTable.SetColumnWidth(9, 425);
                contentTable.SetColumnWidth(10, 425);
                contentTable.SetColumnWidth(11, 425);
                contentTable.SetColumnWidth(12, 425);
                contentTable.SetColumnWidth(13, 425);
                contentTable.SetColumnWidth(14, 425);
                contentTable.SetColumnWidth(15, 425);
                contentTable.SetColumnWidth(16, 800);
                #endregion

                #region GUI
                #region Cell'0'
                // All header merges run before any label is written. The Cells[n] indexes used for
                // the labels refer to each row as it stands after these calls. Any change to a
                // merge range here has to be checked against every label and data index that
                // follows. Column 16 is merged across rows 1 and 2, and columns 0 to 2 are merged
                // down all three header rows just below.
                contentTable.Alignment = Alignment.both;
                MergeAndFormatCells(contentTable.Rows[0], 1, 7);
                MergeAndFormatCells(contentTable.Rows[0], 3, 10);
                contentTable.MergeCellsInColumn(16, 1, 2);

                MergeAndFormatCells(contentTable.Rows[1], 1, 7);

                MergeAndFormatCells(contentTable.Rows[2], 1, 7);
                MergeAndFormatCells(contentTable.Rows[2], 3, 7);
                MergeAndFormatCells(contentTable.Rows[2], 4, 5);
                // == (column0)
                contentTable.MergeCellsInColumn(0, 0, 2);
                // Columns 0, 1 and 2 were merged down rows 0 to 2, so each label is written into
                // the row-0 cell and spans the full header height. The grey fill and centring are
                // set on that same top cell.
                contentTable.Rows[0].Cells[0].Paragraphs.First().Append("Punto").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[0].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column1)
                contentTable.MergeCellsInColumn(1, 0, 2);
                contentTable.Rows[0].Cells[1].Paragraphs.First().Append("DESCRIZIONE").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[1].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column2)
                contentTable.MergeCellsInColumn(2, 0, 2);
                contentTable.Rows[0].Cells[2].Paragraphs.First().Append("Distanza").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[2].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column3)
                contentTable.Rows[0].Cells[3].Paragraphs.First().Append("MISURE DI PICCO PONDERATO IN BASSA FREQUENZA indice %").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // Each row-1 label is two paragraphs. The bold limit name is appended to the
                // cell's first paragraph. InsertParagraph then adds a second paragraph, reached
                // through Paragraphs.Last(), for the smaller field-type text. The same pattern
                // repeats for cells 3 to 9 of this row, while row 0, cell 3 carries the group
                // title over all the result columns.
                contentTable.Rows[1].Cells[3].Paragraphs.First().Append("VA Inf.").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].InsertParagraph();
                contentTable.Rows[1].Cells[3].Paragraphs.Last().Append("Campo\nMagnetico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column4)
                contentTable.Rows[1].Cells[4].Paragraphs.First().Append("VA Sup.").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].InsertParagraph();
                contentTable.Rows[1].Cells[4].Paragraphs.Last().Append("Campo\nMagnetico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[4].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column5)
                contentTable.Rows[1].Cells[5].Paragraphs.First().Append("VA Arti").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[5].InsertParagraph();
                contentTable.Rows[1].Cells[5].Paragraphs.Last().Append("Campo\nMagnetico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[5].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column6)
                contentTable.Rows[1].Cells[6].Paragraphs.First().Append("VA Inf.").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[6].InsertParagraph();
                contentTable.Rows[1].Cells[6].Paragraphs.Last().Append("Campo\nElettrico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[6].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column7)

                contentTable.Rows[1].Cells[7].Paragraphs.First().Append("VA Sup.").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[7].InsertParagraph();
                contentTable.Rows[1].Cells[7].Paragraphs.Last().Append("Campo\nElettrico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[7].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column8)
                contentTable.Rows[1].Cells[8].Paragraphs.First().Append("ICNIRP '98 GP").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[8].InsertParagraph();
                contentTable.Rows[1].Cells[8].Paragraphs.Last().Append("Campo\nMagnetico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[8].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column9)
                contentTable.Rows[1].Cells[9].Paragraphs.First().Append("ICNIRP '98 GP").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[9].InsertParagraph();
                contentTable.Rows[1].Cells[9].Paragraphs.Last().Append("Campo\nElettrico").Font(ff).FontSize(6).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[9].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[9].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column10)
                contentTable.Rows[1].Cells[10].Paragraphs.First().Append("ZONIZZAZIONE").Color(ColorTranslator.FromHtml(GlobalConstants.White)).Bold().Font(ff).FontSize(9).Alignment = Alignment.center;
                // Cell 10 of row 1 is the zonization header. It uses white text on the dark grey
                // fill, unlike the light grey used for the other header cells.
                contentTable.Rows[1].Cells[10].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[10].FillColor = ColorTranslator.FromHtml(GlobalConstants.DarkGrey);
                #endregion
                #region Cell'1'
                // == (column3)
                contentTable.Rows[2].Cells[3].Paragraphs.First().Append("LAVORATORI").Font(ff).FontSize(9).Bold().Alignment = Alignment.center;
                // Row 2 holds only the two audience labels, in cells 3 and 4 of that row as its
                // three merges left it. The rest of the row stays blank under the limit names of
                // row 1.
                contentTable.Rows[2].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column4)
                contentTable.Rows[2].Cells[4].Paragraphs.First().Append("POPOLAZIONE").Font(ff).FontSize(9).Bold().Alignment = Alignment.center;
                contentTable.Rows[2].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[4].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                #endregion

                // rIndx is the next data row to fill. It starts right after the three header rows
                // and moves by one per qualifying method, visiting methods in the same order as
                // the counting pass.
                int rIndx = 3;
                // An index loop is used because the point's position is printed. i + 1 goes into
                // column 0, so every row that comes from the same point shows the same number. The
                // merge pass at the end of the table relies on this to join those rows into one
                // number cell.
                for (int i = 0; i < mpcoll.Count; i++)
                {
                    MeasurePointCEM mp = mpcoll[i];
                    foreach (MeasureDescriptorCEM desc in mp.DescList)
                    {
                        foreach (MethodCEM method in desc.MethodsList)
                        {
                            if (method.Name == "Picco ponderato")
                            {
                                // This is the same test as in the counting pass. A method whose
                                // measures are all unused gets no row and does not advance rIndx.
                                if (method.MeasuresList.Any(item => item.IsUsed))
                                {
                                    #region Setup table
                                    MergeAndFormatCells(contentTable.Rows[rIndx], 1, 6);
                                    // == (column0)
                                    contentTable.Rows[rIndx].Cells[0].Paragraphs.First().Append($"{i + 1}").Font(ff).FontSize(9).Alignment = Alignment.center;
                                    contentTable.Rows[rIndx].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                                    // == (column1)
                                    contentTable.Rows[rIndx].Cells[1].Paragraphs.First()
                                        .Append($"{mp.Place}\n").Bold()
                                        .Append($"{mp.Type}\n")
                                        .Append($"{desc.Description}").Font(ff).FontSize(9);
                                    // Column 1 stacks place, type and descriptor description as
                                    // three lines, using newlines inside one paragraph. Bold() is
                                    // chained right after the place text, so only the place is
                                    // bold. The font and size at the end of the chain follow the
                                    // description.
                                    contentTable.Rows[rIndx].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                                    // == (column2)
                                    contentTable.Rows[rIndx].Cells[2].Paragraphs.First().Font(ff).FontSize(9).Alignment = Alignment.center;
                                    // In this table cell 2 receives only font settings and
                                    // alignment. The distance, or the averaged-measure note, is
                                    // written into cell 3 just below.
                                    contentTable.Rows[rIndx].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                                    #endregion
                                    #region Cell'3'
                                    // If any measure of the method is the result of an averaged
                                    // measure, the cell shows "Vedi nota" instead of a distance.
                                    // Otherwise a distance of 0 or more is printed followed by a
                                    // space and UnitDistance. A negative distance leaves the cell
                                    // empty, and the n.a. pass later does not cover this column.
                                    if (method.MeasuresList.Any(m => m.IsResultOfAverageMeasure))
                                    {
                                        contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append("Vedi nota").Bold().Italic().Font(ff).FontSize(8).Alignment = Alignment.center;
                                        contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                    }
                                    else if (desc.Distance >= 0)
                                    {
                                        contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append($"{desc.Distance} {desc.UnitDistance}").Bold().Font(ff).FontSize(9).Alignment = Alignment.center;
                                        contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                    }
                                    #endregion
                                    // Each used measure is routed by its Limit string, and for
                                    // most limits also by its Type, to a single result column. A
                                    // measure whose Limit or Type matches none of the cases writes
                                    // nothing. Its column then stays empty and is marked "n.a." by
                                    // the pass after the loop.
                                    foreach (MeasureCEM m in method.MeasuresList)
                                    {
                                        if (m.IsUsed && m.ParentMethod == "Picco ponderato")
                                        {
                                            // Column map for data rows: LOW magnetic goes to 4 and
                                            // LOW electric to 7; HIGH magnetic to 5 and HIGH
                                            // electric to 8; LIMBS to 6 whatever the type; GENERAL
                                            // PUBLIC '98 magnetic to 9 and electric to 10. The
                                            // zone label goes to 11. Two used measures sharing a
                                            // limit and type append both values into one cell, and
                                            // the later one's fill replaces the earlier.
                                            switch (m.Limit)
                                            {
                                                case "2013/35 LOW":
                                                    // Pattern shared by every result cell in this
                                                    // switch. OutComes[0] chooses either a green fill
                                                    // with the plain value or a red fill with white
                                                    // text. The warning check then repaints the fill
                                                    // orange for values from 75 to 100 inclusive when
                                                    // warningThresholdHighlight is on. Example: a
                                                    // passing 80 ends orange, a failing 90 ends orange
                                                    // with white text, and a failing 120 stays red.
                                                    if (m.Type == "Magnetico")
                                                    {
                                                        #region Cell'4'
                                                        // == (column4)
                                                        if (m.OutComes[0])
                                                        {
                                                            // OutComes[0] is read with no count check, so every
                                                            // used weighted-peak measure is expected to carry at
                                                            // least one outcome. The value is printed with its
                                                            // default ToString form, so its decimal separator
                                                            // follows the current culture.
                                                            contentTable.Rows[rIndx].Cells[4].FillColor = cell_green;

                                                            contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append($"{m.Value}");
                                                            contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        else
                                                        {
                                                            // On a failing outcome the cell shows
                                                            // implicitPercentage in bold instead of the number
                                                            // whenever that string is non-empty. When it is null
                                                            // or empty, the raw Value is printed just as on the
                                                            // passing branch, so only the fill and the text
                                                            // colour tell the two apart.
                                                            contentTable.Rows[rIndx].Cells[4].FillColor = cell_red;
                                                            if (string.IsNullOrEmpty(implicitPercentage))
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append($"{m.Value}");
                                                            else
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append(implicitPercentage).Bold();

                                                            // Font, size and the white colour are set after the
                                                            // text is in place, so they follow whichever text
                                                            // was written: the value or implicitPercentage.
                                                            // Alignment is set through Paragraphs.Last(), which
                                                            // is the same paragraph as First() while the cell
                                                            // holds a single paragraph.
                                                            contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                            contentTable.Rows[rIndx].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        // == Give 75 - 100 color
                                                        if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                            contentTable.Rows[rIndx].Cells[4].FillColor = cell_orange;
                                                        #endregion
                                                    }
                                                    else if (m.Type == "Elettrico")
                                                    {
                                                        #region Cell'7'
                                                        // == (column7)
                                                        if (m.OutComes[0])
                                                        {
                                                            // An electric field under the LOW limit goes to
                                                            // column 7, with the same green, red and orange
                                                            // rules as the magnetic branch.
                                                            contentTable.Rows[rIndx].Cells[7].FillColor = cell_green;
                                                            contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Append($"{m.Value}");
                                                            contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[7].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        else
                                                        {
                                                            contentTable.Rows[rIndx].Cells[7].FillColor = cell_red;
                                                            if (string.IsNullOrEmpty(implicitPercentage))
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Append($"{m.Value}");
                                                            else
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Append(implicitPercentage).Bold();
                                                            contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                            contentTable.Rows[rIndx].Cells[7].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        // == Give 75 - 100 color
                                                        if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                            contentTable.Rows[rIndx].Cells[7].FillColor = cell_orange;
                                                        #endregion
                                                    }
                                                    break;
                                                // HIGH limit: magnetic results go to column 5 and
                                                // electric ones to column 8. The colour rules are
                                                // unchanged, including the orange band that is
                                                // applied last.
                                                case "2013/35 HIGH":
                                                    if (m.Type == "Magnetico")
                                                    {
                                                        #region Cell'5'
                                                        // == (column5)
                                                        if (m.OutComes[0])
                                                        {
                                                            contentTable.Rows[rIndx].Cells[5].FillColor = cell_green;

                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append($"{m.Value}");
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        else
                                                        {
                                                            contentTable.Rows[rIndx].Cells[5].FillColor = cell_red;
                                                            if (string.IsNullOrEmpty(implicitPercentage))
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append($"{m.Value}");
                                                            else
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append(implicitPercentage).Bold();
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        // == Give 75 - 100 color
                                                        if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                            contentTable.Rows[rIndx].Cells[5].FillColor = cell_orange;
                                                        #endregion
                                                    }
                                                    else if (m.Type == "Elettrico")
                                                    {
                                                        #region Cell'8'
                                                        // == (column8)
                                                        if (m.OutComes[0])
                                                        {
                                                            contentTable.Rows[rIndx].Cells[8].FillColor = cell_green;
                                                            contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Append($"{m.Value}");
                                                            contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[8].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        else
                                                        {
                                                            contentTable.Rows[rIndx].Cells[8].FillColor = cell_red;
                                                            if (string.IsNullOrEmpty(implicitPercentage))
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Append($"{m.Value}");
                                                            else
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Append(implicitPercentage).Bold();
                                                            contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                            contentTable.Rows[rIndx].Cells[8].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        // == Give 75 - 100 color
                                                        if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                            contentTable.Rows[rIndx].Cells[8].FillColor = cell_orange;
                                                        #endregion
                                                    }
                                                    break;
                                                // The LIMBS limit does not test Type, so a magnetic
                                                // or an electric measure with this limit lands in
                                                // column 6. If both exist, both values are appended
                                                // to that cell, and the fill left at the end is the
                                                // one set by the measure that came later in
                                                // MeasuresList.
                                                case "2013/35 LIMBS":
                                                    #region Cell'6'
                                                    // == (column6)
                                                    if (m.OutComes[0])
                                                    {
                                                        contentTable.Rows[rIndx].Cells[6].FillColor = cell_green;
                                                        contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append($"{m.Value}");
                                                        contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Font(ff).FontSize(10);
                                                        contentTable.Rows[rIndx].Cells[6].Paragraphs.Last().Alignment = Alignment.center;
                                                        contentTable.Rows[rIndx].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                                                    }
                                                    else
                                                    {
                                                        contentTable.Rows[rIndx].Cells[6].FillColor = cell_red;
                                                        if (string.IsNullOrEmpty(implicitPercentage))
                                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append($"{m.Value}");
                                                        else
                                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append(implicitPercentage).Bold();
                                                        contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                        contentTable.Rows[rIndx].Cells[6].Paragraphs.Last().Alignment = Alignment.center;
                                                        contentTable.Rows[rIndx].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                                                    }
                                                    // == Give 75 - 100 color
                                                    if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                        contentTable.Rows[rIndx].Cells[6].FillColor = cell_orange;
                                                    #endregion
                                                    break;
                                                // GENERAL PUBLIC '98 results fill column 9 for
                                                // magnetic and column 10 for electric. A Type other
                                                // than "Magnetico" or "Elettrico" passes neither
                                                // test and writes nothing under this limit.
                                                case "GENERAL PUBLIC '98":
                                                    if (m.Type == "Magnetico")
                                                    {
                                                        #region Cell'9'
                                                        // == (column9)
                                                        if (m.OutComes[0])
                                                        {
                                                            contentTable.Rows[rIndx].Cells[9].FillColor = cell_green;
                                                            contentTable.Rows[rIndx].Cells[9].Paragraphs.First().Append($"{m.Value}");
                                                            contentTable.Rows[rIndx].Cells[9].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[9].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[9].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        else
                                                        {
                                                            contentTable.Rows[rIndx].Cells[9].FillColor = cell_red;
                                                            if (string.IsNullOrEmpty(implicitPercentage))
                                                                contentTable.Rows[rIndx].Cells[9].Paragraphs.First().Append($"{m.Value}");
                                                            else
                                                                contentTable.Rows[rIndx].Cells[9].Paragraphs.First().Append(implicitPercentage).Bold();
                                                            contentTable.Rows[rIndx].Cells[9].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                            contentTable.Rows[rIndx].Cells[9].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[9].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        // == Give 75 - 100 color
                                                        if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                            contentTable.Rows[rIndx].Cells[9].FillColor = cell_orange;
                                                        #endregion
                                                    }
                                                    else if (m.Type == "Elettrico")
                                                    {
                                                        #region Cell'10'
                                                        // == (column10)
                                                        if (m.OutComes[0])
                                                        {
                                                            contentTable.Rows[rIndx].Cells[10].FillColor = cell_green;
                                                            contentTable.Rows[rIndx].Cells[10].Paragraphs.First().Append($"{m.Value}");
                                                            contentTable.Rows[rIndx].Cells[10].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[10].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[10].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        else
                                                        {
                                                            contentTable.Rows[rIndx].Cells[10].FillColor = cell_red;
                                                            if (string.IsNullOrEmpty(implicitPercentage))
                                                                contentTable.Rows[rIndx].Cells[10].Paragraphs.First().Append($"{m.Value}");
                                                            else
                                                                contentTable.Rows[rIndx].Cells[10].Paragraphs.First().Append(implicitPercentage).Bold();
                                                            contentTable.Rows[rIndx].Cells[10].Paragraphs.First().Font(ff).FontSize(10).Color(System.Drawing.Color.White);
                                                            contentTable.Rows[rIndx].Cells[10].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[10].VerticalAlignment = VerticalAlignment.Center;
                                                        }
                                                        // == Give 75 - 100 color
                                                        if (m.Value >= 75 && m.Value <= 100 && warningThresholdHighlight)
                                                            contentTable.Rows[rIndx].Cells[10].FillColor = cell_orange;
                                                        #endregion
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // Zonization is worked out per method after all its measures
                                    // are placed. The label goes into cell 11 of the same row,
                                    // outside the range the n.a. pass fills. The configured level
                                    // is handed to CalculateZonization unchanged.
                                    if (zonConfLvl > 0)
                                    {
                                        // The same { 5, 5 } margins array is passed to every
                                        // SetCellProperties call that writes a zone label in this
                                        // method.
                                        int[] margins = new int[] { 5, 5 };
                                        Zones zone = method.CalculateZonization(zonConfLvl);
                                        switch (zone)
                                        {
                                            // NoZone calls SetCellProperties with empty text and
                                            // empty colour strings, so the cell gets the shared
                                            // size and margins but no label. The zone cases below
                                            // pass a label, a zone colour constant and
                                            // LightGrey242 in the same argument order.
                                            case Zones.NoZone:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[11],
                                                    "",
                                                    11,
                                                    "",
                                                    "",
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone0:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[11],
                                                    "ZONA 0",
                                                    11,
                                                    GlobalConstants.GreenZone0,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone1a:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[11],
                                                    "ZONA 1a",
                                                    11,
                                                    GlobalConstants.YellowZone1a,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone1b:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[11],
                                                    "ZONA 1b",
                                                    11,
                                                    GlobalConstants.RedZone1b,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone2:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[11],
                                                    "ZONA 2",
                                                    11,
                                                    GlobalConstants.VioletZone2,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            // Conflicted is written as "**" with an empty string
                                            // in place of a zone colour constant. Of the four
                                            // tables, only this one has a case for that value.
                                            case Zones.Conflicted:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[11],
                                                    "**",
                                                    11,
                                                    "",
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                        }
                                    }
                                    // rIndx advances only after the whole row, zone included, has
                                    // been written, so the next qualifying method starts on a
                                    // fresh row.
                                    rIndx++;
                                }
                            }
                        }
                    }
                }

                #region Handle di n.a.
                // Walks the data rows from the last one written back to row 3. In each row it
                // writes an italic "n.a." into every cell from 4 to 10 whose first paragraph is
                // empty. Because it runs after all results are in, any limit that no measure
                // reported on is marked instead of left blank. Cells 0 to 3 and the zone cell 11
                // are not touched. With rIndx = 6, rows 5, 4 and 3 are visited.
                for (int r = rIndx - 1; r > 2; r--)
                {
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[10].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[10].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[10].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[9].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[9].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[9].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[8].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[8].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[7].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[7].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[6].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[6].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[5].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[5].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[4].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[4].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                    }
                }
                #endregion

                // Flags the three header rows as table header rows, so Word repeats them at the
                // top of each page the table runs onto.
                contentTable.Rows[0].TableHeader = true;
                contentTable.Rows[1].TableHeader = true;
                contentTable.Rows[2].TableHeader = true;

                // Merges column 0 across consecutive rows that show the same non-empty point
                // number, so all rows of one point share a single number cell. Trace with data
                // rows 3 to 5 reading "1", "2", "2": row 3 differs from row 4; at r = 4 the inner
                // loop moves i to 5, the last row, sets breakLoop, and rows 4 to 5 are merged.
                bool breakLoop = false;
                for (int r = 0; r < contentTable.Rows.Count; r++)
                {
                    if (r + 1 >= contentTable.Rows.Count)
                        break;
                    // Both texts must be equal and non-empty. The emptiness test keeps blank
                    // cells, such as those under the merged "Punto" header, from being merged with
                    // one another.
                    if (contentTable.Rows[r].Cells[0].Paragraphs.First().Text == contentTable.Rows[r + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[r].Cells[0].Paragraphs.First().Text))
                    {
                        int i = r;
                        // The inner loop extends i while the next row repeats the number. If the
                        // next row would lie past the end, it stops with breakLoop set, because
                        // the run has reached the table's last row and nothing further needs
                        // scanning.
                        while (contentTable.Rows[i].Cells[0].Paragraphs.First().Text == contentTable.Rows[i + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[i].Cells[0].Paragraphs.First().Text))
                        {
                            i++;
                            if (i + 1 >= contentTable.Rows.Count)
                            {
                                breakLoop = true;
                                break;
                            }
                        }
                        // MergeCellsInColumn joins rows r through i of column 0. Setting r to i -
                        // 1 lets the for loop's increment resume at row i, whose next row was just
                        // found to differ. This way the rows inside the merged run are not
                        // compared again.
                        contentTable.MergeCellsInColumn(0, r, i);
                        r = i - 1;

                    }
                    if (breakLoop)
                        break;
                }
                // The table was aligned with Alignment.both while being built and is switched to
                // centred just before it is inserted.
                contentTable.Alignment = Alignment.center;
                // InsertTableBeforeSelf places the table directly before mainPar. Any table
                // inserted there later lands between this one and mainPar, so tables keep the
                // order in which this method builds them. AutoFit.Window is set on the inserted
                // table that the call returns, not on contentTable.
                mainPar.InsertTableBeforeSelf(contentTable).AutoFit = AutoFit.Window;

                #endregion
            }
            #endregion
            #region Wideband
            // Wideband table, built when at least one "Analisi in frequenza o Wideband" method has
            // a used measure. Each row shows the absolute magnetic and electric values, one
            // verdict for the workers limit and one for the population limit, a frequency text and
            // a zone label.
            if (wbMeasureQty > 0)
            {
                #region GUI
                // Three header rows plus one row per counted method, in 16 columns. With
                // wbMeasureQty = 2 the table has 5 rows, and the data rows are 3 and 4.
                Table contentTable = document.AddTable(3 + wbMeasureQty, 16);
                #region Set width
                contentTable.SetColumnWidth(0, 340);
                contentTable.SetColumnWidth(1, 110);
                contentTable.SetColumnWidth(2, 110);
                contentTable.SetColumnWidth(3, 110);
                contentTable.SetColumnWidth(4, 110);
                contentTable.SetColumnWidth(5, 110);
                contentTable.SetColumnWidth(6, 110);
                contentTable.SetColumnWidth(7, 110);
                contentTable.SetColumnWidth(8, 110);
                contentTable.SetColumnWidth(9, 440);
                contentTable.SetColumnWidth(10, 560);
                contentTable.SetColumnWidth(11, 560);
                contentTable.SetColumnWidth(12, 680);
                contentTable.SetColumnWidth(13, 680);
                contentTable.SetColumnWidth(14, 720);
                contentTable.SetColumnWidth(15, 780);
                #endregion

                #region Cell'0'
                contentTable.Alignment = Alignment.both;
                contentTable.Design = TableDesign.TableGrid;

                // As in the first table, every header merge comes before the labels, so the label
                // indexes depend on these ranges. Columns 7 and 8 are merged over rows 1 and 2,
                // and row 1 also gets a horizontal merge from 5 to 6. Below, columns 0 to 2 are
                // merged down all three rows, and columns 3 and 4 over rows 1 and 2.
                MergeAndFormatCells(contentTable.Rows[0], 1, 8);
                MergeAndFormatCells(contentTable.Rows[0], 3, 8);

                MergeAndFormatCells(contentTable.Rows[1], 1, 8);

                MergeAndFormatCells(contentTable.Rows[2], 1, 8);

                contentTable.MergeCellsInColumn(7, 1, 2);
                contentTable.MergeCellsInColumn(8, 1, 2);

                MergeAndFormatCells(contentTable.Rows[1], 5, 6);

                // == (column0)
                contentTable.MergeCellsInColumn(0, 0, 2);
                contentTable.Rows[0].Cells[0].Paragraphs.First().Append("Punto").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[0].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column1)
                contentTable.MergeCellsInColumn(1, 0, 2);
                contentTable.Rows[0].Cells[1].Paragraphs.First().Append("DESCRIZIONE").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[1].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column2)
                contentTable.MergeCellsInColumn(2, 0, 2);
                contentTable.Rows[0].Cells[2].Paragraphs.First().Append("Distanza").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[2].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column3)
                contentTable.MergeCellsInColumn(3, 1, 2);
                contentTable.MergeCellsInColumn(4, 1, 2);
                // Cells 3 and 4 of rows 1 and 2 were merged just above, so the magnetic (µT) and
                // electric (V/m) value labels each span both lower header rows. The group title
                // sits in row 0, cell 3.
                contentTable.Rows[0].Cells[3].Paragraphs.First().Append("MISURE IN FREQUENZA/WIDEBAND valori assoluti").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                contentTable.Rows[1].Cells[3].Paragraphs.First().Append("Valore Campo Magnetico").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].InsertParagraph();
                contentTable.Rows[1].Cells[3].Paragraphs.Last().Append("(µT)").Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column4)
                contentTable.Rows[1].Cells[4].Paragraphs.First().Append("Valore Campo Elettrico").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].InsertParagraph();
                contentTable.Rows[1].Cells[4].Paragraphs.Last().Append("(V/m)").Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[4].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column5)
                contentTable.Rows[1].Cells[5].Paragraphs.First().Append("CONFRONTO LIMITI NORMATIVI").Bold().Font(ff).FontSize(10).Alignment = Alignment.center;
                // Row 1, cell 5 titles the limit comparison block. Row 2 then splits it into the
                // workers and population verdict columns, cells 5 and 6 of that row.
                contentTable.Rows[1].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[5].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column6)
                contentTable.Rows[1].Cells[6].Paragraphs.First().Append("Frequenza Fondamentale").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[6].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column7)
                contentTable.Rows[1].Cells[7].Paragraphs.First().Append("ZONIZZAZIONE").Bold().Color(ColorTranslator.FromHtml(GlobalConstants.White)).Font(ff).FontSize(9).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[7].FillColor = ColorTranslator.FromHtml(GlobalConstants.DarkGrey);
                // == (column5)
                contentTable.Rows[2].Cells[5].Paragraphs.First().Append("2013/35 Lavoratori").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                // Row 2 carries only these two audience labels. The value, frequency and zone
                // headers above already span down into it through their vertical merges.
                contentTable.Rows[2].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[5].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column6)
                contentTable.Rows[2].Cells[6].Paragraphs.First().Append("Racc 1999/519 Popolazione").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[2].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[6].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                #endregion
                // The fill pass mirrors the counting pass: same method name, same IsUsed test, one
                // row each, starting right after the three header rows.
                int rIndx = 3;
                for (int i = 0; i < mpcoll.Count; i++)
                {
                    MeasurePointCEM mp = mpcoll[i];
                    foreach (MeasureDescriptorCEM desc in mp.DescList)
                    {
                        foreach (MethodCEM method in desc.MethodsList)
                        {
                            if (method.Name == "Analisi in frequenza o Wideband")
                            {
                                // A method with no used measure writes no row, which keeps rIndx
                                // in step with wbMeasureQty.
                                if (method.MeasuresList.Any(item => item.IsUsed))
                                {
                                    #region Measure Setup
                                    MergeAndFormatCells(contentTable.Rows[rIndx], 1, 8);
                                    // == (column0)
                                    contentTable.Rows[rIndx].Cells[0].Paragraphs.First().Append($"{i + 1}").Font(ff).FontSize(9).Alignment = Alignment.center;
                                    contentTable.Rows[rIndx].Cells[0].VerticalAlignment = VerticalAlignment.Center;

                                    // == (column1)
                                    contentTable.Rows[rIndx].Cells[1].Paragraphs.First()
                                        .Append($"{mp.Place}\n").Bold()
                                        .Append($"{mp.Type}\n")
                                        .Append(desc.Description).Font(ff).FontSize(9);
                                    contentTable.Rows[rIndx].Cells[1].VerticalAlignment = VerticalAlignment.Center;

                                    // == (column2)
                                    if (desc.Distance >= 0)
                                    {
                                        // In this table the distance goes into cell 2, the column
                                        // under "Distanza". A negative Distance leaves the cell
                                        // empty, and the n.a. pass below does not reach column 2,
                                        // so that cell stays blank.
                                        contentTable.Rows[rIndx].Cells[2].Paragraphs.First().Append($"{desc.Distance} {desc.UnitDistance}").Bold().Font(ff).FontSize(9).Alignment = Alignment.center;
                                        contentTable.Rows[rIndx].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                                    }
                                    #endregion
                                    // Two tri-state flags gather the verdicts for the method. null
                                    // means no used measure with that limit was seen, which is
                                    // kept apart from false. The first matching measure starts
                                    // from true through ?? true, and each later one ANDs in its
                                    // outcome, so a single failing measure makes the whole row
                                    // fail.
                                    bool? workersLimitRespected = null;
                                    bool? populationLimitRespected = null;
                                    foreach (MeasureCEM m in method.MeasuresList)
                                    {
                                        if (m.IsUsed)
                                        {
                                            if (m.ParentMethod == "Analisi in frequenza o Wideband")
                                            {
                                                // Only the first used magnetic measure prints its
                                                // value: the cell must still be empty when it is
                                                // reached. Later magnetic measures of the same
                                                // method are not shown even if their values differ.
                                                // The magnetic value is printed as stored, with no
                                                // unit conversion.
                                                if (m.Type == "Magnetico" && contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Text == "")
                                                {
                                                    contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append($"{m.Value}");
                                                    contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Font(ff).FontSize(10);
                                                    contentTable.Rows[rIndx].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                                                    contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                                }
                                                if (m.Type == "Elettrico" && contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Text == "")
                                                {
                                                    // The electric value goes through
                                                    // CalculatorCEM.ConvertUMValue, with the measure's
                                                    // own unit as source and VoltPerMeter as target, in
                                                    // line with the "(V/m)" header. Here too only the
                                                    // first used electric measure reaches the cell.
                                                    contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append($"{CalculatorCEM.ConvertUMValue(m.Value, m.UnitValue, UnitValueEnumCEM.VoltPerMeter)}");
                                                    contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                    contentTable.Rows[rIndx].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                                                    contentTable.Rows[rIndx].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                                                }
                                                // Only the two limit strings below feed the verdict
                                                // flags. A used measure with any other Limit can
                                                // still supply its value and frequency text, but
                                                // adds nothing to either verdict.
                                                switch (m.Limit)
                                                {
                                                    case "Lavoratori 2013/35":
                                                        // With two or more outcomes the second one, at index
                                                        // 1, is used; otherwise the first. A measure with an
                                                        // empty outcome list leaves the flag unchanged.
                                                        // Example: outcomes {true, false} then {true} give
                                                        // false and then false && true, so the workers cell
                                                        // ends with the red cross.
                                                        if (m.OutComes.Count > 1)
                                                            workersLimitRespected = (workersLimitRespected ?? true) && m.OutComes[1];
                                                        else if (m.OutComes.Count > 0)
                                                            workersLimitRespected = (workersLimitRespected ?? true) && m.OutComes[0];
                                                        break;
                                                    case "Popolazione Racc. '99/519":
                                                        if (m.OutComes.Count > 1)
                                                            populationLimitRespected = (populationLimitRespected ?? true) && m.OutComes[1];
                                                        else if (m.OutComes.Count > 0)
                                                            populationLimitRespected = (populationLimitRespected ?? true) && m.OutComes[0];
                                                        break;
                                                }
                                            }
                                            // The frequency text comes from the first used measure
                                            // with a non-empty HzStr. This test sits outside the
                                            // ParentMethod check, so it applies to every used
                                            // measure of the method. The text is written into cell
                                            // 7 of the data row, and the empty-cell test keeps
                                            // later frequencies out.
                                            if (!string.IsNullOrEmpty(m.HzStr) && String.IsNullOrEmpty(contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Text))
                                            {
                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().InsertText(m.HzStr);
                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Font(ff).FontSize(10);
                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.Last().Alignment = Alignment.center;
                                                contentTable.Rows[rIndx].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                                            }
                                        }
                                    }
                                    // A null flag writes nothing, so the cell stays empty and gets
                                    // "n.a." later. true writes a green check and "Limite
                                    // Rispettato"; false writes a red cross and "Limite Non
                                    // Rispettato". The symbol is inserted with the matching legend
                                    // formatting object, and the Color call that follows sets the
                                    // colour of the appended text.
                                    if (workersLimitRespected != null)
                                    {
                                        if (workersLimitRespected == true)
                                        {
                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append("Limite Rispettato");
                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                        }
                                        else
                                        {
                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append("Limite Non Rispettato");
                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                        }
                                    }
                                    // The population verdict follows the same three-way handling
                                    // as the workers flag and lands in cell 6.
                                    if (populationLimitRespected != null)
                                    {
                                        if (populationLimitRespected == true)
                                        {
                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append("Limite Rispettato");
                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                        }
                                        else
                                        {
                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append("Limite Non Rispettato");
                                            contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                        }
                                    }
                                    // Bold, size and centring are applied to cells 5 and 6 after
                                    // the verdicts. This happens even when a cell is still empty
                                    // and will only receive "n.a." from the pass below.
                                    contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                                    contentTable.Rows[rIndx].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                                    contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                                    contentTable.Rows[rIndx].Cells[6].VerticalAlignment = VerticalAlignment.Center;

                                    // The zone label goes into cell 8 in this table, not cell 11
                                    // as in the weighted-peak table. The level and margins are the
                                    // same as there.
                                    if (zonConfLvl > 0)
                                    {
                                        int[] margins = new int[] { 5, 5 };
                                        Zones zone = method.CalculateZonization(zonConfLvl);
                                        switch (zone)
                                        {
                                            case Zones.NoZone:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[8],
                                                    "",
                                                    11,
                                                    "",
                                                    "",
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone0:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[8],
                                                    "ZONA 0",
                                                    11,
                                                    GlobalConstants.GreenZone0,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone1a:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[8],
                                                    "ZONA 1a",
                                                    11,
                                                    GlobalConstants.YellowZone1a,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone1b:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[8],
                                                    "ZONA 1b",
                                                    11,
                                                    GlobalConstants.RedZone1b,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone2:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[8],
                                                    "ZONA 2",
                                                    11,
                                                    GlobalConstants.VioletZone2,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                        }
                                    }
                                    // One row per qualifying method, as counted in the first pass.
                                    rIndx++;
                                }
                            }
                        }
                    }
                }

                #region Handle di n.a.
                // The n.a. pass here covers columns 3 to 7: missing field values, missing verdicts
                // and missing frequency text. With two data rows, rIndx ends at 5 and rows 4 and 3
                // are visited. The zone cell 8 and columns 0 to 2 are left as they are.
                for (int r = rIndx - 1; r > 2; r--)
                {
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[7].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[7].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[6].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[6].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[5].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[5].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[4].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[4].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                    }
                    if (String.IsNullOrEmpty(contentTable.Rows[r].Cells[3].Paragraphs.First().Text))
                    {
                        contentTable.Rows[r].Cells[3].Paragraphs.First().Append($"n.a.").Italic().Font(ff).FontSize(9).Alignment = Alignment.center;
                        contentTable.Rows[r].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                    }
                }
                #endregion

                #region Cell'11'
                // The three header rows repeat at the top of each page the table spans.
                contentTable.Rows[0].TableHeader = true;
                contentTable.Rows[1].TableHeader = true;
                contentTable.Rows[2].TableHeader = true;

                // Same run merge of equal, non-empty point numbers in column 0 as in the
                // weighted-peak table. The r = i - 1 step again restarts the scan at the last row
                // of each merged run.
                bool breakLoop = false;
                for (int r = 0; r < contentTable.Rows.Count; r++)
                {
                    if (r + 1 >= contentTable.Rows.Count)
                        break;
                    if (contentTable.Rows[r].Cells[0].Paragraphs.First().Text == contentTable.Rows[r + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[r].Cells[0].Paragraphs.First().Text))
                    {
                        int i = r;
                        while (contentTable.Rows[i].Cells[0].Paragraphs.First().Text == contentTable.Rows[i + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[i].Cells[0].Paragraphs.First().Text))
                        {
                            i++;
                            if (i + 1 >= contentTable.Rows.Count)
                            {
                                breakLoop = true;
                                break;
                            }
                        }

                        contentTable.MergeCellsInColumn(0, r, i);
                        r = i - 1;

                    }
                    if (breakLoop)
                        break;
                }
                #endregion
                contentTable.Alignment = Alignment.center;
                // With an anchor paragraph, the legend is written into it, the table is placed
                // right after it, and the literal "widebandOverviewTable" is replaced by an empty
                // string across the document. Without an anchor, the table goes before mainPar.
                // When no table is built but an anchor exists, only that placeholder text is
                // removed and the anchor paragraph stays.
                if (widebandTablePar != null)
                {
                    // The two legend parts are inserted one after the other, each with its own
                    // green or red formatting object. The tab characters separate the check entry
                    // from the cross entry on the same line.
                    widebandTablePar.InsertText("✔ Valore Limite Rispettato \t\t", false, optLegendOverviewTableGreen);
                    widebandTablePar.InsertText("✘ Valore Limite non Rispettato", false, optLegendOverviewTableRed);
                    widebandTablePar.InsertTableAfterSelf(contentTable).AutoFit = AutoFit.Window;
                    document.ReplaceText("widebandOverviewTable", "");
                }
                else
                    mainPar.InsertTableBeforeSelf(contentTable).AutoFit = AutoFit.Window;

                #endregion
            }
            else if (widebandTablePar != null)
                document.ReplaceText("widebandOverviewTable", "");

            #endregion
            #region AltaFrequenza Elettrico
            // High-frequency electric table, built when at least one "Alta frequenza" method has a
            // used electric measure. Each method takes a pair of rows: the top row holds the
            // workers verdict and the bottom row the population verdict.
            if (hfEMeasureQty > 0)
            {
                #region GUI
                // Two header rows plus two rows per counted method, in 13 columns. With
                // hfEMeasureQty = 3 the table has 8 rows, and the method pairs start at rows 2, 4
                // and 6.
                Table contentTable = document.AddTable(2 + (hfEMeasureQty * 2), 13);
                #region Set width
                contentTable.SetColumnWidth(0, 400);
                contentTable.SetColumnWidth(1, 180);
                contentTable.SetColumnWidth(2, 180);
                contentTable.SetColumnWidth(3, 180);
                contentTable.SetColumnWidth(4, 180);
                contentTable.SetColumnWidth(5, 180);
                contentTable.SetColumnWidth(6, 180);
                contentTable.SetColumnWidth(7, 180);
                contentTable.SetColumnWidth(8, 720);
                contentTable.SetColumnWidth(9, 720);
                contentTable.SetColumnWidth(10, 720);
                contentTable.SetColumnWidth(11, 720);
                contentTable.SetColumnWidth(12, 900);
                #endregion
                #region Cell'0'
                contentTable.Alignment = Alignment.both;
                contentTable.Design = TableDesign.TableGrid;

                // This table has only two header rows, so the vertical merges of columns 0 and 1
                // span rows 0 to 1. There is no separate distance column; the distance joins the
                // description text instead.
                MergeAndFormatCells(contentTable.Rows[0], 1, 7);
                MergeAndFormatCells(contentTable.Rows[0], 2, 6);

                MergeAndFormatCells(contentTable.Rows[1], 1, 7);
                // == (column0)
                contentTable.MergeCellsInColumn(0, 0, 1);
                // The "Punto" and "DESCRIZIONE" labels go into the row-0 cells, which span both
                // header rows after the column merges just above them.
                contentTable.Rows[0].Cells[0].Paragraphs.First().Append("Punto").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[0].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column1)
                contentTable.MergeCellsInColumn(1, 0, 1);
                contentTable.Rows[0].Cells[1].Paragraphs.First().Append("DESCRIZIONE").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[1].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column2)
                contentTable.Rows[0].Cells[2].Paragraphs.First().Append("MISURE DI CAMPO ELETTRICO IN ALTA FREQUENZA").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[2].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column2)
                contentTable.Rows[1].Cells[2].Paragraphs.First().Append("Valore Misurato").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[2].InsertParagraph();
                contentTable.Rows[1].Cells[2].Paragraphs.Last().Append("(media RMS 6 minuti)").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[2].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column3)
                contentTable.Rows[1].Cells[3].Paragraphs.First().Append("Valore Misurato").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].InsertParagraph();
                contentTable.Rows[1].Cells[3].Paragraphs.Last().Append("(picco massimo)").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column4)
                contentTable.Rows[1].Cells[4].Paragraphs.First().Append("2013/35").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].InsertParagraph();
                contentTable.Rows[1].Cells[4].Paragraphs.Last().Append("Lavoratori").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[4].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column5)
                contentTable.Rows[1].Cells[5].Paragraphs.First().Append("Racc 1999/519").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[5].InsertParagraph();
                contentTable.Rows[1].Cells[5].Paragraphs.Last().Append("Popolazione").Bold().Font(ff).FontSize(7).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[5].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column6)
                contentTable.Rows[1].Cells[6].Paragraphs.First().Append("ZONIZZAZIONE").Color(ColorTranslator.FromHtml(GlobalConstants.White)).Bold().Font(ff).FontSize(9).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[6].FillColor = ColorTranslator.FromHtml(GlobalConstants.DarkGrey);
                #endregion
                // rIndx starts at 2, right after the two header rows, and moves by two per method
                // so that each pair of rows stays together.
                int rIndx = 2;
                for (int i = 0; i < mpcoll.Count; i++)
                {
                    MeasurePointCEM mp = mpcoll[i];
                    foreach (MeasureDescriptorCEM desc in mp.DescList)
                    {
                        foreach (MethodCEM method in desc.MethodsList)
                        {
                            if (method.Name == "Alta frequenza")
                            {
                                // The filter requires a used electric measure, the same test the
                                // counting pass used. A method with only magnetic measures gets no
                                // rows here.
                                if (method.MeasuresList.Any(item => item.IsUsed && item.Type == "Elettrico"))
                                {
                                    #region Setup table
                                    // The pair of rows is shaped before any text goes in. Column 0
                                    // is merged across both rows, each row gets the same
                                    // horizontal merge, and then column 1 is merged across both
                                    // rows. As a result, the number and the description appear
                                    // once for the whole pair.
                                    contentTable.MergeCellsInColumn(0, rIndx, rIndx + 1);
                                    MergeAndFormatCells(contentTable.Rows[rIndx], 1, 7);
                                    MergeAndFormatCells(contentTable.Rows[rIndx + 1], 1, 7);
                                    contentTable.MergeCellsInColumn(1, rIndx, rIndx + 1);
                                    // == (column0)
                                    contentTable.Rows[rIndx].Cells[0].Paragraphs.First().Append($"{i + 1}").Font(ff).FontSize(9).Alignment = Alignment.center;
                                    contentTable.Rows[rIndx].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                                    // == (column1)
                                    if (desc.Distance >= 0)
                                    {
                                        // A non-negative distance is appended as a fourth line of
                                        // the description, and a negative one is left out. Bold()
                                        // follows the place text, so only the first line is bold.
                                        // Font and size are applied to the paragraph in a separate
                                        // call after either branch.
                                        contentTable.Rows[rIndx].Cells[1].Paragraphs.First()
                                            .Append($"{mp.Place}\n").Bold()
                                            .Append($"{mp.Type}\n")
                                            .Append($"{desc.Description}\n")
                                            .Append($"{desc.Distance} {desc.UnitDistance}");
                                    }
                                    else
                                    {
                                        contentTable.Rows[rIndx].Cells[1].Paragraphs.First()
                                            .Append($"{mp.Place}\n").Bold()
                                            .Append($"{mp.Type}\n")
                                            .Append($"{desc.Description}");
                                    }
                                    contentTable.Rows[rIndx].Cells[1].Paragraphs.First().Font(ff).FontSize(9);
                                    contentTable.Rows[rIndx].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                                    #endregion
                                    #region Cell'2'
                                    // Only used measures whose ParentMethod is "Alta frequenza",
                                    // whose Type is electric and whose Limit is one of the two
                                    // below write anything. Magnetic measures of the same method
                                    // fall through without effect.
                                    foreach (MeasureCEM m in method.MeasuresList)
                                    {
                                        if (m.IsUsed)
                                        {
                                            if (m.ParentMethod == "Alta frequenza")
                                            {
                                                switch (m.Limit)
                                                {
                                                    // Workers limit: the value with its unit description
                                                    // goes into cell 2 of the top row. The verdict goes
                                                    // into cell 4 of that row, and the fixed "Non
                                                    // applicabile" into its cell 5.
                                                    case "Lavoratori 2013/35":
                                                        if (m.Type == "Elettrico")
                                                        {
                                                            // The empty-cell test keeps only the first
                                                            // workers-limit electric value. EnumDescription
                                                            // renders the measure's unit, so the cell reads the
                                                            // value, a space, then that unit text.
                                                            if (contentTable.Rows[rIndx].Cells[2].Paragraphs.First().Text == "")
                                                            {
                                                                contentTable.Rows[rIndx].Cells[2].Paragraphs.First().Append(m.Value.ToString() + " " + m.UnitValue.EnumDescription());
                                                                contentTable.Rows[rIndx].Cells[2].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[2].Paragraphs.Last().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                                                            }
                                                            // OutComes[0] is read without a count check, so
                                                            // these measures are expected to carry at least one
                                                            // outcome. A second workers measure adds another
                                                            // verdict and another "Non applicabile" to the same
                                                            // cells instead of replacing them.
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append("Non applicabile");
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx].Cells[5].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx].Cells[5].VerticalAlignment = VerticalAlignment.Center;

                                                            // continue jumps to the next measure straight from
                                                            // inside the switch. It has the same effect as the
                                                            // break below, because nothing follows the switch in
                                                            // the loop body.
                                                            continue;
                                                        }
                                                        break;
                                                    // The population limit writes to the bottom row of
                                                    // the pair. The verdict goes into cell 5 and "Non
                                                    // applicabile" into cell 4, mirroring the top row so
                                                    // each row shows one verdict and one not-applicable
                                                    // cell. No measured value is written for this limit.
                                                    case "Popolazione Racc. '99/519":
                                                        if (m.Type == "Elettrico")
                                                        {
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx + 1].Cells[5].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                            contentTable.Rows[rIndx + 1].Cells[4].Paragraphs.First().Append("Non applicabile");
                                                            contentTable.Rows[rIndx + 1].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                            contentTable.Rows[rIndx + 1].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                                                            contentTable.Rows[rIndx + 1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                                                            continue;
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    // Column 6 is merged across the pair before the zone is
                                    // written, so the zone label is written into the top row's
                                    // cell and spans both rows.
                                    contentTable.MergeCellsInColumn(6, rIndx, rIndx + 1);
                                    if (zonConfLvl > 0)
                                    {
                                        int[] margins = new int[] { 5, 5 };
                                        Zones zone = method.CalculateZonization(zonConfLvl);
                                        switch (zone)
                                        {
                                            case Zones.NoZone:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[6],
                                                    "",
                                                    11,
                                                    "",
                                                    "",
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone0:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[6],
                                                    "ZONA 0",
                                                    11,
                                                    GlobalConstants.GreenZone0,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone1a:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[6],
                                                    "ZONA 1a",
                                                    11,
                                                    GlobalConstants.YellowZone1a,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone1b:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[6],
                                                    "ZONA 1b",
                                                    11,
                                                    GlobalConstants.RedZone1b,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                            case Zones.Zone2:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[6],
                                                    "ZONA 2",
                                                    11,
                                                    GlobalConstants.VioletZone2,
                                                    GlobalConstants.LightGrey242,
                                                    true,
                                                    margins,
                                                    "center",
                                                    false,
                                                    false);
                                                break;
                                        }
                                    }
                                    #endregion
                                    // The two increments move past both rows of the pair, keeping
                                    // rIndx in line with the 2 + 2 × count sizing.
                                    rIndx++;
                                    rIndx++;
                                }
                            }
                        }
                    }
                }
                // Only rows 0 and 1 are header rows in this table, so only those two repeat on
                // each page.
                contentTable.Rows[0].TableHeader = true;
                contentTable.Rows[1].TableHeader = true;
                #region Cell'12'

                // Same run merge of equal, non-empty point numbers in column 0 as in the earlier
                // tables, applied after the per-pair merges done in the fill loop.
                bool breakLoop = false;
                for (int r = 0; r < contentTable.Rows.Count; r++)
                {
                    if (r + 1 >= contentTable.Rows.Count)
                        break;
                    if (contentTable.Rows[r].Cells[0].Paragraphs.First().Text == contentTable.Rows[r + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[r].Cells[0].Paragraphs.First().Text))
                    {
                        int i = r;
                        while (contentTable.Rows[i].Cells[0].Paragraphs.First().Text == contentTable.Rows[i + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[i].Cells[0].Paragraphs.First().Text))
                        {
                            i++;
                            if (i + 1 >= contentTable.Rows.Count)
                            {
                                breakLoop = true;
                                break;
                            }
                        }
                        contentTable.MergeCellsInColumn(0, r, i);
                        r = i - 1;
                    }
                    if (breakLoop)
                        break;
                }
                #endregion
                contentTable.Alignment = Alignment.center;
                // Placement and legend work as for the wideband table, with "HFOverviewTable" as
                // the placeholder that is cleared. When there is no electric high-frequency data,
                // the anchor paragraph is removed instead of just having a placeholder emptied.
                if (HFTablePar != null)
                {
                    HFTablePar.InsertText("✔ Valore Limite Rispettato \t\t", false, optLegendOverviewTableGreen);
                    HFTablePar.InsertText("✘ Valore Limite non Rispettato", false, optLegendOverviewTableRed);
                    HFTablePar.InsertTableAfterSelf(contentTable).AutoFit = AutoFit.Window;
                    document.ReplaceText("HFOverviewTable", "");
                }
                else
                    mainPar.InsertTableBeforeSelf(contentTable).AutoFit = AutoFit.Window;

                #endregion
            }
            else if (HFTablePar != null)
                HFTablePar.Remove(false);

            #endregion
            #region Campo Statico
            // Static-field table, built when at least one "Campo statico" method has a used
            // measure. It shows the measured value and a verdict for each of five limit columns.
            if (sfMeasureQty > 0)
            {
                // Three header rows plus one row per counted method, in 16 columns. As in the
                // other tables, rIndx starts right after the header rows.
                Table contentTable = document.AddTable(3 + sfMeasureQty, 16);
                #region Set width
                contentTable.SetColumnWidth(0, 340);
                contentTable.SetColumnWidth(1, 124);
                contentTable.SetColumnWidth(2, 124);
                contentTable.SetColumnWidth(3, 124);
                contentTable.SetColumnWidth(4, 124);
                contentTable.SetColumnWidth(5, 124);
                contentTable.SetColumnWidth(6, 124);
                contentTable.SetColumnWidth(7, 124);
                contentTable.SetColumnWidth(8, 440);
                contentTable.SetColumnWidth(9, 445);
                contentTable.SetColumnWidth(10, 565);
                contentTable.SetColumnWidth(11, 565);
                contentTable.SetColumnWidth(12, 565);
                contentTable.SetColumnWidth(13, 565);
                contentTable.SetColumnWidth(14, 575);
                contentTable.SetColumnWidth(15, 735);
                #endregion
                #region Setup cell
                contentTable.Alignment = Alignment.both;
                contentTable.Design = TableDesign.TableGrid;

                // Header merges again come before the labels. Column 15 is merged over rows 1 and
                // 2, while columns 0 to 2 span only rows 0 and 1, because row 2 is used for its
                // own limit-value labels.
                MergeAndFormatCells(contentTable.Rows[0], 1, 7);
                MergeAndFormatCells(contentTable.Rows[0], 3, 9);

                contentTable.MergeCellsInColumn(15, 1, 2);

                MergeAndFormatCells(contentTable.Rows[1], 1, 7);

                // Row 2 gets a single merge call starting at cell 0. Its cells 1 to 5 then carry
                // the short limit texts shown under the limit headers of row 1.
                MergeAndFormatCells(contentTable.Rows[2], 0, 9);

                // Columns 0 to 2 are merged over rows 0 and 1 only, unlike the weighted-peak and
                // wideband tables where they span all three header rows.
                contentTable.MergeCellsInColumn(0, 0, 1);
                contentTable.Rows[0].Cells[0].Paragraphs.First().Append("Punto").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[0].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column1)
                contentTable.MergeCellsInColumn(1, 0, 1);
                contentTable.Rows[0].Cells[1].Paragraphs.First().Append("DESCRIZIONE").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[1].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column2)
                contentTable.MergeCellsInColumn(2, 0, 1);
                contentTable.Rows[0].Cells[2].Paragraphs.First().Append("Distanza").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[2].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column3)
                contentTable.Rows[0].Cells[3].Paragraphs.First().Append("MISURE CAMPO MAGNETICO STATICO 0 - 1 HZ").Bold().Font(ff).FontSize(11).Alignment = Alignment.center;
                contentTable.Rows[0].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[0].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column3)
                contentTable.Rows[1].Cells[3].Paragraphs.First().Append("Valore Misurato").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column4)
                contentTable.Rows[1].Cells[4].Paragraphs.First().Append("2013/35 Lavoratori Arti").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[4].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column5)
                contentTable.Rows[1].Cells[5].Paragraphs.First().Append("2013/35 Lavoratori Condizioni di lavoro controllate").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[5].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column6)
                contentTable.Rows[1].Cells[6].Paragraphs.First().Append("Racc 1999/519 Popolazione").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[6].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column7)
                contentTable.Rows[1].Cells[7].Paragraphs.First().Append("2013/35 Lavoratori Rischio di attrazione propulsiva di oggetti").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[7].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column8)
                contentTable.Rows[1].Cells[8].Paragraphs.First().Append("2013/35 Lavoratori Portatori di D.M.I.A.").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[8].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column9)
                contentTable.Rows[1].Cells[9].Paragraphs.First().Append("ZONIZZAZIONE").Color(ColorTranslator.FromHtml(GlobalConstants.White)).Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[1].Cells[9].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[1].Cells[9].FillColor = ColorTranslator.FromHtml(GlobalConstants.DarkGrey);

                // Cell 0 of row 2 gets a darker grey fill and no text. It sits in front of the
                // limit-value labels written into cells 1 to 5 of the same row.
                contentTable.Rows[2].Cells[0].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey166);
                // == (column1)
                contentTable.Rows[2].Cells[1].Paragraphs.First().Append("8* T").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[2].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[1].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column2)
                contentTable.Rows[2].Cells[2].Paragraphs.First().Append("2* T").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[2].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[2].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column3)
                contentTable.Rows[2].Cells[3].Paragraphs.First().Append("40* mT").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[2].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[3].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column4)
                contentTable.Rows[2].Cells[4].Paragraphs.First().Append("3* mT").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[2].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[4].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                // == (column5)
                contentTable.Rows[2].Cells[5].Paragraphs.First().Append("0,500* mT").Bold().Font(ff).FontSize(8).Alignment = Alignment.center;
                contentTable.Rows[2].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                contentTable.Rows[2].Cells[5].FillColor = ColorTranslator.FromHtml(GlobalConstants.LightGrey217);
                #endregion

                // rIndx starts after the three header rows and steps once per qualifying method.
                int rIndx = 3;
                for (int i = 0; i < mpcoll.Count; i++)
                {
                    MeasurePointCEM mp = mpcoll[i];
                    foreach (MeasureDescriptorCEM desc in mp.DescList)
                    {
                        foreach (MethodCEM method in desc.MethodsList)
                        {
                            // Same name and IsUsed filter as the counting pass, so sfMeasureQty
                            // rows are filled exactly.
                            if (method.Name == "Campo statico")
                            {
                                if (method.MeasuresList.Any(item => item.IsUsed))
                                {
                                    #region Setup table
                                    MergeAndFormatCells(contentTable.Rows[rIndx], 1, 7);
                                    // == (column0)
                                    contentTable.Rows[rIndx].Cells[0].Paragraphs.First().Append($"{i + 1}").Font(ff).FontSize(9).Alignment = Alignment.center;
                                    contentTable.Rows[rIndx].Cells[0].VerticalAlignment = VerticalAlignment.Center;
                                    // == (column1)
                                    contentTable.Rows[rIndx].Cells[1].Paragraphs.First()
                                        .Append($"{mp.Place}\n").Bold()
                                        .Append($"{mp.Type}\n")
                                        .Append($"{desc.Description}").Font(ff).FontSize(9);
                                    contentTable.Rows[rIndx].Cells[1].VerticalAlignment = VerticalAlignment.Center;
                                    // == (column2)
                                    if (desc.Distance >= 0)
                                    {
                                        contentTable.Rows[rIndx].Cells[2].Paragraphs.First().Append($"{desc.Distance} {desc.UnitDistance}").Bold().Font(ff).FontSize(9).Alignment = Alignment.center;
                                        contentTable.Rows[rIndx].Cells[2].VerticalAlignment = VerticalAlignment.Center;
                                    }
                                    #endregion
                                    // Each limit case first writes the measured value with its
                                    // unit into cell 3 if that cell is still empty. The value
                                    // shown is therefore that of the first used magnetic measure
                                    // with one of the five known limits. The verdict then goes
                                    // into that limit's own column, reading OutComes[0] with no
                                    // count check.
                                    foreach (MeasureCEM m in method.MeasuresList)
                                    {
                                        if (m.IsUsed)
                                        {
                                            if (m.ParentMethod == "Campo statico")
                                            {
                                                #region Switch
                                                // Verdict map: 8 T goes to column 4, 2 T to 5,
                                                // population to 6, 3 mT to 7, and 0.5 mT to 8. The
                                                // order of the cases does not follow the column
                                                // order.
                                                switch (m.Limit)
                                                {
                                                    // The 2 T limit fills column 5, under the
                                                    // controlled-working-conditions header.
                                                    case "2013/35 VLE (2 T)":
                                                        if (m.Type == "Magnetico")
                                                        {
                                                            if (contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Text == "")
                                                            {
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append(m.Value + " " + m.UnitValue.EnumDescription());
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                                            }
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[5].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[5].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                        }
                                                        break;
                                                    // The 8 T limit fills column 4, the first verdict
                                                    // column, under the limbs header.
                                                    case "2013/35 VLE (8 T)":
                                                        if (m.Type == "Magnetico")
                                                        {
                                                            if (contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Text == "")
                                                            {
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append(m.Value + " " + m.UnitValue.EnumDescription());
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                                            }
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[4].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[4].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                        }
                                                        break;
                                                    // The 3 mT limit fills column 7, under the header
                                                    // about the risk of objects being propelled.
                                                    case "2013/35 LA AP (3 mT)":
                                                        if (m.Type == "Magnetico")
                                                        {
                                                            if (contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Text == "")
                                                            {
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append(m.Value + " " + m.UnitValue.EnumDescription());
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                                            }
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[7].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[7].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                        }
                                                        break;
                                                    // The 0.5 mT limit fills column 8. The Limit string
                                                    // matched here writes the value with a dot, while
                                                    // the row-2 label text uses a comma.
                                                    case "2013/35 LA DMIA (0.5 mT)":
                                                        if (m.Type == "Magnetico")
                                                        {
                                                            if (contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Text == "")
                                                            {
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append(m.Value + " " + m.UnitValue.EnumDescription());
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                                            }
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[8].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[8].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                        }
                                                        break;
                                                    // The population limit fills column 6. Electric
                                                    // measures fail the Type test in every case, so they
                                                    // leave this table untouched, and a verdict cell
                                                    // with no matching measure stays empty.
                                                    case "Popolazione Racc. '99/519":
                                                        if (m.Type == "Magnetico")
                                                        {
                                                            if (contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Text == "")
                                                            {
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Append(m.Value + " " + m.UnitValue.EnumDescription());
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[3].Paragraphs.Last().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[3].VerticalAlignment = VerticalAlignment.Center;
                                                            }
                                                            if (m.OutComes[0])
                                                            {
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().InsertText("✔\n", false, optLegendOverviewTableGreen);
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append("Limite Rispettato");
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend));
                                                            }
                                                            else
                                                            {
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().InsertText("✘\n", false, optLegendOverviewTableRed);
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Append("Limite Non Rispettato");
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Font(ff).FontSize(10);
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Alignment = Alignment.center;
                                                                contentTable.Rows[rIndx].Cells[6].VerticalAlignment = VerticalAlignment.Center;
                                                                contentTable.Rows[rIndx].Cells[6].Paragraphs.First().Color(ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend));
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                            #endregion

                                        }
                                    }
                                    // The zone label goes into cell 9, the cell under the
                                    // ZONIZZAZIONE header of row 1, with the same level and
                                    // margins as in the other tables.
                                    if (zonConfLvl > 0)
                                    {
                                        int[] margins = new int[] { 5, 5 };
                                        switch (method.CalculateZonization(zonConfLvl))
                                        {
                                            case Zones.Zone0:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[9], "ZONA 0", 11, GlobalConstants.GreenZone0, GlobalConstants.LightGrey242, true, margins, "center", false, false);
                                                break;
                                            case Zones.Zone1a:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[9], "ZONA 1a", 11, GlobalConstants.YellowZone1a, GlobalConstants.LightGrey242, true, margins, "center", false, false);
                                                break;
                                            case Zones.Zone1b:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[9], "ZONA 1b", 11, GlobalConstants.RedZone1b, GlobalConstants.LightGrey242, true, margins, "center", false, false);
                                                break;
                                            case Zones.Zone2:
                                                SetCellProperties(contentTable.Rows[rIndx].Cells[9], "ZONA 2", 11, GlobalConstants.VioletZone2, GlobalConstants.LightGrey242, true, margins, "center", false, false);
                                                break;
                                        }
                                    }
                                    // One row per qualifying method, as counted in the first pass.
                                    rIndx++;
                                }
                            }
                        }
                    }
                }
                #region Cell'9'

                // The three header rows repeat on each page the table spans.
                contentTable.Rows[0].TableHeader = true;
                contentTable.Rows[1].TableHeader = true;
                contentTable.Rows[2].TableHeader = true;

                // Same run merge of equal, non-empty point numbers in column 0 as in the earlier
                // tables.
                bool breakLoop = false;
                for (int r = 0; r < contentTable.Rows.Count; r++)
                {
                    if (r + 1 >= contentTable.Rows.Count)
                        break;
                    if (contentTable.Rows[r].Cells[0].Paragraphs.First().Text == contentTable.Rows[r + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[r].Cells[0].Paragraphs.First().Text))
                    {
                        int i = r;
                        while (contentTable.Rows[i].Cells[0].Paragraphs.First().Text == contentTable.Rows[i + 1].Cells[0].Paragraphs.First().Text && !String.IsNullOrEmpty(contentTable.Rows[i].Cells[0].Paragraphs.First().Text))
                        {
                            i++;
                            if (i + 1 >= contentTable.Rows.Count)
                            {
                                breakLoop = true;
                                break;
                            }
                        }
                        contentTable.MergeCellsInColumn(0, r, i);
                        r = i - 1;

                    }

                    if (breakLoop)
                        break;
                }

                #endregion
                contentTable.Alignment = Alignment.center;
                // Placement and legend work as for the other anchored tables, with
                // "staticFieldOverviewTable" as the placeholder that is cleared. When there is no
                // static-field data, the anchor paragraph is removed.
                if (staticFieldTablePar != null)
                {
                    staticFieldTablePar.InsertText("✔ Valore Limite Rispettato \t\t", false, optLegendOverviewTableGreen);
                    staticFieldTablePar.InsertText("✘ Valore Limite non Rispettato", false, optLegendOverviewTableRed);
                    staticFieldTablePar.InsertTableAfterSelf(contentTable).AutoFit = AutoFit.Window;
                    document.ReplaceText("staticFieldOverviewTable", "");
                }
                else
                    mainPar.InsertTableBeforeSelf(contentTable).AutoFit = AutoFit.Window;

            }
            else if (staticFieldTablePar != null)
                staticFieldTablePar.Remove(false);

            #endregion
            // The closing note is added only when at least one "24 ore" method has a used measure.
            // It is appended to mainPar itself, so it follows any tables inserted before that
            // paragraph, in bold at size 14.
            if (twfMeasureQty > 0)
            {
                mainPar.Append("\nPer i valori inerenti a misure di 24 ore o più riferirsi alla tabella dettagliata.\n").Bold().Font(ff).FontSize(14);
            }
        }
    }
}
