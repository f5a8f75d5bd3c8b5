/*
 * Puts an image from XAF's image loader onto DevExpress ImageOptions, setting SvgImage for vector
 * images and Image for raster ones. Every public overload, whether it takes an image name or an
 * ImageInfo, funnels into AssignImageCore with a size. Small means 16x16 and Large means 32x32.
 * The size is applied only to SVG images; raster images keep their own size. Missing or empty
 * image info clears both image properties.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.Utils.Svg;

using System.Drawing;

namespace VELTETOR.Enterprise {
    public static class ImageOptionsExtension {
        public static void AssignSmallImage(this ImageOptions options, ImageInfo? imageInfo) {
            AssignImageCore(options, imageInfo, new Size(16, 16));
        }

        public static void AssignSmallImage(this ImageOptions options, string imageName) {
            // The name is resolved through the ImageLoader.Instance singleton.
            ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
            AssignImageCore(options, imageInfo, new Size(16, 16));
        }

        public static void AssignLargeImage(this ImageOptions options, string imageName) {
            ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
            AssignImageCore(options, imageInfo, new Size(32, 32));
        }

        public static void AssignLargeImage(this ImageOptions options, ImageInfo? imageInfo) {
            AssignImageCore(options, imageInfo, new Size(32, 32));
        }

        public static void AssignImage(this ImageOptions options, ImageInfo? imageInfo, int svgImageSize) {
            AssignImageCore(options, imageInfo, new Size(svgImageSize, svgImageSize));
        }

        public static void AssignImage(this ImageOptions options, string imageName, int svgImageSize) {
            ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
            AssignImageCore(options, imageInfo, new Size(svgImageSize, svgImageSize));
        }

        public static void AssignImage(this ImageOptions options, ImageInfo? imageInfo, int svgImageWidth, int svgImageHeight) {
            AssignImageCore(options, imageInfo, new Size(svgImageWidth, svgImageHeight));
        }

        public static void AssignImage(this ImageOptions options, string imageName, int svgImageWidth, int svgImageHeight) {
            ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
            AssignImageCore(options, imageInfo, new Size(svgImageWidth, svgImageHeight));
        }

        public static void AssignImage(this ImageOptions options, ImageInfo? imageInfo, Size svgImageSize) {
            AssignImageCore(options, imageInfo, svgImageSize);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("Use AssignImage with image size parameter or call AssignSmallImage or AssignLargeImage methods!")]
        public static void AssignImage(this ImageOptions options, ImageInfo? imageInfo) {
            // No size is passed here, so an SVG image keeps whatever SvgImageSize the options
            // already had.
            AssignImageCore(options, imageInfo);
        }

        private static void AssignImageCore(ImageOptions options, ImageInfo? imageInfo, Size? svgImageSize = null) {
            // A null or empty ImageInfo falls through to the clearing branch.
            if (imageInfo.HasValue && !imageInfo.Value.IsEmpty) {
                if (imageInfo.Value.IsSvgImage) {
                    // A new SvgImage object is created on every call.
                    options.SvgImage = imageInfo.Value.CreateSvgImage();
                    if (svgImageSize.HasValue) {
                        options.SvgImageSize = svgImageSize.Value;
                    }
                } else {
                    // This branch sets only Image and leaves any SvgImage assigned earlier in
                    // place.
                    options.Image = (Image)imageInfo.Value.Image;
                }
            } else {
                // Both properties are cleared so that no stale image stays visible.
                options.Image = null;
                options.SvgImage = null;
            }
        }
    }
}
