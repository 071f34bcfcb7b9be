// Stand-in for Novacode DocX 1.0.0.x, written on DocumentFormat.OpenXml: only the members PelnoDor's report generators call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>Helpers on the WordprocessingML tree shared by the wrapper classes.</summary>
    internal static class Ooxml
    {
        private const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        // Schema order of the children of w:rPr (and of the paragraph mark's w:pPr/w:rPr).
        private static readonly string[] RunPropertyOrder =
        {
            "ins", "del", "moveFrom", "moveTo", "rStyle", "rFonts", "b", "bCs", "i", "iCs", "caps", "smallCaps",
            "strike", "dstrike", "outline", "shadow", "emboss", "imprint", "noProof", "snapToGrid", "vanish",
            "webHidden", "color", "spacing", "w", "kern", "position", "sz", "szCs", "highlight", "u", "effect",
            "bdr", "shd", "fitText", "vertAlign", "rtl", "cs", "em", "lang", "eastAsianLayout", "specVanish",
            "oMath", "rPrChange",
        };

        /// <summary>
        /// Turns text into run content: "\t" becomes w:tab, "\n", "\r" and "\r\n" each become one w:br,
        /// the rest w:t with spaces preserved.
        /// </summary>
        internal static List<OpenXmlElement> MakeContent(string text)
        {
            var content = new List<OpenXmlElement>();
            var pending = new StringBuilder();
            void Flush()
            {
                if (pending.Length > 0)
                {
                    content.Add(new W.Text(pending.ToString()) { Space = SpaceProcessingModeValues.Preserve });
                    pending.Clear();
                }
            }

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\t')
                {
                    Flush();
                    content.Add(new W.TabChar());
                }
                else if (c == '\n' || c == '\r')
                {
                    Flush();
                    content.Add(new W.Break());
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                }
                else
                {
                    pending.Append(c);
                }
            }
            Flush();
            return content;
        }

        /// <summary>A run holding the given text, or null for null or empty text.</summary>
        internal static W.Run MakeRun(string text)
        {
            return string.IsNullOrEmpty(text) ? null : new W.Run(MakeContent(text));
        }

        /// <summary>
        /// The w:t, w:tab and w:br elements that belong to the paragraph itself, in document order
        /// (text of paragraphs nested in it, as in text boxes, is left out).
        /// </summary>
        internal static IEnumerable<OpenXmlElement> TextAtoms(OpenXmlElement element)
        {
            foreach (var child in element.ChildElements)
            {
                if (child is W.Text || child is W.TabChar || child is W.Break)
                {
                    yield return child;
                }
                else if (!(child is W.Paragraph) && child.HasChildren)
                {
                    foreach (var atom in TextAtoms(child))
                    {
                        yield return atom;
                    }
                }
            }
        }

        /// <summary>The text an atom stands for: w:tab as "\t", w:br as "\n".</summary>
        internal static string AtomText(OpenXmlElement atom)
        {
            return atom is W.Text text ? text.Text : atom is W.TabChar ? "\t" : "\n";
        }

        /// <summary>The paragraphs under root in document order, not descending into a paragraph.</summary>
        internal static IEnumerable<W.Paragraph> TopParagraphs(OpenXmlElement root)
        {
            foreach (var child in root.ChildElements)
            {
                if (child is W.Paragraph paragraph)
                {
                    yield return paragraph;
                }
                else if (child.HasChildren)
                {
                    foreach (var nested in TopParagraphs(child))
                    {
                        yield return nested;
                    }
                }
            }
        }

        /// <summary>Sets a run property, replacing one of the same name and keeping the schema order.</summary>
        internal static void SetRunProperty(OpenXmlCompositeElement properties, OpenXmlElement value)
        {
            foreach (var old in properties.ChildElements.Where(e => e.LocalName == value.LocalName && e.NamespaceUri == value.NamespaceUri).ToList())
            {
                old.Remove();
            }

            int rank = Rank(value);
            var next = properties.ChildElements.FirstOrDefault(e => Rank(e) > rank);
            if (next != null)
            {
                next.InsertBeforeSelf(value);
            }
            else
            {
                properties.AppendChild(value);
            }
        }

        private static int Rank(OpenXmlElement element)
        {
            int index = element.NamespaceUri == WordNamespace ? Array.IndexOf(RunPropertyOrder, element.LocalName) : -1;
            return index < 0 ? RunPropertyOrder.Length : index;
        }

        /// <summary>RRGGBB hex of a colour; the alpha channel is dropped (Transparent gives white).</summary>
        internal static string Hex(Color color)
        {
            return $"{color.R:X2}{color.G:X2}{color.B:X2}";
        }
    }
}
