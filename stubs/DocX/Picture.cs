// Stand-in for Novacode DocX 1.0.0.x, written on DocumentFormat.OpenXml: only the members PelnoDor's report generators call.
using System;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>An image stored in the document (an image part of the main document part).</summary>
    public class Image
    {
        internal Image(ImagePart part, int width, int height)
        {
            Part = part;
            Width = width;
            Height = height;
        }

        internal ImagePart Part { get; }

        /// <summary>Width in pixels, as stored in the image.</summary>
        internal int Width { get; }

        /// <summary>Height in pixels, as stored in the image.</summary>
        internal int Height { get; }

        /// <summary>A picture of the image at its natural size, one pixel to the pixel.</summary>
        public Picture CreatePicture()
        {
            return new Picture(this);
        }

        /// <summary>Reads the content type and the pixel size from the header of a PNG, JPEG, GIF or BMP.</summary>
        internal static void ReadHeader(byte[] data, out string contentType, out int width, out int height)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                contentType = "image/png";
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return;
            }
            if (data.Length >= 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                contentType = "image/gif";
                width = data[6] | data[7] << 8;
                height = data[8] | data[9] << 8;
                return;
            }
            if (data.Length >= 26 && data[0] == 'B' && data[1] == 'M')
            {
                contentType = "image/bmp";
                width = Math.Abs(BitConverter.ToInt32(data, 18));
                height = Math.Abs(BitConverter.ToInt32(data, 22));
                return;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                contentType = "image/jpeg";
                int i = 2;
                while (i + 3 < data.Length)
                {
                    if (data[i] != 0xFF)
                    {
                        break;
                    }
                    byte marker = data[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    {
                        i += 2;
                        continue;
                    }
                    int length = BigEndian(data, i + 2, 2);
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (startOfFrame && i + 8 < data.Length)
                    {
                        height = BigEndian(data, i + 5, 2);
                        width = BigEndian(data, i + 7, 2);
                        return;
                    }
                    i += 2 + length;
                }
            }
            throw new NotSupportedException("Only PNG, JPEG, GIF and BMP images with a readable size are supported.");
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = value << 8 | data[offset + i];
            }
            return value;
        }
    }

    /// <summary>A sized, possibly rotated, use of an image, to append to a paragraph.</summary>
    public class Picture
    {
        private const long EmuPerPixel = 9525;

        internal Picture(Image image)
        {
            Image = image;
            Width = image.Width;
            Height = image.Height;
        }

        internal Image Image { get; }

        /// <summary>Width in pixels; the image's own width until set.</summary>
        public int Width { get; set; }

        /// <summary>Height in pixels; the image's own height until set.</summary>
        public int Height { get; set; }

        /// <summary>Clockwise rotation in degrees.</summary>
        public uint Rotation { get; set; }

        /// <summary>The inline drawing showing the image, referred to by relationshipId, with drawing id id.</summary>
        internal W.Drawing ToDrawing(string relationshipId, int id)
        {
            long cx = Width * EmuPerPixel;
            long cy = Height * EmuPerPixel;
            string rotation = Rotation % 360 == 0 ? string.Empty : $" rot=\"{Rotation % 360 * 60000}\"";
            return new W.Drawing(
                "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\""
                + " xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\""
                + " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\""
                + " xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\""
                + " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                + "<wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\">"
                + $"<wp:extent cx=\"{cx}\" cy=\"{cy}\"/>"
                + "<wp:effectExtent l=\"0\" t=\"0\" r=\"0\" b=\"0\"/>"
                + $"<wp:docPr id=\"{id}\" name=\"Picture {id}\"/>"
                + "<wp:cNvGraphicFramePr><a:graphicFrameLocks noChangeAspect=\"1\"/></wp:cNvGraphicFramePr>"
                + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\">"
                + $"<pic:pic><pic:nvPicPr><pic:cNvPr id=\"{id}\" name=\"Picture {id}\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + $"<pic:blipFill><a:blip r:embed=\"{relationshipId}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
                + $"<pic:spPr><a:xfrm{rotation}><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{cx}\" cy=\"{cy}\"/></a:xfrm>"
                + "<a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr></pic:pic>"
                + "</a:graphicData></a:graphic></wp:inline></w:drawing>");
        }
    }
}
