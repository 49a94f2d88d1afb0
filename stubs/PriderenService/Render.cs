// Stands in for the remote Prideren web service's rendering: a signage's PDF (written by hand, PDF 1.4) and PNG pictures (System.Drawing).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PriderenService
{
    public static class Render
    {
        public static string Sha1(string text)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// A w x h picture: a background colour taken from the title's hash, the title and the lines as text.
        /// </summary>
        public static byte[] Png(int width, int height, string title, IEnumerable<string> lines)
        {
            if (width < 1 || height < 1 || width > 4096 || height > 4096)
                throw new ArgumentOutOfRangeException("width", $"Size {width}x{height} is not between 1 and 4096.");
            var hash = Sha1(title ?? "");
            var background = Color.FromArgb(128 + Convert.ToInt32(hash.Substring(0, 2), 16) / 2,
                128 + Convert.ToInt32(hash.Substring(2, 2), 16) / 2, 128 + Convert.ToInt32(hash.Substring(4, 2), 16) / 2);
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(1, Math.Min(height / 8f, width / 12f)), GraphicsUnit.Pixel))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (var stream = new MemoryStream())
            {
                graphics.Clear(background);
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                graphics.DrawString(string.Join("\n", new[] { title }.Concat(lines)), font, Brushes.Black, new RectangleF(0, 0, width, height), format);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A one-page PDF 1.4 of the signage's size (mm) with a border, its name and a "Key: Value" line per field (Helvetica).
        /// </summary>
        public static byte[] Pdf(Signage signage)
        {
            var inv = CultureInfo.InvariantCulture;
            double width = signage.WidthMm * 72 / 25.4, height = signage.HeightMm * 72 / 25.4, margin = 5 * 72 / 25.4;
            var content = new StringBuilder();
            content.AppendFormat(inv, "0.5 w {0:0.##} {0:0.##} {1:0.##} {2:0.##} re S\n", margin, width - 2 * margin, height - 2 * margin);
            double y = height - margin - 20;
            content.AppendFormat(inv, "BT /F1 14 Tf {0:0.##} {1:0.##} Td ({2}) Tj ET\n", margin + 6, y, PdfText(signage.Name));
            foreach (var field in signage.Fields)
            {
                y -= 14;
                content.AppendFormat(inv, "BT /F1 10 Tf {0:0.##} {1:0.##} Td ({2}) Tj ET\n", margin + 6, y, PdfText(field.Key + ": " + field.Value));
            }

            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                string.Format(inv, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>", width, height),
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "endstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // one byte per character, so the offsets above are byte offsets
            return pdf.ToString().Select(c => (byte)c).ToArray();
        }

        /// <summary>
        /// A PDF string literal's text in WinAnsi (Latin-1, and the euro sign), with ( ) \ escaped.
        /// </summary>
        private static string PdfText(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text ?? "")
            {
                if (c == '\\' || c == '(' || c == ')') result.Append('\\').Append(c);
                else if (c == '\u20ac') result.Append('\u0080');
                else if (c < ' ') result.Append(' ');
                else result.Append(c > '\u00ff' ? '?' : c);
            }
            return result.ToString();
        }
    }
}
