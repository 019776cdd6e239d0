// Stand-in for the exam cloud servers: the file formats they read and write (multipart bodies, the
// entries of an uploaded zip, barcode sheets as multi-page TIFF, answer cards as PDF, papers as Word
// documents). All computed from their inputs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace StubServer
{
    internal class Part { public string Name, FileName; public byte[] Data; public string Text => Encoding.UTF8.GetString(Data); }

    internal static class Formats
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>Splits a multipart/form-data body into its parts, in order.</summary>
        public static List<Part> Multipart(string contentType, byte[] body)
        {
            var parts = new List<Part>();
            var bm = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!bm.Success) return parts;
            string text = Latin1.GetString(body); // one char per byte, so indexes are byte offsets
            string delim = "--" + bm.Groups[1].Value;
            int pos = text.IndexOf(delim, StringComparison.Ordinal);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (text.Length >= start + 2 && text.Substring(start, 2) == "--") break;
                int headEnd = text.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
                int next = text.IndexOf("\r\n" + delim, headEnd, StringComparison.Ordinal);
                if (headEnd < 0 || next < 0) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                // Only the name and filename parameters are read from a part's headers; the part's
                // own Content-Type and any encoded filename* parameter are ignored, and the data
                // stays raw bytes.
                var name = Regex.Match(head, "(?:^|;)\\s*name=\"?([^\";\\r\\n]*)\"?", RegexOptions.Multiline);
                var file = Regex.Match(head, "filename=\"?([^\";\\r\\n]*)\"?");
                var data = new byte[next - headEnd - 4];
                Array.Copy(body, headEnd + 4, data, 0, data.Length);
                parts.Add(new Part { Name = name.Groups[1].Value, FileName = file.Success ? file.Groups[1].Value : null, Data = data });
                pos = next + 2;
            }
            return parts;
        }

        /// <summary>The entry names of a zip, read from its central directory.</summary>
        public static List<string> ZipEntries(byte[] zip)
        {
            var names = new List<string>();
            int eocd = -1;
            // Only the classic end-of-central-directory record is read, with its 16-bit count and
            // 32-bit offset; no ZIP64 record is looked for, and names are decoded as UTF-8
            // whatever their flags say.
            for (int i = zip.Length - 22; i >= 0 && i >= zip.Length - 22 - 65535; i--)
                if (BitConverter.ToUInt32(zip, i) == 0x06054b50) { eocd = i; break; }
            if (eocd < 0) return names;
            int count = BitConverter.ToUInt16(zip, eocd + 10);
            int p = (int)BitConverter.ToUInt32(zip, eocd + 16);
            for (int n = 0; n < count && p + 46 <= zip.Length && BitConverter.ToUInt32(zip, p) == 0x02014b50; n++)
            {
                int nameLen = BitConverter.ToUInt16(zip, p + 28), extra = BitConverter.ToUInt16(zip, p + 30), comment = BitConverter.ToUInt16(zip, p + 32);
                names.Add(Encoding.UTF8.GetString(zip, p + 46, nameLen));
                p += 46 + nameLen + extra + comment;
            }
            return names;
        }

        // Code 39: 9 elements a character (bar, space, ...), '1' = wide.
        private static readonly Dictionary<char, string> Code39 = new Dictionary<char, string>
        {
            ['0'] = "000110100", ['1'] = "100100001", ['2'] = "001100001", ['3'] = "101100000", ['4'] = "000110001",
            ['5'] = "100110000", ['6'] = "001110000", ['7'] = "000100101", ['8'] = "100100100", ['9'] = "001100100",
            ['*'] = "010010100",
        };

        /// <summary>One label of a barcode sheet: a Code 39 barcode of the code and the caption lines under it.</summary>
        public static Bitmap BarcodeLabel(string code, params string[] caption)
        {
            const int narrow = 3, wide = 8, height = 110;
            var bmp = new Bitmap(640, 200);
            bmp.SetResolution(300, 300);
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 7))
            {
                g.Clear(Color.White);
                // Only digits and the asterisk have patterns, so any other character is dropped
                // from the bars, while the full code still prints as the first caption line.
                string s = "*" + new string(code.Where(Code39.ContainsKey).ToArray()) + "*";
                int total = s.Sum(ch => Code39[ch].Sum(e => e == '1' ? wide : narrow) + narrow);
                int x = (bmp.Width - total) / 2;
                foreach (char ch in s)
                {
                    string pattern = Code39[ch];
                    for (int i = 0; i < 9; i++)
                    {
                        int w = pattern[i] == '1' ? wide : narrow;
                        if (i % 2 == 0) g.FillRectangle(Brushes.Black, x, 20, w, height);
                        x += w;
                    }
                    x += narrow;
                }
                float y = 20 + height + 8;
                foreach (var line in new[] { code }.Concat(caption))
                {
                    g.DrawString(line, font, Brushes.Black, 30, y);
                    y += font.GetHeight(g) + 2;
                }
            }
            return bmp;
        }

        /// <summary>A multi-page TIFF (8-bit grey, uncompressed) of the given pages, with their resolution.</summary>
        public static byte[] Tiff(IList<Bitmap> pages)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            long nextIfdLink = ms.Position;
            w.Write(0u);
            foreach (var page in pages)
            {
                byte[] grey = Grey(page);
                uint stripAt = (uint)ms.Position;
                w.Write(grey);
                if (ms.Position % 2 == 1) w.Write((byte)0);
                uint resAt = (uint)ms.Position;
                w.Write((uint)Math.Round(page.HorizontalResolution)); w.Write(1u);
                w.Write((uint)Math.Round(page.VerticalResolution)); w.Write(1u);
                uint ifdAt = (uint)ms.Position;
                // The link left at zero by the header or the previous IFD now points at this IFD,
                // so pages chain in order and the last link stays 0.
                ms.Position = nextIfdLink; w.Write(ifdAt); ms.Position = ifdAt;
                // Each page is one uncompressed 8-bit BlackIsZero strip (RowsPerStrip equals the
                // height), with resolution in inches.
                var entries = new (ushort tag, ushort type, uint value)[]
                {
                    (256, 4, (uint)page.Width), (257, 4, (uint)page.Height), (258, 3, 8), (259, 3, 1), (262, 3, 1),
                    (273, 4, stripAt), (277, 3, 1), (278, 4, (uint)page.Height), (279, 4, (uint)grey.Length),
                    (282, 5, resAt), (283, 5, resAt + 8), (296, 3, 2),
                };
                w.Write((ushort)entries.Length);
                foreach (var e in entries) { w.Write(e.tag); w.Write(e.type); w.Write(1u); w.Write(e.value); }
                nextIfdLink = ms.Position;
                w.Write(0u);
            }
            return ms.ToArray();
        }

        private static byte[] Grey(Bitmap bmp)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var argb = new byte[data.Stride * bmp.Height];
            Marshal.Copy(data.Scan0, argb, 0, argb.Length);
            bmp.UnlockBits(data);
            var grey = new byte[bmp.Width * bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                {
                    int i = y * data.Stride + x * 4;
                    grey[y * bmp.Width + x] = (byte)((argb[i] * 114 + argb[i + 1] * 587 + argb[i + 2] * 299) / 1000);
                }
            return grey;
        }

        /// <summary>A one-page A4 PDF holding the text lines and the rectangles (points, origin top left).</summary>
        public static byte[] Pdf(IEnumerable<string> lines, IEnumerable<RectangleF> boxes)
        {
            var content = new StringBuilder("BT /F1 12 Tf 50 800 Td 16 TL\n");
            foreach (var l in lines) content.Append("(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n");
            content.Append("ET\n");
            // A box's Y is flipped to PDF's bottom-left origin: Y 100 with height 50 gives a lower
            // edge at 842 - 100 - 50 = 692.
            foreach (var b in boxes) content.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} re S\n", b.X, 842 - b.Y - b.Height, b.Width, b.Height);
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "endstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            // Characters beyond Latin-1 come out as '?' here.
            return Latin1.GetBytes(pdf.ToString());
        }

        /// <summary>A Word document (Office Open XML, which Word also opens under a .doc name) of the lines.</summary>
        public static byte[] Docx(IEnumerable<string> lines)
        {
            const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            var files = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
                ["_rels/.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                ["word/document.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"" + W + "\"><w:body>"
                    + string.Concat(lines.Select(l => "<w:p><w:r><w:t xml:space=\"preserve\">" + System.Security.SecurityElement.Escape(l) + "</w:t></w:r></w:p>"))
                    + "</w:body></w:document>",
            };
            var ms = new MemoryStream();
            using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
                foreach (var f in files)
                    using (var w = new StreamWriter(zip.CreateEntry(f.Key).Open(), new UTF8Encoding(false))) w.Write(f.Value);
            return ms.ToArray();
        }
    }
}
