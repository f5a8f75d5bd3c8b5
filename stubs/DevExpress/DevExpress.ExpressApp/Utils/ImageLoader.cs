// Stands in for DevExpress.ExpressApp.Utils (ImageLoader, ImageInfo: the images of the application by name), written
// from this project's callers. The stand-in carries no image resources, so every name gives an empty image info.
using System;
using System.IO;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Utils.Svg;

namespace DevExpress.ExpressApp.Utils
{
    /// <summary>An image by name: its bytes and whether it is an SVG image.</summary>
    public struct ImageInfo
    {
        public static readonly ImageInfo Empty = new ImageInfo(null, null);

        public ImageInfo(string imageName, byte[] imageBytes)
        {
            ImageName = imageName;
            ImageBytes = imageBytes;
        }

        public string ImageName { get; }

        public byte[] ImageBytes { get; }

        public bool IsEmpty => ImageBytes == null || ImageBytes.Length == 0;

        /// <summary>Whether the bytes are SVG text (they start with an XML declaration or an svg element).</summary>
        public bool IsSvgImage => !IsEmpty && SvgImage.LooksLikeSvg(ImageBytes);

        /// <summary>The raster image of the bytes; null for an empty or SVG image.</summary>
        public DevExpress.Drawing.DXImage Image
        {
            get
            {
                if (IsEmpty || IsSvgImage)
                {
                    return null;
                }

                using (var stream = new MemoryStream(ImageBytes))
                {
                    return DevExpress.Drawing.DXImage.FromStream(stream);
                }
            }
        }

        public SvgImage CreateSvgImage()
        {
            if (!IsSvgImage)
            {
                throw new InvalidOperationException($"The image '{ImageName}' is no SVG image.");
            }

            using (var stream = new MemoryStream(ImageBytes))
            {
                return SvgImage.FromStream(stream);
            }
        }
    }

    /// <summary>The images of the application by name.</summary>
    public class ImageLoader
    {
        public static ImageLoader Instance { get; } = new ImageLoader();

        /// <summary>The image of the name; <see cref="ImageInfo.Empty"/>, as the stand-in has no images.</summary>
        public ImageInfo GetImageInfo(string imageName) => ImageInfo.Empty;

        /// <summary>The image name the enum value's field declares (its ImageName attribute); null when it declares none.</summary>
        public string GetEnumValueImageName(object enumValue)
        {
            if (enumValue == null)
            {
                return null;
            }

            var field = enumValue.GetType().GetField(enumValue.ToString());
            return (field?.GetCustomAttributes(typeof(ImageNameAttribute), false).FirstOrDefault() as ImageNameAttribute)?.ImageName;
        }
    }
}
