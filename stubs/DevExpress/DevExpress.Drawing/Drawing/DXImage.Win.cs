// Stands in for the System.Drawing side of DevExpress.Drawing's DXImage and DXFont on .NET Framework, written from this
// project's callers: 027 hands them to WinForms controls as an Image and a Font, and reads an image's Size.
#if NETFRAMEWORK
using System.Drawing;
using System.IO;

namespace DevExpress.Drawing
{
    public partial class DXImage
    {
        private Image image;

        /// <summary>The image decoded from its bytes (once; the decoded image keeps its stream open as GDI+ asks).</summary>
        private Image Image => image ??= Image.FromStream(new MemoryStream(Bytes));

        /// <summary>The size in pixels.</summary>
        public Size Size => Image.Size;

        public static implicit operator Image(DXImage dxImage) => dxImage?.Image;
    }

    public partial class DXFont
    {
        public static implicit operator Font(DXFont dxFont) =>
            dxFont == null ? null : new Font(dxFont.Name, dxFont.Size, (FontStyle)dxFont.Style, GraphicsUnit.Point);
    }
}
#endif
