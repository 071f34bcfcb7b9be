// Stand-in for Novacode DocX 1.0.0.x, written on DocumentFormat.OpenXml: only the members PelnoDor's report generators call.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>The headers of the last section, as lower-case fields: the callers read them so.</summary>
    public class Headers
    {
        public Header first;
        public Header odd;
        public Header even;
    }

    /// <summary>A header part.</summary>
    public class Header
    {
        private readonly DocX _document;
        private readonly HeaderPart _part;

        internal Header(DocX document, HeaderPart part)
        {
            _document = document;
            _part = part;
        }

        /// <summary>The header's paragraphs, as a new list each call; pictures appended to them go into the header part.</summary>
        public List<Paragraph> Paragraphs => Ooxml.TopParagraphs(_part.Header).Select(p => new Paragraph(_document, _part, p)).ToList();
    }

    /// <summary>A bulleted list built by DocX.AddList/AddListItem, put in place by Cell.InsertList.</summary>
    public class List
    {
        internal List(int numberingId, int level)
        {
            NumberingId = numberingId;
            Level = level;
        }

        /// <summary>The item paragraphs, in order.</summary>
        public List<Paragraph> Items { get; } = new List<Paragraph>();

        internal int NumberingId { get; }

        internal int Level { get; }
    }

    /// <summary>A bookmark that starts in a paragraph.</summary>
    public class Bookmark
    {
        internal Bookmark(string name, Paragraph paragraph)
        {
            Name = name;
            Paragraph = paragraph;
        }

        public string Name { get; }

        public Paragraph Paragraph { get; }
    }

    /// <summary>Run formatting for Paragraph.InsertText; properties left null are not written.</summary>
    public class Formatting
    {
        public FontFamily FontFamily { get; set; }

        /// <summary>Font size in points.</summary>
        public double? Size { get; set; }

        public Color? FontColor { get; set; }

        public bool? Bold { get; set; }

        internal void ApplyTo(W.RunProperties properties)
        {
            if (FontFamily != null)
            {
                string name = FontFamily.Name;
                Ooxml.SetRunProperty(properties, new W.RunFonts { Ascii = name, HighAnsi = name, ComplexScript = name, EastAsia = name });
            }
            if (Bold == true)
            {
                Ooxml.SetRunProperty(properties, new W.Bold());
            }
            if (FontColor.HasValue)
            {
                Ooxml.SetRunProperty(properties, new W.Color { Val = Ooxml.Hex(FontColor.Value) });
            }
            if (Size.HasValue)
            {
                string halfPoints = ((int)System.Math.Round(Size.Value * 2)).ToString();
                Ooxml.SetRunProperty(properties, new W.FontSize { Val = halfPoints });
                Ooxml.SetRunProperty(properties, new W.FontSizeComplexScript { Val = halfPoints });
            }
        }
    }

    /// <summary>A cell border for Cell.SetBorder.</summary>
    public class Border
    {
        private readonly int _space;
        private readonly Color _color;

        /// <summary>A border; Tcbs_none and one, the only style and size stood in for, give w:val="none" w:sz="2".</summary>
        public Border(BorderStyle style, BorderSize size, int space, Color color)
        {
            // The style and size arguments are ignored in this stub. DocX's own Border keeps them
            // and writes them into the cell border.
            _space = space;
            _color = color;
        }

        internal T Make<T>() where T : W.BorderType, new()
        {
            return new T { Val = W.BorderValues.None, Size = 2U, Space = (uint)_space, Color = Ooxml.Hex(_color) };
        }
    }

    public enum Alignment
    {
        left,
        center,
        right,
        both,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
    }

    public enum AutoFit
    {
        Contents,
        Window,
        ColumnWidth,
    }

    public enum TableDesign
    {
        TableGrid,
    }

    public enum TableCellMarginType
    {
        left,
        right,
        bottom,
        top,
    }

    public enum TableCellBorderType
    {
        Top,
        Bottom,
        Left,
        Right,
    }

    public enum BorderStyle
    {
        Tcbs_none,
    }

    public enum BorderSize
    {
        one,
    }

    public enum UnderlineStyle
    {
        singleLine,
    }

    public enum HeadingType
    {
        Heading6,
    }

    public enum ListItemType
    {
        Bulleted,
    }

    public enum MatchFormattingOptions
    {
        SubsetMatch,
    }
}
