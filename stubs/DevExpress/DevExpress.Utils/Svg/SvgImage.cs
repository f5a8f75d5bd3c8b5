// Stands in for DevExpress.Utils.Svg (an SVG image as a tree of elements: the root with its size and view box, paths,
// texts and other elements with their fill, stroke and styles), written from this project's callers. The stand-in reads
// and writes SVG documents; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DevExpress.Utils.Svg
{
    public class SvgImage
    {
        private SvgImage(SvgRoot root)
        {
            Root = root;
        }

        /// <summary>Reads an SVG document (UTF-8 text) from the stream.</summary>
        public SvgImage(Stream stream)
            : this(FromStream(stream).Root)
        {
        }

        public SvgRoot Root { get; }

        /// <summary>Reads an SVG file.</summary>
        public static SvgImage FromFile(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return FromStream(stream);
            }
        }

        public static SvgImage Create(SvgRoot root) => new SvgImage(root ?? throw new ArgumentNullException(nameof(root)));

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

                var document = XDocument.Parse(text);
                return new SvgImage((SvgRoot)SvgElement.FromXml(document.Root));
            }
        }

        /// <summary>Writes the SVG document (UTF-8 text).</summary>
        public void Save(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false }))
            {
                new XDocument(Root.ToXml()).Save(writer);
            }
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

    /// <summary>What a new element is created with (its attributes beyond the ones its factory takes).</summary>
    public class SvgElementProperties
    {
    }

    /// <summary>The coordinate space of an SVG root: "minX minY width height".</summary>
    public class SvgViewBox
    {
        public SvgViewBox(double minX, double minY, double width, double height)
        {
            MinX = minX;
            MinY = minY;
            Width = width;
            Height = height;
        }

        public double MinX { get; }

        public double MinY { get; }

        public double Width { get; }

        public double Height { get; }

        internal static SvgViewBox Parse(string text)
        {
            var parts = (text ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 4)
            {
                return null;
            }

            var numbers = parts.Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.NaN).ToArray();
            return numbers.Any(double.IsNaN) ? null : new SvgViewBox(numbers[0], numbers[1], numbers[2], numbers[3]);
        }

        public override string ToString() => string.Join(" ", new[] { MinX, MinY, Width, Height }.Select(n => n.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>An element of an SVG image: its name, attributes, styles and child elements.</summary>
    public class SvgElement
    {
        internal static readonly XNamespace Namespace = "http://www.w3.org/2000/svg";

        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

        internal SvgElement(string name)
        {
            ElementName = name;
        }

        internal string ElementName { get; }

        public string Fill
        {
            get => Attribute("fill");
            set => SetAttribute("fill", value);
        }

        public string Stroke
        {
            get => Attribute("stroke");
            set => SetAttribute("stroke", value);
        }

        /// <summary>The style class of the element.</summary>
        public string StyleName
        {
            get => Attribute("class");
            set => SetAttribute("class", value);
        }

        /// <summary>The inline styles (the "style" attribute) by property name.</summary>
        public IDictionary<string, string> Styles { get; } = new Dictionary<string, string>();

        public IList<SvgElement> Elements { get; } = new List<SvgElement>();

        /// <summary>
        /// A copy of the element and its elements. Each copy is handed to <paramref name="customize"/> with a table
        /// whose entries ("Fill", "Stroke", "StyleName") are then set on the copy.
        /// </summary>
        public SvgElement DeepCopy(Action<SvgElement, Hashtable> customize)
        {
            var copy = CreateElement(ElementName);
            foreach (var attribute in attributes)
            {
                copy.attributes[attribute.Key] = attribute.Value;
            }

            foreach (var style in Styles)
            {
                copy.Styles[style.Key] = style.Value;
            }

            var table = new Hashtable();
            customize?.Invoke(copy, table);
            foreach (DictionaryEntry entry in table)
            {
                switch (entry.Key as string)
                {
                    case "Fill": copy.Fill = entry.Value as string; break;
                    case "Stroke": copy.Stroke = entry.Value as string; break;
                    case "StyleName": copy.StyleName = entry.Value as string; break;
                }
            }

            foreach (var child in Elements)
            {
                copy.Elements.Add(child.DeepCopy(customize));
            }

            return copy;
        }

        internal string Attribute(string name) => attributes.TryGetValue(name, out var value) ? value : null;

        internal void SetAttribute(string name, string value)
        {
            if (value == null)
            {
                attributes.Remove(name);
            }
            else
            {
                attributes[name] = value;
            }
        }

        private static SvgElement CreateElement(string name)
        {
            switch (name)
            {
                case "svg": return new SvgRoot();
                case "path": return new SvgPath();
                case "text": return new SvgText();
                default: return new SvgElement(name);
            }
        }

        internal static SvgElement FromXml(XElement element)
        {
            var result = CreateElement(element.Name.LocalName);
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.LocalName == "style")
                {
                    foreach (var style in attribute.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var colon = style.IndexOf(':');
                        if (colon > 0)
                        {
                            result.Styles[style.Substring(0, colon).Trim()] = style.Substring(colon + 1).Trim();
                        }
                    }
                }
                else
                {
                    result.attributes[attribute.Name.LocalName] = attribute.Value;
                }
            }

            foreach (var child in element.Elements())
            {
                result.Elements.Add(FromXml(child));
            }

            return result;
        }

        internal XElement ToXml()
        {
            var element = new XElement(Namespace + ElementName, attributes.Select(a => new XAttribute(a.Key, a.Value)));
            if (Styles.Count > 0)
            {
                element.SetAttributeValue("style", string.Join(";", Styles.Select(s => s.Key + ":" + s.Value)));
            }

            element.Add(Elements.Select(e => e.ToXml()));
            return element;
        }
    }

    public class SvgPath : SvgElement
    {
        internal SvgPath()
            : base("path")
        {
        }
    }

    public class SvgText : SvgElement
    {
        internal SvgText()
            : base("text")
        {
        }
    }

    /// <summary>The root (svg) element: its size and view box.</summary>
    public class SvgRoot : SvgElement
    {
        internal SvgRoot()
            : base("svg")
        {
        }

        public double? Width => Length(Attribute("width"));

        public double? Height => Length(Attribute("height"));

        public SvgViewBox ViewBox => SvgViewBox.Parse(Attribute("viewBox"));

        public static SvgRoot Create(SvgElementProperties properties, double? x, double? y, double? width, double? height, SvgViewBox viewBox)
        {
            var root = new SvgRoot();
            root.SetAttribute("x", Format(x));
            root.SetAttribute("y", Format(y));
            root.SetAttribute("width", Format(width));
            root.SetAttribute("height", Format(height));
            root.SetAttribute("viewBox", viewBox?.ToString());
            return root;
        }

        private static string Format(double? value) => value?.ToString(CultureInfo.InvariantCulture);

        /// <summary>A length in user units ("24" or "24px"); null for none or another unit.</summary>
        private static double? Length(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            text = text.Trim();
            if (text.EndsWith("px", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - 2);
            }

            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (double?)null;
        }
    }
}
