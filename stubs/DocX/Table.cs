// Stand-in for Novacode DocX 1.0.0.x, written on DocumentFormat.OpenXml: only the members PelnoDor's report generators call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>
    /// A table, bound to its live w:tbl element. Column widths are kept in w:tblGrid, in twentieths
    /// of a point, and copied into each cell's w:tcW whenever they or the merges change.
    /// </summary>
    public class Table
    {
        internal Table(DocX document, W.Table xml)
        {
            Document = document;
            Xml = xml;
        }

        internal DocX Document { get; }

        internal W.Table Xml { get; }

        /// <summary>The rows (w:tr), as a new list each call.</summary>
        public List<Row> Rows => Xml.Elements<W.TableRow>().Select(r => new Row(this, r)).ToList();

        /// <summary>Horizontal place of the table; both (not valid for a table) is written as left.</summary>
        public Alignment Alignment
        {
            set
            {
                var alignment = value == Alignment.center ? W.TableRowAlignmentValues.Center
                    : value == Alignment.right ? W.TableRowAlignmentValues.Right
                    : W.TableRowAlignmentValues.Left;
                Properties.TableJustification = new W.TableJustification { Val = alignment };
            }
        }

        public TableDesign Design
        {
            set => Properties.TableStyle = new W.TableStyle { Val = Document.TableStyleId(value) };
        }

        /// <summary>
        /// Contents: the table sizes to its contents. Window: the table spans the width between the page
        /// margins, its columns scaled in proportion. ColumnWidth: the columns keep the widths set.
        /// </summary>
        public AutoFit AutoFit
        {
            set
            {
                var properties = Properties;
                if (value == AutoFit.Contents)
                {
                    properties.TableLayout = new W.TableLayout { Type = W.TableLayoutValues.Autofit };
                    properties.TableWidth = new W.TableWidth { Width = "0", Type = W.TableWidthUnitValues.Auto };
                }
                else
                {
                    if (value == AutoFit.Window)
                    {
                        var columns = Columns;
                        double scale = Document.TextWidth / Math.Max(1, columns.Sum(ColumnWidth));
                        foreach (var column in columns)
                        {
                            column.Width = Twips(ColumnWidth(column) * scale);
                        }
                    }
                    properties.TableLayout = new W.TableLayout { Type = W.TableLayoutValues.Fixed };
                    properties.TableWidth = value == AutoFit.Window
                        ? new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct }
                        : new W.TableWidth { Width = Twips(Columns.Sum(ColumnWidth)), Type = W.TableWidthUnitValues.Dxa };
                }
                UpdateCellWidths();
            }
        }

        private W.TableProperties Properties => Xml.GetFirstChild<W.TableProperties>();

        private List<W.GridColumn> Columns => Xml.GetFirstChild<W.TableGrid>().Elements<W.GridColumn>().ToList();

        /// <summary>Sets a column's width, in twentieths of a point, and fixes the table's layout.</summary>
        public void SetColumnWidth(int index, double width)
        {
            var columns = Columns;
            columns[index].Width = Twips(width);
            Properties.TableLayout = new W.TableLayout { Type = W.TableLayoutValues.Fixed };
            Properties.TableWidth = new W.TableWidth { Width = Twips(columns.Sum(ColumnWidth)), Type = W.TableWidthUnitValues.Dxa };
            UpdateCellWidths();
        }

        /// <summary>Sets the default margin of the table's cells, in twentieths of a point.</summary>
        public void SetTableCellMargin(TableCellMarginType type, double margin)
        {
            var margins = Properties.TableCellMarginDefault ?? (Properties.TableCellMarginDefault = new W.TableCellMarginDefault());
            switch (type)
            {
                case TableCellMarginType.top:
                    margins.TopMargin = new W.TopMargin { Width = Twips(margin), Type = W.TableWidthUnitValues.Dxa };
                    break;
                case TableCellMarginType.bottom:
                    margins.BottomMargin = new W.BottomMargin { Width = Twips(margin), Type = W.TableWidthUnitValues.Dxa };
                    break;
                case TableCellMarginType.left:
                    margins.TableCellLeftMargin = new W.TableCellLeftMargin { Width = (short)Math.Round(margin), Type = W.TableWidthValues.Dxa };
                    break;
                default:
                    margins.TableCellRightMargin = new W.TableCellRightMargin { Width = (short)Math.Round(margin), Type = W.TableWidthValues.Dxa };
                    break;
            }
        }

        /// <summary>
        /// Merges vertically the cells at physical index columnIndex of rows startRow to endRow;
        /// endRow must be past startRow.
        /// </summary>
        public void MergeCellsInColumn(int columnIndex, int startRow, int endRow)
        {
            var rows = Xml.Elements<W.TableRow>().ToList();
            if (startRow < 0 || endRow >= rows.Count || endRow <= startRow)
            {
                throw new IndexOutOfRangeException();
            }

            for (int r = startRow; r <= endRow; r++)
            {
                var cell = rows[r].Elements<W.TableCell>().ElementAt(columnIndex);
                var properties = cell.TableCellProperties ?? (cell.TableCellProperties = new W.TableCellProperties());
                properties.VerticalMerge = r == startRow
                    ? new W.VerticalMerge { Val = W.MergedCellValues.Restart }
                    : new W.VerticalMerge();
            }
        }

        /// <summary>Writes each cell's width (w:tcW) from the grid columns it spans.</summary>
        internal void UpdateCellWidths()
        {
            var widths = Columns.Select(ColumnWidth).ToList();
            foreach (var row in Xml.Elements<W.TableRow>())
            {
                int column = 0;
                foreach (var cell in row.Elements<W.TableCell>())
                {
                    var properties = cell.TableCellProperties ?? (cell.TableCellProperties = new W.TableCellProperties());
                    int span = properties.GridSpan?.Val?.Value ?? 1;
                    properties.TableCellWidth = new W.TableCellWidth
                    {
                        Width = Twips(widths.Skip(column).Take(span).Sum()),
                        Type = W.TableWidthUnitValues.Dxa,
                    };
                    column += span;
                }
            }
        }

        private static double ColumnWidth(W.GridColumn column)
        {
            return double.Parse(column.Width?.Value ?? "0", CultureInfo.InvariantCulture);
        }

        private static string Twips(double value)
        {
            return ((int)Math.Round(value)).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A table row, bound to its live w:tr element.</summary>
    public class Row
    {
        private readonly Table _table;

        internal Row(Table table, W.TableRow xml)
        {
            _table = table;
            Xml = xml;
        }

        private W.TableRow Xml { get; }

        /// <summary>The cells (w:tc) by physical index, as a new list each call.</summary>
        public List<Cell> Cells => Xml.Elements<W.TableCell>().Select(c => new Cell(_table.Document, c)).ToList();

        /// <summary>Repeats the row at the top of each page the table runs over.</summary>
        public bool TableHeader
        {
            set
            {
                var properties = Xml.TableRowProperties ?? (Xml.TableRowProperties = new W.TableRowProperties());
                properties.RemoveAllChildren<W.TableHeader>();
                if (value)
                {
                    properties.AppendChild(new W.TableHeader());
                }
            }
        }

        /// <summary>
        /// Merges the cells at physical indexes startIndex to endIndex into the first: their content is
        /// moved to its end, they are removed, and it spans their grid columns.
        /// </summary>
        public void MergeCells(int startIndex, int endIndex)
        {
            var cells = Xml.Elements<W.TableCell>().ToList();
            if (startIndex < 0 || endIndex >= cells.Count || endIndex <= startIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(endIndex));
            }

            var first = cells[startIndex];
            int span = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                span += cells[i].TableCellProperties?.GridSpan?.Val?.Value ?? 1;
                if (i > startIndex)
                {
                    foreach (var content in cells[i].ChildElements.Where(e => !(e is W.TableCellProperties)).ToList())
                    {
                        content.Remove();
                        first.AppendChild(content);
                    }
                    cells[i].Remove();
                }
            }

            var properties = first.TableCellProperties ?? (first.TableCellProperties = new W.TableCellProperties());
            properties.GridSpan = new W.GridSpan { Val = span };
            _table.UpdateCellWidths();
        }
    }

    /// <summary>A table cell, bound to its live w:tc element.</summary>
    public class Cell
    {
        private readonly DocX _document;

        internal Cell(DocX document, W.TableCell xml)
        {
            _document = document;
            Xml = xml;
        }

        private W.TableCell Xml { get; }

        /// <summary>The cell's paragraphs, as a new list each call.</summary>
        public List<Paragraph> Paragraphs => Ooxml.TopParagraphs(Xml).Select(p => new Paragraph(_document, _document.MainPart, p)).ToList();

        public Color FillColor
        {
            set => Properties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = Ooxml.Hex(value) };
        }

        public VerticalAlignment VerticalAlignment
        {
            set => Properties.TableCellVerticalAlignment = new W.TableCellVerticalAlignment
            {
                Val = value == VerticalAlignment.Top ? W.TableVerticalAlignmentValues.Top : W.TableVerticalAlignmentValues.Center,
            };
        }

        /// <summary>Top margin in pixels (15 twentieths of a point each).</summary>
        public double MarginTop
        {
            set => Margins.TopMargin = new W.TopMargin { Width = PixelsToTwips(value), Type = W.TableWidthUnitValues.Dxa };
        }

        /// <summary>Bottom margin in pixels (15 twentieths of a point each).</summary>
        public double MarginBottom
        {
            set => Margins.BottomMargin = new W.BottomMargin { Width = PixelsToTwips(value), Type = W.TableWidthUnitValues.Dxa };
        }

        /// <summary>Left margin in pixels (15 twentieths of a point each).</summary>
        public double MarginLeft
        {
            set => Margins.LeftMargin = new W.LeftMargin { Width = PixelsToTwips(value), Type = W.TableWidthUnitValues.Dxa };
        }

        /// <summary>Right margin in pixels (15 twentieths of a point each).</summary>
        public double MarginRight
        {
            set => Margins.RightMargin = new W.RightMargin { Width = PixelsToTwips(value), Type = W.TableWidthUnitValues.Dxa };
        }

        private W.TableCellProperties Properties => Xml.TableCellProperties ?? (Xml.TableCellProperties = new W.TableCellProperties());

        private W.TableCellMargin Margins => Properties.TableCellMargin ?? (Properties.TableCellMargin = new W.TableCellMargin());

        public void SetBorder(TableCellBorderType borderType, Border border)
        {
            var borders = Properties.TableCellBorders ?? (Properties.TableCellBorders = new W.TableCellBorders());
            switch (borderType)
            {
                case TableCellBorderType.Top:
                    borders.TopBorder = border.Make<W.TopBorder>();
                    break;
                case TableCellBorderType.Bottom:
                    borders.BottomBorder = border.Make<W.BottomBorder>();
                    break;
                case TableCellBorderType.Left:
                    borders.LeftBorder = border.Make<W.LeftBorder>();
                    break;
                default:
                    borders.RightBorder = border.Make<W.RightBorder>();
                    break;
            }
        }

        /// <summary>Adds an empty paragraph at the end of the cell.</summary>
        public Paragraph InsertParagraph()
        {
            return Add(new W.Paragraph());
        }

        /// <summary>
        /// Adds a copy of the paragraph, which may come from another document, at the end of the cell.
        /// Its bookmarks are left out (their ids and names could clash); what it refers to through
        /// relationships (pictures, links) is not copied.
        /// </summary>
        public Paragraph InsertParagraph(Paragraph paragraph)
        {
            var copy = (W.Paragraph)paragraph.Xml.CloneNode(true);
            foreach (var mark in copy.Descendants().Where(e => e is W.BookmarkStart || e is W.BookmarkEnd).ToList())
            {
                mark.Remove();
            }
            return Add(copy);
        }

        /// <summary>
        /// Removes one of the cell's paragraphs; false, and nothing removed, when it is not in the cell
        /// or is the cell's last one (a cell must keep a paragraph).
        /// </summary>
        public bool RemoveParagraph(Paragraph paragraph)
        {
            var element = paragraph.Xml;
            if (element.Ancestors<W.TableCell>().FirstOrDefault() != Xml || Xml.Elements<W.Paragraph>().Count() < 2)
            {
                return false;
            }
            element.Remove();
            return true;
        }

        /// <summary>Adds the list's items, from DocX.AddList/AddListItem, at the end of the cell.</summary>
        public List InsertList(List list)
        {
            foreach (var item in list.Items)
            {
                Xml.AppendChild(item.Xml);
            }
            return list;
        }

        private Paragraph Add(W.Paragraph paragraph)
        {
            Xml.AppendChild(paragraph);
            return new Paragraph(_document, _document.MainPart, paragraph);
        }

        private static string PixelsToTwips(double pixels)
        {
            return ((int)Math.Round(pixels * 15)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
