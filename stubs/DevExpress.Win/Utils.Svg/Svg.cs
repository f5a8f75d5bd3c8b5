// Stands in for the WinForms part of DevExpress.Utils.Svg (palettes and rendering an SVG image to a bitmap), written
// from this project's callers. The SVG image itself comes from the DevExpress stand-in; a rendering is a blank bitmap
// of the size asked for.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils.Svg
{
    public class SvgColor
    {
        public SvgColor(string name, Color value) { Name = name; Value = value; }
        public string Name { get; }
        public Color Value { get; }
    }

    public class SvgPalette : DevExpress.Utils.Design.ISvgPaletteProvider
    {
        public List<SvgColor> Colors { get; } = new List<SvgColor>();
        public SvgColor this[string name] => Colors.Find(c => c.Name == name);

        /// <summary>The colour the palette puts in place of <paramref name="color"/>, or the colour itself.</summary>
        public Color GetColor(Color color) => Colors.Find(c => c.Name == color.Name)?.Value ?? color;
    }

    public static class SvgSerializer
    {
        public static void SaveSvgImageToXML(System.IO.Stream stream, SvgImage image) => image?.Save(stream);
    }

    public class SvgBitmap
    {
        public SvgBitmap(SvgImage image) { SvgImage = image; }
        public SvgImage SvgImage { get; }
        public static SvgBitmap FromStream(System.IO.Stream stream) => new SvgBitmap(SvgImage.FromStream(stream));
        public static SvgBitmap Create(SvgImage image) => new SvgBitmap(image);
        public Image Render(Size size) => new Bitmap(System.Math.Max(1, size.Width), System.Math.Max(1, size.Height));
        public Image Render(SvgPalette palette) => Render(new Size(16, 16));
        public Image Render(Size size, DevExpress.Utils.Design.ISvgPaletteProvider paletteProvider, DevExpress.Utils.DefaultBoolean useDisabledPalette, DevExpress.Utils.DefaultBoolean useGrayScale) => Render(size);
    }
}

namespace DevExpress.Utils.Design
{
    /// <summary>What supplies the palette an SVG image is drawn with.</summary>
    public interface ISvgPaletteProvider { }
}
