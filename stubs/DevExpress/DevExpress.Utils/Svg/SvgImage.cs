// Stands in for DevExpress.Utils.Svg.SvgImage (an SVG image), written from this project's callers. The stand-in keeps
// the SVG text; it draws nothing.
using System;
using System.IO;
using System.Text;

namespace DevExpress.Utils.Svg
{
    public class SvgImage
    {
        private SvgImage(string svgText)
        {
            SvgText = svgText;
        }

        /// <summary>The SVG document as text.</summary>
        public string SvgText { get; }

        /// <summary>Reads an SVG document (UTF-8 text).</summary>
        public static SvgImage FromStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                var text = reader.ReadToEnd();
                if (!LooksLikeSvg(Encoding.UTF8.GetBytes(text)))
                {
                    throw new FormatException("The stream holds no SVG document.");
                }

                return new SvgImage(text);
            }
        }

        /// <summary>Writes the SVG document (UTF-8 text).</summary>
        public void Save(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var bytes = new UTF8Encoding(false).GetBytes(SvgText ?? string.Empty);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Whether the bytes are the text of an SVG document.</summary>
        internal static bool LooksLikeSvg(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return false;
            }

            var head = Encoding.UTF8.GetString(bytes, 0, Math.Min(bytes.Length, 1024)).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            return head.StartsWith("<svg", StringComparison.OrdinalIgnoreCase)
                || (head.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) && head.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
