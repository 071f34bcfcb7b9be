// Stand-in for Novacode DocX 1.0.0.x, written on DocumentFormat.OpenXml: only the members PelnoDor's report generators call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>
    /// A .docx loaded into memory: edits never touch the file it came from, only SaveAs writes.
    /// </summary>
    public class DocX : IDisposable
    {
        private const string DefaultTableStyleId = "TableGrid";

        private readonly MemoryStream _stream;
        private readonly WordprocessingDocument _package;
        private int _lastDrawingId = -1;
        private int _bulletAbstractNumId = -1;

        private DocX(MemoryStream stream)
        {
            _stream = stream;
            _package = WordprocessingDocument.Open(stream, true);
        }

        internal MainDocumentPart MainPart => _package.MainDocumentPart;

        private W.Body Body => MainPart.Document.Body;

        /// <summary>Every paragraph of the body, those in tables included, as a new list each call.</summary>
        public List<Paragraph> Paragraphs => Ooxml.TopParagraphs(Body).Select(p => new Paragraph(this, MainPart, p)).ToList();

        /// <summary>The headers of the document's last section; a field is null where there is none.</summary>
        public Headers Headers => new Headers
        {
            first = FindHeader(W.HeaderFooterValues.First),
            odd = FindHeader(W.HeaderFooterValues.Default),
            even = FindHeader(W.HeaderFooterValues.Even),
        };

        /// <summary>Page width in points.</summary>
        public float PageWidth
        {
            get => PageSize.Width.Value / 20f;
            set => PageSize.Width = (uint)Math.Round(value * 20);
        }

        /// <summary>Page height in points.</summary>
        public float PageHeight
        {
            set => PageSize.Height = (uint)Math.Round(value * 20);
        }

        /// <summary>Top page margin in points.</summary>
        public float MarginTop
        {
            set => PageMargin.Top = (int)Math.Round(value * 20);
        }

        /// <summary>Bottom page margin in points.</summary>
        public float MarginBottom
        {
            set => PageMargin.Bottom = (int)Math.Round(value * 20);
        }

        /// <summary>Left page margin in points.</summary>
        public float MarginLeft
        {
            set => PageMargin.Left = (uint)Math.Round(value * 20);
        }

        /// <summary>Right page margin in points.</summary>
        public float MarginRight
        {
            set => PageMargin.Right = (uint)Math.Round(value * 20);
        }

        /// <summary>The body's own (last) section properties, created when missing.</summary>
        private W.SectionProperties Section
        {
            get
            {
                var section = Body.Elements<W.SectionProperties>().LastOrDefault();
                if (section == null)
                {
                    section = Body.AppendChild(new W.SectionProperties());
                }
                return section;
            }
        }

        private W.PageSize PageSize
        {
            get
            {
                var section = Section;
                return section.GetFirstChild<W.PageSize>()
                    ?? section.AppendChild(new W.PageSize { Width = 11906U, Height = 16838U });
            }
        }

        private W.PageMargin PageMargin
        {
            get
            {
                var section = Section;
                return section.GetFirstChild<W.PageMargin>()
                    ?? section.AppendChild(new W.PageMargin
                    {
                        Top = 1417, Bottom = 1134, Left = 1134U, Right = 1134U, Header = 708U, Footer = 708U, Gutter = 0U,
                    });
            }
        }

        /// <summary>Width between the page margins, in twentieths of a point.</summary>
        internal double TextWidth
        {
            get
            {
                var section = Body.Elements<W.SectionProperties>().LastOrDefault();
                var size = section?.GetFirstChild<W.PageSize>();
                var margin = section?.GetFirstChild<W.PageMargin>();
                if (size?.Width == null || margin?.Left == null || margin.Right == null)
                {
                    return 9638;
                }
                return Math.Max(1440, (double)size.Width.Value - margin.Left.Value - margin.Right.Value);
            }
        }

        /// <summary>Loads a copy of the file into memory.</summary>
        public static DocX Load(string path)
        {
            var stream = new MemoryStream();
            using (var file = File.OpenRead(path))
            {
                file.CopyTo(stream);
            }
            stream.Position = 0;
            return new DocX(stream);
        }

        /// <summary>Removes the editing restriction (w:documentProtection) from the settings.</summary>
        public void RemoveProtection()
        {
            MainPart.DocumentSettingsPart?.Settings?.GetFirstChild<W.DocumentProtection>()?.Remove();
        }

        /// <summary>
        /// Replaces every occurrence of searchValue, a literal matched case-sensitively unless options
        /// say otherwise, even where it runs over several runs; the text put in takes the formatting of
        /// the run where the match starts. Looks in the headers, then the body (tables included), then
        /// the footers. Only the literal, unformatted form is stood in for.
        /// </summary>
        public void ReplaceText(string searchValue, string newValue, bool trackChanges = false, RegexOptions options = RegexOptions.None,
            Formatting newFormatting = null, Formatting matchFormatting = null, MatchFormattingOptions fo = MatchFormattingOptions.SubsetMatch,
            bool escapeRegEx = true, bool useRegExSubstitutions = false)
        {
            if (string.IsNullOrEmpty(searchValue))
            {
                throw new ArgumentException("The text to search for must not be empty.", nameof(searchValue));
            }
            if (newValue == null)
            {
                throw new ArgumentNullException(nameof(newValue));
            }
            if (!escapeRegEx || useRegExSubstitutions || newFormatting != null || matchFormatting != null)
            {
                throw new NotSupportedException("Only the literal replacement without formatting is stood in for.");
            }

            var regex = new Regex(Regex.Escape(searchValue), options);
            int insertedLength = Ooxml.MakeContent(newValue).Sum(e => Ooxml.AtomText(e).Length);
            var roots = MainPart.HeaderParts.Select(h => (OpenXmlElement)h.Header)
                .Concat(new OpenXmlElement[] { Body })
                .Concat(MainPart.FooterParts.Select(f => (OpenXmlElement)f.Footer));
            foreach (var root in roots.ToList())
            {
                foreach (var paragraph in root.Descendants<W.Paragraph>().ToList())
                {
                    ReplaceInParagraph(paragraph, regex, newValue, insertedLength);
                }
            }
        }

        /// <summary>A new table, not yet in the document, with one empty paragraph in each cell.</summary>
        public Table AddTable(int rowCount, int columnCount)
        {
            int width = (int)(TextWidth / columnCount);
            var grid = new W.TableGrid();
            for (int c = 0; c < columnCount; c++)
            {
                grid.AppendChild(new W.GridColumn { Width = width.ToString() });
            }

            var table = new W.Table(
                new W.TableProperties(
                    new W.TableStyle { Val = TableStyleId(TableDesign.TableGrid) },
                    new W.TableWidth { Width = "0", Type = W.TableWidthUnitValues.Auto },
                    new W.TableLook { Val = "04A0" }),
                grid);
            for (int r = 0; r < rowCount; r++)
            {
                var row = table.AppendChild(new W.TableRow());
                for (int c = 0; c < columnCount; c++)
                {
                    row.AppendChild(new W.TableCell(
                        new W.TableCellProperties(new W.TableCellWidth { Width = width.ToString(), Type = W.TableWidthUnitValues.Dxa }),
                        new W.Paragraph()));
                }
            }
            return new Table(this, table);
        }

        /// <summary>Adds a PNG, JPEG, GIF or BMP image, read from the stream's position to its end.</summary>
        public Image AddImage(Stream stream)
        {
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                Image.ReadHeader(data.ToArray(), out string contentType, out int width, out int height);
                var part = MainPart.AddImagePart(contentType);
                data.Position = 0;
                part.FeedData(data);
                return new Image(part, width, height);
            }
        }

        /// <summary>A new empty paragraph at the end of the body (before its section properties).</summary>
        public Paragraph InsertParagraph()
        {
            var paragraph = new W.Paragraph();
            var section = Body.LastChild as W.SectionProperties;
            if (section != null)
            {
                section.InsertBeforeSelf(paragraph);
            }
            else
            {
                Body.AppendChild(paragraph);
            }
            return new Paragraph(this, MainPart, paragraph);
        }

        /// <summary>A new bulleted list, not yet in the document; listText, unless null, is its first item.</summary>
        public List AddList(string listText, int level, ListItemType listType)
        {
            var list = new List(NewBulletNumbering(), level);
            if (listText != null)
            {
                AddListItem(list, listText);
            }
            return list;
        }

        /// <summary>Adds an item, at the list's level, to the end of the list.</summary>
        public List AddListItem(List list, string listText)
        {
            var paragraph = new W.Paragraph(
                new W.ParagraphProperties(
                    new W.NumberingProperties(
                        new W.NumberingLevelReference { Val = list.Level },
                        new W.NumberingId { Val = list.NumberingId })));
            var run = Ooxml.MakeRun(listText);
            if (run != null)
            {
                paragraph.AppendChild(run);
            }
            list.Items.Add(new Paragraph(this, MainPart, paragraph));
            return list;
        }

        /// <summary>Writes the document, as it is now, to path.</summary>
        public void SaveAs(string path)
        {
            using (_package.Clone(path))
            {
            }
        }

        public void Dispose()
        {
            _package.Dispose();
            _stream.Dispose();
        }

        /// <summary>
        /// The id of the style named "Table Grid" (its id differs in localised templates), added as
        /// "TableGrid" when the document has none.
        /// </summary>
        internal string TableStyleId(TableDesign design)
        {
            var stylesPart = MainPart.StyleDefinitionsPart ?? MainPart.AddNewPart<StyleDefinitionsPart>();
            if (stylesPart.Styles == null)
            {
                stylesPart.Styles = new W.Styles();
            }

            var styles = stylesPart.Styles;
            var existing = styles.Elements<W.Style>().FirstOrDefault(s =>
                string.Equals(s.StyleName?.Val?.Value, "Table Grid", StringComparison.OrdinalIgnoreCase)
                || s.StyleId?.Value == DefaultTableStyleId);
            if (existing != null)
            {
                return existing.StyleId.Value;
            }

            styles.AppendChild(new W.Style(
                "<w:style xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" w:type=\"table\" w:styleId=\"TableGrid\">"
                + "<w:name w:val=\"Table Grid\"/><w:uiPriority w:val=\"39\"/>"
                + "<w:pPr><w:spacing w:after=\"0\" w:line=\"240\" w:lineRule=\"auto\"/></w:pPr>"
                + "<w:tblPr><w:tblBorders>"
                + "<w:top w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>"
                + "<w:left w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>"
                + "<w:bottom w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>"
                + "<w:right w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>"
                + "<w:insideH w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>"
                + "<w:insideV w:val=\"single\" w:sz=\"4\" w:space=\"0\" w:color=\"auto\"/>"
                + "</w:tblBorders><w:tblCellMar>"
                + "<w:left w:w=\"108\" w:type=\"dxa\"/><w:right w:w=\"108\" w:type=\"dxa\"/>"
                + "</w:tblCellMar></w:tblPr></w:style>"));
            return DefaultTableStyleId;
        }

        /// <summary>
        /// The id of the paragraph style for a heading: the style named e.g. "heading 6" (its id
        /// differs in localised templates), else the English id "Heading6".
        /// </summary>
        internal string HeadingStyleId(HeadingType headingType)
        {
            string id = headingType.ToString();
            string name = "heading " + id.Substring("Heading".Length);
            var style = MainPart.StyleDefinitionsPart?.Styles?.Elements<W.Style>().FirstOrDefault(s =>
                string.Equals(s.StyleName?.Val?.Value, name, StringComparison.OrdinalIgnoreCase));
            return style?.StyleId?.Value ?? id;
        }

        /// <summary>A drawing id (wp:docPr/@id) not yet used anywhere in the document.</summary>
        internal int NextDrawingId()
        {
            if (_lastDrawingId < 0)
            {
                var roots = new OpenXmlElement[] { MainPart.Document }
                    .Concat(MainPart.HeaderParts.Select(h => (OpenXmlElement)h.Header))
                    .Concat(MainPart.FooterParts.Select(f => (OpenXmlElement)f.Footer));
                _lastDrawingId = roots
                    .SelectMany(r => r.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>())
                    .Select(d => (int)(d.Id?.Value ?? 0))
                    .DefaultIfEmpty(0)
                    .Max();
            }
            return ++_lastDrawingId;
        }

        private Header FindHeader(W.HeaderFooterValues type)
        {
            var reference = Body.Elements<W.SectionProperties>().LastOrDefault()?
                .Elements<W.HeaderReference>()
                .FirstOrDefault(h => (h.Type?.Value ?? W.HeaderFooterValues.Default) == type);
            if (reference?.Id?.Value == null)
            {
                return null;
            }
            return MainPart.GetPartById(reference.Id.Value) is HeaderPart part ? new Header(this, part) : null;
        }

        /// <summary>
        /// A new numbering instance (w:num) of a bullet list definition shared by all lists of this
        /// document, both created in the numbering part as needed.
        /// </summary>
        private int NewBulletNumbering()
        {
            var numberingPart = MainPart.NumberingDefinitionsPart ?? MainPart.AddNewPart<NumberingDefinitionsPart>();
            if (numberingPart.Numbering == null)
            {
                numberingPart.Numbering = new W.Numbering();
            }

            var numbering = numberingPart.Numbering;
            if (_bulletAbstractNumId < 0)
            {
                _bulletAbstractNumId = numbering.Elements<W.AbstractNum>()
                    .Select(a => a.AbstractNumberId?.Value ?? 0).DefaultIfEmpty(-1).Max() + 1;
                var abstractNum = new W.AbstractNum(new W.MultiLevelType { Val = W.MultiLevelValues.HybridMultilevel })
                {
                    AbstractNumberId = _bulletAbstractNumId,
                };
                for (int level = 0; level < 9; level++)
                {
                    abstractNum.AppendChild(new W.Level(
                        new W.StartNumberingValue { Val = 1 },
                        new W.NumberingFormat { Val = W.NumberFormatValues.Bullet },
                        new W.LevelText { Val = "\u2022" },
                        new W.LevelJustification { Val = W.LevelJustificationValues.Left },
                        new W.PreviousParagraphProperties(
                            new W.Indentation { Left = (720 * (level + 1)).ToString(), Hanging = "360" }))
                    {
                        LevelIndex = level,
                    });
                }

                var lastAbstract = numbering.Elements<W.AbstractNum>().LastOrDefault();
                var firstInstance = numbering.GetFirstChild<W.NumberingInstance>();
                if (lastAbstract != null)
                {
                    lastAbstract.InsertAfterSelf(abstractNum);
                }
                else if (firstInstance != null)
                {
                    firstInstance.InsertBeforeSelf(abstractNum);
                }
                else
                {
                    numbering.AppendChild(abstractNum);
                }
            }

            int numId = numbering.Elements<W.NumberingInstance>()
                .Select(n => n.NumberID?.Value ?? 0).DefaultIfEmpty(0).Max() + 1;
            var instance = new W.NumberingInstance(new W.AbstractNumId { Val = _bulletAbstractNumId }) { NumberID = numId };
            var after = (OpenXmlElement)numbering.Elements<W.NumberingInstance>().LastOrDefault()
                ?? numbering.Elements<W.AbstractNum>().Last();
            after.InsertAfterSelf(instance);
            return numId;
        }

        /// <summary>
        /// Replaces each match in the paragraph's own text, working on its w:t, w:tab and w:br;
        /// insertedLength is the length newValue has once in the text ("\r\n" counts one).
        /// </summary>
        private static void ReplaceInParagraph(W.Paragraph paragraph, Regex regex, string newValue, int insertedLength)
        {
            int start = 0;
            while (true)
            {
                var atoms = Ooxml.TextAtoms(paragraph).ToList();
                if (atoms.Count == 0)
                {
                    return;
                }

                var texts = atoms.Select(Ooxml.AtomText).ToList();
                string all = string.Concat(texts);
                if (start > all.Length)
                {
                    return;
                }
                var match = regex.Match(all, start);
                if (!match.Success || match.Length == 0)
                {
                    return;
                }

                ReplaceRange(atoms, texts, match.Index, match.Index + match.Length, newValue);
                start = match.Index + insertedLength;
            }
        }

        /// <summary>
        /// Puts value in place of the characters [from, to) of the atoms' joined text. The value goes
        /// into the run of the atom where the range starts.
        /// </summary>
        private static void ReplaceRange(List<OpenXmlElement> atoms, List<string> texts, int from, int to, string value)
        {
            var content = Ooxml.MakeContent(value);
            int offset = 0;
            bool placed = false;
            var toRemove = new List<OpenXmlElement>();
            for (int i = 0; i < atoms.Count && offset < to; i++)
            {
                var atom = atoms[i];
                int length = texts[i].Length;
                int atomStart = offset;
                offset += length;
                if (offset <= from)
                {
                    continue;
                }

                int cutFrom = Math.Max(from, atomStart) - atomStart;
                int cutTo = Math.Min(to, offset) - atomStart;
                if (atom is W.Text text)
                {
                    string kept = texts[i].Substring(0, cutFrom);
                    string rest = texts[i].Substring(cutTo);
                    text.Text = kept;
                    text.Space = SpaceProcessingModeValues.Preserve;
                    OpenXmlElement last = text;
                    if (!placed)
                    {
                        foreach (var element in content)
                        {
                            last = last.InsertAfterSelf(element);
                        }
                        placed = true;
                    }
                    if (rest.Length > 0)
                    {
                        if (kept.Length == 0 && last == text)
                        {
                            text.Text = rest;
                        }
                        else
                        {
                            last.InsertAfterSelf(new W.Text(rest) { Space = SpaceProcessingModeValues.Preserve });
                        }
                    }
                    if (text.Text.Length == 0)
                    {
                        toRemove.Add(text);
                    }
                }
                else
                {
                    if (!placed)
                    {
                        foreach (var element in content)
                        {
                            atom.InsertBeforeSelf(element);
                        }
                        placed = true;
                    }
                    toRemove.Add(atom);
                }
            }

            foreach (var element in toRemove)
            {
                element.Remove();
            }
        }
    }
}
