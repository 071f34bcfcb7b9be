// Stand-in for Novacode DocX 1.0.0.x, written on DocumentFormat.OpenXml: only the members PelnoDor's report generators call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>
    /// A paragraph, bound to its live w:p element. The formatting methods apply to its "current runs":
    /// all its own runs for a wrapper just obtained, only the runs just appended after Append or
    /// AppendPicture, and the paragraph mark when there are none.
    /// </summary>
    public class Paragraph
    {
        private List<W.Run> _runs;

        internal Paragraph(DocX document, OpenXmlPart part, W.Paragraph xml)
        {
            Document = document;
            Part = part;
            Xml = xml;
            _runs = xml.Elements<W.Run>().ToList();
        }

        internal DocX Document { get; }

        /// <summary>The part (main document or header) whose relationships the paragraph uses.</summary>
        private OpenXmlPart Part { get; }

        internal W.Paragraph Xml { get; }

        /// <summary>The paragraph's text, with w:tab as "\t" and w:br as "\n".</summary>
        public string Text => string.Concat(Ooxml.TextAtoms(Xml).Select(Ooxml.AtomText));

        public Alignment Alignment
        {
            set
            {
                W.JustificationValues justification;
                switch (value)
                {
                    case Alignment.center:
                        justification = W.JustificationValues.Center;
                        break;
                    case Alignment.right:
                        justification = W.JustificationValues.Right;
                        break;
                    case Alignment.both:
                        justification = W.JustificationValues.Both;
                        break;
                    default:
                        justification = W.JustificationValues.Left;
                        break;
                }
                Properties.Justification = new W.Justification { Val = justification };
            }
        }

        /// <summary>Left indentation in points.</summary>
        public float IndentationBefore
        {
            set => Indentation.Left = ((int)Math.Round(value * 20)).ToString();
        }

        /// <summary>Right indentation in points.</summary>
        public float IndentationAfter
        {
            set => Indentation.Right = ((int)Math.Round(value * 20)).ToString();
        }

        private W.ParagraphProperties Properties => Xml.ParagraphProperties ?? (Xml.ParagraphProperties = new W.ParagraphProperties());

        private W.Indentation Indentation => Properties.Indentation ?? (Properties.Indentation = new W.Indentation());

        /// <summary>
        /// Adds text at the end as a new run, which becomes the current run; "\t" gives a tab and
        /// "\n" a line break. Null or empty text adds nothing and leaves no current run.
        /// </summary>
        public Paragraph Append(string text)
        {
            _runs = new List<W.Run>();
            var run = Ooxml.MakeRun(text);
            if (run != null)
            {
                Xml.AppendChild(run);
                _runs.Add(run);
            }
            return this;
        }

        /// <summary>Adds the picture at the end as a new run, which becomes the current run.</summary>
        public Paragraph AppendPicture(Picture picture)
        {
            var run = new W.Run(picture.ToDrawing(RelationshipIdOf(picture.Image.Part), Document.NextDrawingId()));
            Xml.AppendChild(run);
            _runs = new List<W.Run> { run };
            return this;
        }

        /// <summary>Adds text at the end with the given formatting; the current runs stay as they are.</summary>
        public void InsertText(string value, bool trackChanges = false, Formatting formatting = null)
        {
            var run = Ooxml.MakeRun(value);
            if (run == null)
            {
                return;
            }
            if (formatting != null)
            {
                var properties = new W.RunProperties();
                formatting.ApplyTo(properties);
                run.PrependChild(properties);
            }
            Xml.AppendChild(run);
        }

        public Paragraph Bold()
        {
            return Format(() => new W.Bold());
        }

        public Paragraph Italic()
        {
            return Format(() => new W.Italic());
        }

        public Paragraph Color(Color color)
        {
            return Format(() => new W.Color { Val = Ooxml.Hex(color) });
        }

        /// <summary>Font size in points, a multiple of 0.5 from 1 to 1638.</summary>
        public Paragraph FontSize(double fontSize)
        {
            double halfPoints = fontSize * 2;
            if (halfPoints < 2 || halfPoints > 3276 || halfPoints != Math.Floor(halfPoints))
            {
                throw new ArgumentException("The font size must be a multiple of 0.5 from 1 to 1638.", nameof(fontSize));
            }
            string size = ((int)halfPoints).ToString();
            Format(() => new W.FontSize { Val = size });
            return Format(() => new W.FontSizeComplexScript { Val = size });
        }

        public Paragraph Font(FontFamily fontFamily)
        {
            string name = fontFamily.Name;
            return Format(() => new W.RunFonts { Ascii = name, HighAnsi = name, ComplexScript = name, EastAsia = name });
        }

        public Paragraph UnderlineStyle(UnderlineStyle underlineStyle)
        {
            return Format(() => new W.Underline { Val = W.UnderlineValues.Single });
        }

        /// <summary>Inserts a new paragraph holding text ("\n" a break, "\t" a tab) before this one.</summary>
        public Paragraph InsertParagraphBeforeSelf(string text, bool trackChanges = false)
        {
            var paragraph = new W.Paragraph();
            var run = Ooxml.MakeRun(text);
            if (run != null)
            {
                paragraph.AppendChild(run);
            }
            Xml.InsertBeforeSelf(paragraph);
            return new Paragraph(Document, Part, paragraph);
        }

        public void InsertPageBreakBeforeSelf()
        {
            Xml.InsertBeforeSelf(PageBreak());
        }

        public void InsertPageBreakAfterSelf()
        {
            Xml.InsertAfterSelf(PageBreak());
        }

        /// <summary>Puts the table (from DocX.AddTable) before this paragraph and returns it.</summary>
        public Table InsertTableBeforeSelf(Table table)
        {
            Xml.InsertBeforeSelf(table.Xml);
            return table;
        }

        /// <summary>Puts the table (from DocX.AddTable) after this paragraph and returns it.</summary>
        public Table InsertTableAfterSelf(Table table)
        {
            Xml.InsertAfterSelf(table.Xml);
            return table;
        }

        public void Remove(bool trackChanges)
        {
            Xml.Remove();
        }

        /// <summary>The bookmarks that start in this paragraph.</summary>
        public IEnumerable<Bookmark> GetBookmarks()
        {
            return Xml.Descendants<W.BookmarkStart>().Select(b => new Bookmark(b.Name?.Value, this)).ToList();
        }

        /// <summary>Inserts text, as a new run, just after the start of the named bookmark.</summary>
        public void InsertAtBookmark(string toInsert, string bookmarkName)
        {
            var start = Xml.Descendants<W.BookmarkStart>().FirstOrDefault(b => b.Name?.Value == bookmarkName);
            var run = Ooxml.MakeRun(toInsert);
            if (start != null && run != null)
            {
                start.InsertAfterSelf(run);
            }
        }

        internal void SetStyle(string styleId)
        {
            Properties.ParagraphStyleId = new W.ParagraphStyleId { Val = styleId };
        }

        private static W.Paragraph PageBreak()
        {
            return new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page }));
        }

        /// <summary>Applies a run property to the current runs, or to the paragraph mark when there are none.</summary>
        private Paragraph Format(Func<OpenXmlElement> makeProperty)
        {
            if (_runs.Count == 0)
            {
                var mark = Properties.ParagraphMarkRunProperties
                    ?? (Properties.ParagraphMarkRunProperties = new W.ParagraphMarkRunProperties());
                Ooxml.SetRunProperty(mark, makeProperty());
            }
            foreach (var run in _runs)
            {
                var properties = run.RunProperties ?? (run.RunProperties = new W.RunProperties());
                Ooxml.SetRunProperty(properties, makeProperty());
            }
            return this;
        }

        /// <summary>The id under which this paragraph's part refers to the image part, added when missing.</summary>
        private string RelationshipIdOf(ImagePart imagePart)
        {
            return Part.Parts.Where(p => p.OpenXmlPart == imagePart).Select(p => p.RelationshipId).FirstOrDefault()
                ?? Part.CreateRelationshipToPart(imagePart);
        }
    }

    /// <summary>Heading styles for paragraphs.</summary>
    public static class ExtensionsHeadings
    {
        /// <summary>Gives the paragraph the heading style (its localised id when the template has one).</summary>
        public static Paragraph Heading(this Paragraph paragraph, HeadingType headingType)
        {
            paragraph.SetStyle(paragraph.Document.HeadingStyleId(headingType));
            return paragraph;
        }
    }
}
