// Stand-in for Aspose.Words (Document and SaveFormat): reads the text of a .docx (word/document.xml)
// or, for any other file such as a .doc, the readable text runs in its bytes, and saves it as a
// minimal PDF of plain text pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf = 40,
    }

    public class Document
    {
        private readonly List<string> paragraphs;

        public Document(string fileName)
        {
            var bytes = File.ReadAllBytes(fileName);
            paragraphs = bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K' ? DocxText(bytes) : TextRuns(bytes);
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            File.WriteAllBytes(fileName, PdfText.Write(paragraphs));
        }

        private static List<string> DocxText(byte[] bytes)
        {
            var result = new List<string>();
            using (var zip = new ZipArchive(new MemoryStream(bytes)))
            {
                var xml = new XmlDocument();
                using (var s = zip.GetEntry("word/document.xml").Open())
                    xml.Load(s);
                var ns = new XmlNamespaceManager(xml.NameTable);
                ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                foreach (XmlNode p in xml.SelectNodes("//w:p", ns))
                {
                    var sb = new StringBuilder();
                    foreach (XmlNode t in p.SelectNodes(".//w:t|.//w:tab", ns))
                        sb.Append(t.LocalName == "tab" ? "    " : t.InnerText);
                    result.Add(sb.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Runs of readable characters that end in a control character (Word ends each paragraph with
        /// CR, a cell with 0x07), read first as UTF-16LE (how Word stores text with Chinese), then in
        /// the bytes left over as single bytes (how it stores text that fits in 8 bits). A UTF-16 run
        /// made only of printable ASCII bytes is 8-bit text.
        /// </summary>
        private static List<string> TextRuns(byte[] b)
        {
            var result = new List<string>();
            var used = new bool[b.Length];
            int start = 0;
            for (int i = 0; i + 1 < b.Length; i += 2)
            {
                char c = (char)(b[i] | b[i + 1] << 8);
                if (Readable(c))
                    continue;
                if (c > 0 && c < 0x20 && i - start >= 4 && !Ascii(b, start, i))
                {
                    result.Add(Encoding.Unicode.GetString(b, start, i - start).Trim());
                    for (int j = start; j < i + 2; j++)
                        used[j] = true;
                }
                start = i + 2;
            }
            start = 0;
            for (int i = 0; i < b.Length; i++)
            {
                if (!used[i] && b[i] >= 0x20 && b[i] < 0x7F)
                    continue;
                if (!used[i] && b[i] > 0 && b[i] < 0x20 && i - start >= 4)
                    result.Add(Encoding.ASCII.GetString(b, start, i - start).Trim());
                start = i + 1;
            }
            result.RemoveAll(p => p.Length == 0);
            return result;
        }

        private static bool Ascii(byte[] b, int from, int to)
        {
            for (int i = from; i < to; i++)
                if (b[i] < 0x20 || b[i] >= 0x7F)
                    return false;
            return true;
        }

        private static bool Readable(char c)
        {
            return c >= 0x20 && c < 0x7F || c >= 0x4E00 && c <= 0x9FFF || c >= 0x3000 && c <= 0x303F || c >= 0xFF01 && c <= 0xFF5E;
        }
    }
}
