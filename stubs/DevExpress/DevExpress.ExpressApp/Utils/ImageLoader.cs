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

        /// <summary>The SVG image of the bytes; null for an empty image (no image of the name).</summary>
        public SvgImage CreateSvgImage()
        {
            if (IsEmpty)
            {
                return null;
            }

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

        /// <summary>The large image of the name; <see cref="ImageInfo.Empty"/>, as the stand-in has no images.</summary>
        public ImageInfo GetLargeImageInfo(string imageName) => ImageInfo.Empty;

        /// <summary>Whether SVG images are preferred over raster images of the same name.</summary>
        public bool UseSvgImages { get; set; }

        /// <summary>The sources the images are read from (none in the stand-in unless added).</summary>
        public System.Collections.Generic.List<ImageSource> ImageSources { get; } = new System.Collections.Generic.List<ImageSource>();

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

namespace DevExpress.ExpressApp.Utils
{
    /// <summary>A source of named images.</summary>
    public abstract class ImageSource
    {
        /// <summary>The names of the images the source holds.</summary>
        public abstract System.Collections.Generic.IEnumerable<string> GetImageNames();
    }

    /// <summary>The images embedded as resources in an assembly, under a folder of resource names.</summary>
    public class AssemblyResourceImageSource : ImageSource
    {
        public AssemblyResourceImageSource(string assemblyName, string folder = "Images")
        {
            AssemblyName = assemblyName;
            Folder = folder;
        }

        public string AssemblyName { get; }

        public string Folder { get; }

        /// <summary>The file names without extension of the assembly's resources in the folder (an unloaded assembly gives none).</summary>
        public override System.Collections.Generic.IEnumerable<string> GetImageNames()
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == AssemblyName);
            if (assembly == null)
            {
                return Enumerable.Empty<string>();
            }

            var prefix = "." + Folder + ".";
            return assembly.GetManifestResourceNames()
                .Select(name => name.IndexOf(prefix, StringComparison.Ordinal) is var index && index >= 0 ? name.Substring(index + prefix.Length) : null)
                .Where(name => name != null)
                .Select(Path.GetFileNameWithoutExtension)
                .Distinct();
        }
    }
}
