/*
 * Builds the overview section of a DocX report at the paragraph that holds the "OverviewTable"
 * marker, then deletes the marker text. The section is a one-row colour legend, an empty paragraph
 * and, when any descriptor has a value, a results grid with one row per descriptor and one column
 * per law limit letter. Each cell is filled through SetCellProperties, which appends text to the
 * cell's first paragraph and sets font, colour, fill and margins. The rest of the partial class
 * adds helpers for merging header cells, loading equation templates, placing pictures with size
 * and rotation, and comparing word or time strings.
 */
using Novacode;
using PelnoDor.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Path = System.IO.Path;

namespace PelnoDor.Models
{
    partial class DocXGenerator
    {
        #region Private Methods

        #region Insert Overview Table
        /// <summary>
        /// Everything is inserted before the anchor paragraph, so the final order is legend, blank
        /// paragraph, grid, then the anchor paragraph once its marker text is removed at the end.
        /// </summary>
        private void InsertOverviewTable(DocX document, ObservableCollection<MeasurePointROA> mpcoll)
        {
            // Paragraphs.Last() throws on a document with no paragraphs. The loop has no break, so
            // when several paragraphs contain the marker, the last one becomes the anchor.
            Paragraph p = document.Paragraphs.Last(); // Fallback paragraph
            foreach (Paragraph paragraph in document.Paragraphs)
            {
                if (paragraph.Text.Contains("OverviewTable"))
                {
                    p = paragraph;
                }
            }

            // One row of eight cells makes four pairs: a colour swatch followed by its caption.
            Table table = document.AddTable(1, 8);
            table.Alignment = Alignment.center;
            table.Design = TableDesign.TableGrid;
            table.SetTableCellMargin(TableCellMarginType.top, 1500);
            table.SetTableCellMargin(TableCellMarginType.bottom, 150);
            table.SetColumnWidth(0, 150);
            table.SetColumnWidth(1, 900);
            table.SetColumnWidth(2, 150);
            table.SetColumnWidth(3, 1100);
            table.SetColumnWidth(4, 150);
            table.SetColumnWidth(5, 850);
            table.SetColumnWidth(6, 315);
            table.SetColumnWidth(7, 1736);
            // SetCellProperties uses index 0 for the top and bottom margins and index 1 for the
            // left and right margins.
            int[] margin = { 5, 0 };
            // Swatch cells get empty text, so only their background colour shows; the caption cell
            // to the right explains the colour.
            SetCellProperties(table.Rows[0].Cells[0], "", 7, "", GlobalConstants.LegendTableCellSuccessBackgroundColor, false, margin, "left");
            SetCellProperties(table.Rows[0].Cells[1], "Valore limite rispettato", 7, "", "", false, margin, "left");

            SetCellProperties(table.Rows[0].Cells[2], "", 7, "", GlobalConstants.LegendTableCellWarningBackgroundColor, false, margin, "left");
            SetCellProperties(table.Rows[0].Cells[3], "Possibile superamento data l’incertezza di misura", 7, "", "", false, margin, "left");
            SetCellProperties(table.Rows[0].Cells[4], "", 7, "", GlobalConstants.LegendTableCellDangerBackgroundColor, false, margin, "left");
            SetCellProperties(table.Rows[0].Cells[5], "Valore limite superato", 7, "", "", false, margin, "left");
            // This grey "n.a." swatch uses the same colour as the not-applicable cells in the grid
            // below.
            SetCellProperties(table.Rows[0].Cells[6], "n.a.", 7, "", "#afafaf", false, margin, "left");
            SetCellProperties(table.Rows[0].Cells[7], "Limite non applicabile in funzione del tempo di esposizione o del tipo di radiazione ottica valutata", 7, "", "", false, margin, "left");

            // AutoFit.Window stretches the legend to the page width.
            p.InsertTableBeforeSelf(table).AutoFit = AutoFit.Window;


            // The blank paragraph also goes before the anchor, after the legend, so the grid
            // inserted later is separated from it.
            p.InsertParagraphBeforeSelf(string.Empty);


            // Counts the data rows needed: one per descriptor with at least one non-empty
            // FinalValueString. The filling loop below uses the same test, so row indexes line up.
            // For example, two points with two and one qualifying descriptors give 3, for a 6-row
            // table.
            int count = 0;

            foreach (var point in mpcoll)
            {
                foreach (var d in point.DescList)
                {
                    if (d.List.Any(m => !string.IsNullOrEmpty(m.FinalValueString)))
                        count++;
                }
            }

            // With no qualifying descriptor, the grid is skipped and only the legend and blank
            // paragraph are inserted.
            if (count > 0)
            {
                // Three header rows plus the data rows. Column 0 holds the point label, 1 the
                // description, 2 the distance, and columns 3 to 11 hold one law limit each.
                Table table2 = document.AddTable(3 + count, 12);
                table2.SetColumnWidth(0, 315);
                table2.SetColumnWidth(1, 890);
                table2.SetColumnWidth(2, 450);
                table2.SetColumnWidth(3, 410);
                table2.SetColumnWidth(4, 410);
                table2.SetColumnWidth(5, 410);
                table2.SetColumnWidth(6, 410);
                table2.SetColumnWidth(7, 410);
                table2.SetColumnWidth(8, 410);
                table2.SetColumnWidth(9, 410);
                table2.SetColumnWidth(10, 410);
                table2.SetColumnWidth(11, 410);
                table2.SetTableCellMargin(TableCellMarginType.left, 0);
                table2.SetTableCellMargin(TableCellMarginType.right, 0);
                table2.Alignment = Alignment.both;
                table2.Design = TableDesign.TableGrid;
                // Merges row 0 cells 3 to 11 into a single heading over the limit columns. After
                // this, row 0 has only cells 0 to 3, which is why the heading text below goes into
                // Cells[3].
                MergeAndFormatCells(table2.Rows[0], 3, 11);
                // Columns 0 to 2 are merged down the three header rows, so their captions span the
                // whole header.
                table2.MergeCellsInColumn(0, 0, 2);
                table2.MergeCellsInColumn(1, 0, 2);
                table2.MergeCellsInColumn(2, 0, 2);


                SetCellProperties(table2.Rows[0].Cells[0], "Punto", 7, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[0].Cells[1], "DESCRIZIONE", 11, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[0].Cells[2], "Distanza", 8, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[0].Cells[3], "D.Lgs 81/08 - ALLEGATO XXXVII - Limiti (Tab. 1.1)", 11, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");

                table2.Rows[1].Cells[3].MarginTop = 5;
                table2.Rows[1].Cells[3].MarginBottom = 5;


                // The letters in this row match the LawLimitEnum cases that the switch below maps
                // to columns 3 to 11.
                SetCellProperties(table2.Rows[1].Cells[3], "a", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[4], "b", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[5], "c", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[6], "d", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[7], "g", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[8], "j", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[9], "m", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[10], "n", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");
                SetCellProperties(table2.Rows[1].Cells[11], "o", 9, "", GlobalConstants.LegendTableCellHeaderBackgroundColor, true, margin, "center");

                table2.Rows[2].Cells[3].MarginTop = 5;
                table2.Rows[2].Cells[3].MarginBottom = 5;

                // The third header row gives each limit column its band label and range, in the
                // same column order as the letters above.
                SetCellProperties(table2.Rows[2].Cells[3], "UV\n180-400", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[4], "UV-A\n315-400", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[5], "VIS\n300-700", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[6], "VIS\n300-700", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[7], "VIS-IR(A)\n380-1400", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[8], "IR(A)\n780-1400", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[9], "IR\n780-3000", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[10], "IR\n780-3000", 7, "", "", true, margin, "center");
                SetCellProperties(table2.Rows[2].Cells[11], "IR\n380-3000", 7, "", "", true, margin, "center");

                // Data rows start after the three header rows, and rowCount advances only when a
                // row is written.
                int rowCount = 3;

                for (int i = 0; i < mpcoll.Count; i++)
                {
                    MeasurePointROA point = mpcoll[i];
                    // letterIndex resets for each point and advances only for descriptors that get
                    // a row. So if a first point has three descriptors and the second has no
                    // values, the labels are "1a" and "1b".
                    int letterIndex = 0;
                    foreach (var descriptor in point.DescList)
                    {

                        if (descriptor.List.Any(m => !string.IsNullOrEmpty(m.FinalValueString)))
                        {
                            //sequenzalettere
                            char letter = (char)('a' + letterIndex);
                            SetCellProperties(table2.Rows[rowCount].Cells[0], $"{i + 1}{letter}", 10, "", "", true, margin, "center");
                            // The place is appended in bold first, and SetCellProperties then
                            // appends the type and description to the same paragraph. This order
                            // puts the place at the top of the cell.
                            table2.Rows[rowCount].Cells[1].Paragraphs.First().Append($"{point.Place}\n").Bold();
                            letterIndex += 1;
                            SetCellProperties(table2.Rows[rowCount].Cells[1], $"{point.Type}\n{descriptor.Description}", 9, "", "", false, margin, "center");

                            // Overrides the centre alignment that SetCellProperties just set, so
                            // the description text is left-aligned.
                            table2.Rows[rowCount].Cells[1].Paragraphs.First().Alignment = Alignment.left;


                            // A negative distance is shown as a grey italic "n.a."; zero or above
                            // is printed with its unit.
                            if (descriptor.Distance >= 0)
                                SetCellProperties(table2.Rows[rowCount].Cells[2], $"{descriptor.Distance} {descriptor.UnitDistance}", 10, "", "", true, margin, "center");
                            else
                            {
                                SetCellProperties(table2.Rows[rowCount].Cells[2], $"n.a.", 10, "#afafaf", "", false, margin, "center");
                                table2.Rows[rowCount].Cells[2].Paragraphs.First().Italic();
                            }

                            // Re-applies Arial at 9 points to the whole paragraph, including the
                            // bold place text appended before SetCellProperties ran.
                            table2.Rows[rowCount].Cells[1].Paragraphs.First().Font(arialFont);
                            table2.Rows[rowCount].Cells[1].Paragraphs.First().FontSize(9);
                            table2.Rows[rowCount].Cells[1].VerticalAlignment = VerticalAlignment.Center;


                            // Records which limit columns this descriptor filled, so the remaining
                            // columns can be marked "n.a." after the loop.
                            List<int> indexes = new List<int>();
                            foreach (var measure in descriptor.List)
                            {
                                int index = 0;

                                switch (measure.LawLimit)
                                {
                                    case LawLimitEnum.a:
                                        index = 3;
                                        break;

                                    case LawLimitEnum.b:
                                        index = 4;
                                        break;
                                    case LawLimitEnum.c:
                                        index = 5;
                                        break;
                                    case LawLimitEnum.d:
                                        index = 6;
                                        break;
                                    case LawLimitEnum.g:
                                        index = 7;
                                        break;
                                    case LawLimitEnum.j:
                                        index = 8;
                                        break;
                                    case LawLimitEnum.m:
                                        index = 9;
                                        break;
                                    case LawLimitEnum.n:
                                        index = 10;
                                        break;
                                    case LawLimitEnum.o:
                                        index = 11;
                                        break;
                                }
                                indexes.Add(index);
                                // Puts a line break before the exponent so scientific values wrap
                                // inside the narrow column; for example "1.2E-03" becomes "1.2", a
                                // line break, then "E-03".
                                string valueWithNewline = measure.FinalValueString.IndexOf('E') != -1 ? measure.FinalValueString.Insert(measure.FinalValueString.IndexOf('E'), "\n") : measure.FinalValueString;
                                // A true Outcome or CountsValue gives a success-coloured cell;
                                // otherwise the cell gets the danger colour.
                                if (measure.Outcome || measure.CountsValue)
                                {
                                    SetCellProperties(table2.Rows[rowCount].Cells[index], $"{valueWithNewline}", 10, "", GlobalConstants.LegendTableCellSuccessBackgroundColor, false, margin, "center");
                                    table2.Rows[rowCount].Cells[index].Paragraphs.Last().Alignment = Alignment.center;



                                    // Only in columns a and b (index 3 or 4), and only when
                                    // CountsValue is set, a value above 70% of its limit is
                                    // underlined. For example, FinalValue 8 with LimitValue 10
                                    // gives 0.8, so it is underlined.
                                    if ((index == 3 || index == 4) && (measure.CountsValue && (measure.FinalValue / measure.LimitValue) > 0.7))
                                    {
                                        table2.Rows[rowCount].Cells[index].Paragraphs.First().UnderlineStyle(UnderlineStyle.singleLine);
                                    }
                                }
                                else
                                {
                                    SetCellProperties(table2.Rows[rowCount].Cells[index], $"{valueWithNewline}", 10, "", GlobalConstants.LegendTableCellDangerBackgroundColor, false, margin, "center");                                    // cambio il font di solo questa cella per renderla bianca
                                    // White text keeps the value readable on the danger
                                    // background.
                                    table2.Rows[rowCount].Cells[index].Paragraphs.First().Color(Color.White);
                                    table2.Rows[rowCount].Cells[index].Paragraphs.Last().Alignment = Alignment.center;
                                }


                            }

                            // Every limit column this descriptor did not fill gets a grey "n.a.".
                            // Two measures with the same limit both append to one cell, so their
                            // texts join in a single paragraph.
                            for (int i1 = 3; i1 < 12; i1++)
                            {
                                if (!indexes.Contains(i1))
                                    SetCellProperties(table2.Rows[rowCount].Cells[i1], $"n.a.", 10, "#afafaf", "", false, margin, "center");
                            }

                            rowCount++;
                        }
                    }
                }

                // Marking the three header rows as table headers repeats them on each page when
                // the grid breaks across pages.
                table2.Rows[0].TableHeader = true;
                table2.Rows[1].TableHeader = true;
                table2.Rows[2].TableHeader = true;
                // Replaces the justified alignment set earlier and centres the grid on the page.
                table2.Alignment = Alignment.center;

                p.InsertTableBeforeSelf(table2).AutoFit = AutoFit.Window;
            }

            // Runs last because the anchor paragraph must still exist while tables are inserted
            // before it. ReplaceText clears every occurrence of the marker in the document, not
            // only the one in the anchor.
            document.ReplaceText("OverviewTable", "");
        }
        #endregion


        #region Personal Methods
        /// <summary>
        /// Text is appended to the cell's first paragraph rather than replacing it, so calling this
        /// twice on one cell joins both texts. An empty color means black; any other value is
        /// parsed as an HTML colour string. An empty backgroundColor leaves the fill unchanged.
        /// margin must have at least two entries.
        /// </summary>
        internal static void SetCellProperties(Cell cell, string text, float fontsize, string color, string backgroundColor, bool isBold, int[] margin,
            string horizontalAlignment, bool underlined = false, bool italic = false)
        {
            if (isBold)
            {
                // Bold, colour and size are applied through the Append chain, so they set the
                // formatting of the appended text.
                cell.Paragraphs.First().Append(text).Color(color == "" ? System.Drawing.Color.Black : ColorTranslator.FromHtml(color)).Bold().FontSize(fontsize);
            }
            else
            {
                cell.Paragraphs.First().Append(text).Color(color == "" ? System.Drawing.Color.Black : ColorTranslator.FromHtml(color)).FontSize(fontsize);
            }
            if (underlined)
            {
                cell.Paragraphs.First().UnderlineStyle(UnderlineStyle.singleLine);
            }
            if (italic)
            {
                cell.Paragraphs.First().Italic();
            }
            // Arial and the alignment are set on the whole first paragraph, including any text
            // appended to it earlier. Any horizontalAlignment other than "center" or "right" falls
            // back to left.
            cell.Paragraphs.First().Font(arialFont);
            cell.Paragraphs.First().Alignment = horizontalAlignment == "center" ? Alignment.center : horizontalAlignment == "right" ? Alignment.right : Alignment.left;

            if (!string.IsNullOrEmpty(backgroundColor))
            {
                cell.FillColor = ColorTranslator.FromHtml(backgroundColor);
            }
            cell.VerticalAlignment = VerticalAlignment.Center;
            // margin[0] sets both the top and bottom margins and margin[1] sets both side margins,
            // so each pair is always symmetric.
            cell.MarginTop = margin[0];
            cell.MarginBottom = margin[0];
            cell.MarginLeft = margin[1];
            cell.MarginRight = margin[1];


        }
        /// <summary>
        /// Maps a law limit to the description, irradiance formula, radiance formula and weighting
        /// curve label for a point. Any value without a case returns null, so callers must check
        /// for it. The c and d entries differ only in Irradiance ("-" versus empty), and the m and
        /// n entries are identical.
        /// </summary>
        private PointFields GetPointFields(LawLimitEnum lawLimit)
        {
            switch (lawLimit)
            {
                case LawLimitEnum.a:
                    return new PointFields()
                    {
                        PointDescription = "(UVA-UVB-UVC)",
                        Irradiance = "Eeff = Eλ· S(λ)",
                        Radiance = "Heff = Eeff · Δt",
                        AppliedCurve = "Sλ",

                    };
                case LawLimitEnum.b:
                    return new PointFields()
                    {
                        PointDescription = "(UVA)",
                        Irradiance = "EUVA = ∫Eλ(315-400 nm)",
                        Radiance = "HUVA = EUVA · Δt",
                        AppliedCurve = "-",

                    };
                case LawLimitEnum.c:
                    return new PointFields()
                    {
                        PointDescription = "(LUCE BLU)",
                        Irradiance = "-",
                        Radiance = "LB = Lλ · B(λ)",
                        AppliedCurve = "Bλ",

                    };
                case LawLimitEnum.d:
                    return new PointFields()
                    {
                        PointDescription = "(LUCE BLU)",
                        Irradiance = "",
                        Radiance = "LB = Lλ · B(λ)",
                        AppliedCurve = "Bλ",

                    };
                case LawLimitEnum.g:
                    return new PointFields()
                    {
                        PointDescription = "(VISIBILE – IRA)",
                        Irradiance = "-",
                        Radiance = "LR = Lλ · R(λ)",
                        AppliedCurve = "Rλ",

                    };
                case LawLimitEnum.j:
                    return new PointFields()
                    {
                        PointDescription = "(IRA)",
                        Irradiance = "-",
                        Radiance = "LR = Lλ · R(λ)",
                        AppliedCurve = "Rλ",

                    };
                case LawLimitEnum.m:
                    return new PointFields()
                    {
                        PointDescription = "(IRA-IRB)",
                        Irradiance = "EIR = ∫Eλ[780-3000 nm]",
                        Radiance = "-",
                        AppliedCurve = "-",

                    };
                case LawLimitEnum.n:
                    return new PointFields()
                    {
                        PointDescription = "(IRA-IRB)",
                        Irradiance = "EIR = ∫Eλ[780-3000 nm]",
                        Radiance = "-",
                        AppliedCurve = "-",

                    };
                case LawLimitEnum.o:
                    return new PointFields()
                    {
                        PointDescription = "(VISIBILE – IRA – IRB) ",
                        Irradiance = "ESkin = ∫Eλ[380-3000 nm]",
                        Radiance = "HSkin = ESkin · Δt",
                        AppliedCurve = "-",

                    };
            }
            return null;
        }
        /// <summary>
        /// Merges cells from to to inclusive, then removes n = to - from trailing paragraphs from
        /// the surviving cell. For example, from 3 to 11 gives n = 8, which removes 8 of the 9
        /// paragraphs gathered when each merged cell brought one, leaving one to write into.
        /// </summary>
        internal static void MergeAndFormatCells(Row r, int from, int to)
        {
            int n = to - from;
            r.MergeCells(from, to);
            for (int i = 0; i < n; i++)
            {
                Paragraph p = r.Cells[from].Paragraphs.Last();
                r.Cells[from].RemoveParagraph(p);
            }
        }
        /// <summary>
        /// Loads the Eq1, Eq2 or Eq3 template from the Helpers folder under the application base
        /// directory. It writes value at the bookmark named like the type, copies the template's
        /// first paragraph to the end of the cell, then removes the cell's original first
        /// paragraph. Any other type leaves the cell unchanged. If the bookmark is missing, the
        /// template paragraph is copied without the value.
        /// </summary>
        private void InsertEquation(Cell c, string type, string value)
        {
            DocX temp = null;
            if (type == "Eq1")
            {
                temp = DocX.Load(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/Eq1.docx");
                Bookmark bmk = temp.Paragraphs.First().GetBookmarks().FirstOrDefault(x => x.Name == "Eq1");
                if (bmk != null)
                {
                    bmk.Paragraph.InsertAtBookmark(value, bmk.Name);
                }

                c.InsertParagraph(temp.Paragraphs.First());
                Paragraph p2 = c.Paragraphs.First();
                c.RemoveParagraph(p2);
            }
            else if (type == "Eq2")
            {
                temp = DocX.Load(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/Eq2.docx");
                Bookmark bmk = temp.Paragraphs.First().GetBookmarks().FirstOrDefault(x => x.Name == "Eq2");
                if (bmk != null)
                {
                    bmk.Paragraph.InsertAtBookmark(value, bmk.Name);
                }
                c.InsertParagraph(temp.Paragraphs.First());
                Paragraph p2 = c.Paragraphs.First();
                c.RemoveParagraph(p2);
            }
            else if (type == "Eq3")
            {
                temp = DocX.Load(AppDomain.CurrentDomain.BaseDirectory + "/Helpers/Eq3.docx");
                Bookmark bmk = temp.Paragraphs.First().GetBookmarks().FirstOrDefault(x => x.Name == "Eq3");
                if (bmk != null)
                {
                    bmk.Paragraph.InsertAtBookmark(value, bmk.Name);
                }
                c.InsertParagraph(temp.Paragraphs.First());
                Paragraph p2 = c.Paragraphs.First();
                c.RemoveParagraph(p2);
            }

        }
        /// <summary>
        /// Reads the whole file into memory and creates a picture from it at the image's own size,
        /// with no scaling or rotation.
        /// </summary>
        internal static Picture PicFromFile(string path, DocX document)
        {
            byte[] bytes = File.ReadAllBytes(path);
            MemoryStream stream = new MemoryStream(bytes);
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            Picture p = document.AddImage(stream).CreatePicture();


            stream.Flush();
            stream.Dispose();
            stream.Close();

            return p;

        }
        /// <summary>
        /// Scales the picture to fit a 2 by 3 inch box at 96 pixels per inch. For example, a 1200
        /// by 600 pixel image at 300 dpi is 4 inches wide: widthScale = 0.5 × 0.32 = 0.16 and
        /// heightScale stays 1. That gives 192 by 96 pixels, which is 2 inches wide. An image
        /// within both limits keeps its pixel size, since both scales stay 1.
        /// </summary>
        private Picture PicFromFile2(string path, DocX document)
        {

            using (MemoryStream stream = new MemoryStream())
            {
                System.Drawing.Image image = System.Drawing.Image.FromFile(path);
                double widthScale = 1;
                double heightScale = 1;
                double fitWidth = 2d; //solo per grafici
                double fitHeight = 3d;



                double pixelsPerInch = 96;
                double horizontalResolution = image.HorizontalResolution;
                double verticalResolution = image.VerticalResolution;

                double pixelScaleX = pixelsPerInch / horizontalResolution;
                double pixelScaleY = pixelsPerInch / verticalResolution;

                double width = image.Width / horizontalResolution;
                if (width > fitWidth)
                {
                    widthScale = (fitWidth / width) * pixelScaleX;
                }

                double height = image.Height / verticalResolution;
                if (height > fitHeight)
                {
                    heightScale = (fitHeight / height) * pixelScaleY;
                }

                double minScale = Math.Min(widthScale, heightScale);


                // The image is saved back into the stream in its own format so AddImage receives
                // its encoded bytes; the stream is then rewound to the start.
                image.Save(stream, image.RawFormat);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                Picture p = document.AddImage(stream).CreatePicture();
                p.Width = (int)Math.Round(image.Width * minScale);
                p.Height = (int)Math.Round(image.Height * minScale);
                return p;

            }

        }
        /// <summary>
        /// Adds the image at its native size, then AdjustImage rereads the file to set the rotation
        /// and the width and height from maxWidthInches.
        /// </summary>
        internal static Picture PicFromFile2(string path, DocX document, double maxWidthInches)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                System.Drawing.Image image = System.Drawing.Image.FromFile(path);


                image.Save(ms, image.RawFormat);
                //optional
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                Picture p = document.AddImage(ms).CreatePicture();


                AdjustImage(path, p, maxWidthInches);
                return p;

            }

        }
        /// <summary>
        /// The target size is maxWidthInches × 100. For example, 6.5 inches and a 4000 by 3000
        /// image give 650 by 487, since integer division truncates.
        /// </summary>
        private static void AdjustImage(string imgloc, Picture img, double maxWidthInches)
        {
            System.Drawing.Image thumbnail = new Bitmap(imgloc);
            int width = (int)(maxWidthInches * 100);
            int height = width * thumbnail.Height / thumbnail.Width;
            //PropertyItem "0x0112" = 274 is orientation of the 0th IFD
            if (thumbnail.PropertyIdList.Contains(274))
            {
                // Only the first byte of the orientation tag's value is read.
                int orientation = (int)thumbnail.GetPropertyItem(274).Value[0];
                switch (orientation)
                {
                    case 1:
                        // No rotation required
                        width = (int)(maxWidthInches * 100);
                        height = width * thumbnail.Height / thumbnail.Width;
                        break;
                    // For orientations 8 and 6, the picture is rotated a quarter turn, so the
                    // target goes into the height and the width follows the aspect ratio. For
                    // example, 6.5 inches and 4000 by 3000 give 866 by 650, which shows 650 wide
                    // once rotated. Unlisted orientation values keep the size computed above.
                    case 8:
                        img.Rotation = 270;
                        height = (int)(maxWidthInches * 100);
                        width = height * thumbnail.Width / thumbnail.Height;
                        break;
                    case 3:
                        // Rotate 180 degrees
                        img.Rotation = 180;
                        width = (int)(maxWidthInches * 100);
                        height = width * thumbnail.Height / thumbnail.Width;
                        break;
                    case 6:
                        img.Rotation = 90;
                        height = (int)(maxWidthInches * 100);
                        width = height * thumbnail.Width / thumbnail.Height;
                        break;
                }

            }
            img.Width = width;
            img.Height = height;

            // Disposing the bitmap releases the file that new Bitmap(imgloc) keeps open.
            thumbnail.Dispose();
            GC.Collect();


        }
        #region String Methods
        /// <summary>
        /// Splits both strings on spaces and removes duplicate words case-sensitively, then takes
        /// the words of the set with more words that are missing from the other, ignoring case. For
        /// example, "a b c" against "b d" gives {a, c}, so 2. The "d" is not counted, so the result
        /// depends on which side has more words. Ties use s1's words. Repeated spaces add an empty
        /// word.
        /// </summary>
        internal static int CalculateDifferenceBetweenTwoString(string s1, string s2)
        {
            List<string> diff;
            IEnumerable<string> words1 = s1.Split(' ').Distinct();
            IEnumerable<string> words2 = s2.Split(' ').Distinct();

            if (words2.Count() > words1.Count())
                diff = words2.Except(words1, StringComparer.OrdinalIgnoreCase).ToList();
            else
                diff = words1.Except(words2, StringComparer.OrdinalIgnoreCase).ToList();
            return diff.Count;
        }
        /// <summary>
        /// Converts each string to seconds from its first run of digits: "ore" multiplies by 3600,
        /// "min" by 60, and anything else is read as seconds. It returns the original string with
        /// the fewest seconds, the first one on ties. For example, "2 ore" and "30 min" give 7200
        /// and 1800, so "30 min" is returned. Only the first digit run counts, so "1,5 ore" reads
        /// as 1 hour. A string with no digits makes Double.Parse throw, and no arguments makes Min
        /// throw.
        /// </summary>
        private string GetMinValueFromTimeStrings(params string[] timeStrings)
        {
            double seconds;
            List<double> secondsList = new List<double>();
            foreach (string s in timeStrings)
            {
                if (s.Contains("ore"))
                {
                    seconds = Double.Parse(Regex.Match(s, @"\d+").Value) * 3600;
                }
                else if (s.Contains("min"))
                {
                    seconds = Double.Parse(Regex.Match(s, @"\d+").Value) * 60;
                }
                else
                {
                    seconds = Double.Parse(Regex.Match(s, @"\d+").Value);
                }
                secondsList.Add(seconds);
            }
            return timeStrings[secondsList.IndexOf(secondsList.Min())];

        }
        #endregion
        #endregion

        #endregion
    }
}
