// Stands in for DevExpress.Drawing.DXImageFormat and the rest of DXImage (its format, read from the image's first bytes,
// and saving it), written from this project's callers. Images are kept as read, so they are saved only in their own format.
using System;
using System.IO;
using System.Linq;

namespace DevExpress.Drawing
{
    /// <summary>The file format of an image.</summary>
    public sealed class DXImageFormat
    {
        private DXImageFormat(string name, params byte[] signature)
        {
            Name = name;
            Signature = signature;
        }

        public static DXImageFormat Png { get; } = new DXImageFormat("Png", 0x89, 0x50, 0x4E, 0x47);

        public static DXImageFormat Jpeg { get; } = new DXImageFormat("Jpeg", 0xFF, 0xD8, 0xFF);

        public static DXImageFormat Gif { get; } = new DXImageFormat("Gif", 0x47, 0x49, 0x46, 0x38);

        public static DXImageFormat Bmp { get; } = new DXImageFormat("Bmp", 0x42, 0x4D);

        public static DXImageFormat Icon { get; } = new DXImageFormat("Icon", 0x00, 0x00, 0x01, 0x00);

        /// <summary>A format not recognised from the bytes.</summary>
        public static DXImageFormat Unknown { get; } = new DXImageFormat("Unknown");

        public string Name { get; }

        private byte[] Signature { get; }

        /// <summary>The format whose signature the bytes start with; Unknown when none fits.</summary>
        internal static DXImageFormat Of(byte[] bytes) =>
            new[] { Png, Jpeg, Gif, Bmp, Icon }.FirstOrDefault(f => bytes != null && bytes.Length >= f.Signature.Length && bytes.Take(f.Signature.Length).SequenceEqual(f.Signature)) ?? Unknown;

        public override string ToString() => Name;
    }

    public partial class DXImage
    {
        /// <summary>The format the image was read in.</summary>
        public DXImageFormat ImageFormat => DXImageFormat.Of(Bytes);

        /// <summary>Writes the image to the stream; only its own format can be written, as the stand-in converts no images.</summary>
        public void Save(Stream stream, DXImageFormat format)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (format != null && format != ImageFormat)
            {
                throw new NotSupportedException($"The image is {ImageFormat}; converting it to {format} is not supported.");
            }

            stream.Write(Bytes, 0, Bytes.Length);
        }
    }
}
