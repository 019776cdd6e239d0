// Part of the Aspose.Words stand-in: writes lines of text as a minimal PDF, A4 pages, with the
// standard Chinese font STSong-Light (not embedded; UCS-2 codes through the UniGB-UCS2-H CMap).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Aspose.Words
{
    internal static class PdfText
    {
        private const int LinesPerPage = 42, MaxWidth = 80; // width in half-width units (ASCII 1, others 2)

        /// <summary>
        /// Unlike Aspose.Words, which lays the document out as it would print with its styles,
        /// tables and images, this writes each paragraph as wrapped plain lines in one 12-point
        /// font, 42 lines to an A4 page.
        /// </summary>
        public static byte[] Write(List<string> paragraphs)
        {
            var lines = new List<string>();
            foreach (var p in paragraphs)
                Wrap(p, lines);
            var pages = new List<List<string>>();
            for (int i = 0; i < lines.Count || pages.Count == 0; i += LinesPerPage)
                pages.Add(lines.GetRange(i, System.Math.Min(LinesPerPage, lines.Count - i)));

            // Objects: 1 catalog, 2 pages, 3 font, 4 CID font, then a page and its content per page.
            var objs = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                null,
                "<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>",
                "<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >> " +
                "/FontDescriptor << /Type /FontDescriptor /FontName /STSong-Light /Flags 6 /FontBBox [-25 -254 1000 880] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 880 /StemV 93 >> /DW 1000 /W [1 95 500] >>",
            };
            var kids = new StringBuilder();
            foreach (var page in pages)
            {
                int pageObj = objs.Count + 1;
                kids.Append(pageObj).Append(" 0 R ");
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (pageObj + 1) + " 0 R >>");
                var content = new StringBuilder("BT /F1 12 Tf 18 TL 50 792 Td\n");
                foreach (var line in page)
                {
                    content.Append('<');
                    foreach (char c in line)
                        content.Append(((int)c).ToString("X4"));
                    content.Append("> Tj T*\n");
                }
                content.Append("ET");
                objs.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            objs[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>";

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets)
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        private static void Wrap(string text, List<string> lines)
        {
            var line = new StringBuilder();
            int width = 0;
            foreach (char c in text)
            {
                // Control characters and each half of a surrogate pair are skipped, so characters
                // beyond the Basic Multilingual Plane do not reach the PDF.
                if (c < 0x20 || char.IsSurrogate(c))
                    continue;
                int w = c < 0x7F ? 1 : 2;
                if (width + w > MaxWidth)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                    width = 0;
                }
                line.Append(c);
                width += w;
            }
            lines.Add(line.ToString());
        }
    }
}
