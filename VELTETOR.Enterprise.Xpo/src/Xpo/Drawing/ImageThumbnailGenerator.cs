using DevExpress.XtraPrinting;
using SkiaSharp;

namespace VELTETOR.Enterprise.Xpo.Drawing;

/// <summary>
/// Provides functionality for generating thumbnails of images.
/// </summary>
public static class ImageThumbnailGenerator
{
    /// <summary>
    /// Mitchell cubic resampling, shared by every resize in this class.
    /// </summary>
    private static readonly SKSamplingOptions _samplingOptions = new(SKCubicResampler.Mitchell);

    /// <summary>
    /// Creates a thumbnail of an image by resizing it to a maximum width or height.
    /// </summary>
    /// <param name="inputImage">
    /// The byte array representing the input image.
    /// </param>
    /// <param name="maxWidthHeight">
    /// The maximum width or height for the resulting thumbnail. This parameter is optional; if not specified, the default value is 256 pixels.
    /// </param>
    /// <returns>
    /// A byte array containing the resized thumbnail image, the input itself if it is null or empty, or null if the process fails.
    /// </returns>
    public static byte[] CreateThumbnail(byte[] inputImage, int? maxWidthHeight = 256)
    {
        // Thumbnails use JPEG quality 70 and only shrink. Input whose format SKCodec cannot read
        // gives null.
        return ResizeCore(inputImage, 70, maxWidthHeight, PictureResizeOperationType.Downscale, true);
    }

    public static byte[] CreateThumbnail(Stream inputImage, int? maxWidthHeight = 256)
    {
        return ResizeCore(inputImage, 70, maxWidthHeight, PictureResizeOperationType.Downscale, true);
    }

    /// <summary>
    /// Normalize an image by resizing it to a maximum width or height while preserving its aspect ratio.
    /// </summary>
    /// <param name="inputImage">
    /// The byte array representing the input image.
    /// </param>
    /// <param name="maxWidthHeight">
    /// The maximum width or height for the resulting normalized image. This parameter is optional; if not specified, the original size is kept.
    /// </param>
    /// <returns>
    /// A byte array containing the normalized image, or null if the process fails.
    /// </returns>
    public static byte[] NormalizePicture(byte[] inputImage, int? maxWidthHeight = null)
    {
        return ResizeCore(inputImage, 70, maxWidthHeight, PictureResizeOperationType.Downscale);
    }

    /// <summary>
    /// Resizes an input image to a specified size with optional quality and resize behavior.
    /// </summary>
    /// <param name="inputImage">
    /// The byte array representing the input image.
    /// </param>
    /// <param name="compressionLevel">
    /// The JPEG quality of the output image, ranging from 0 (smallest file) to 100 (best quality).
    /// </param>
    /// <param name="maxWidthHeight">
    /// The maximum width or height for the resized image. Optional; if not specified, the original dimensions are kept.
    /// </param>
    /// <param name="resizeOperation">
    /// The type of resizing operation to perform. Valid options are `Downscale` (default), `Upscale`, or `UpscaleDownscale`.
    /// </param>
    /// <returns>
    /// A byte array containing the resized image, or null if the input or processing fails.
    /// </returns>
    public static byte[] Resize(byte[] inputImage, int compressionLevel = 100, int? maxWidthHeight = null, PictureResizeOperationType resizeOperation = PictureResizeOperationType.Downscale)
    {
        return ResizeCore(inputImage, compressionLevel, maxWidthHeight, resizeOperation);
    }

    /// <summary>
    /// Resizes the specified input image according to the given parameters, with optional quality,
    /// resizing, and custom operation types. Supports thumbnail generation as well.
    /// </summary>
    /// <param name="inputImage">A byte array representing the input image to be resized.</param>
    /// <param name="compressionLevel">The JPEG quality of the output image, ranging from 0 (smallest file) to 100 (best quality).</param>
    /// <param name="maxWidthHeight">The maximum allowed width or height in pixels for resizing the image. If not specified, no size constraint is applied.</param>
    /// <param name="resizeOperation">The type of resizing operation to perform. Options include Downscale (default), Upscale, or UpscaleDownscale.</param>
    /// <param name="isThumbnail">Indicates whether the operation is for generating a thumbnail. If true, null is returned when the image format cannot be recognized.</param>
    /// <returns>A byte array representing the resized image, the input itself if it is null or empty, or null if the image cannot be processed.</returns>
    private static byte[] ResizeCore(byte[] inputImage, int compressionLevel, int? maxWidthHeight, PictureResizeOperationType resizeOperation, bool isThumbnail = false)
    {
        // Null or empty input is returned unchanged rather than as null.
        if(inputImage is null || inputImage.Length == 0)
            return inputImage;

        bool shouldResize = maxWidthHeight.HasValue;

        // The origin is read from the codec first, because SKBitmap.Decode returns the pixels in
        // stored order and does not rotate them.
        SKEncodedOrigin orientation;
        using(var memoryStream = new MemoryStream(inputImage))
        using(SKCodec codec = SKCodec.Create(memoryStream))
        {
            if(codec is null && isThumbnail)
                return null;

            // Outside thumbnails, an unreadable header falls back to TopLeft and decoding is still
            // attempted.
            orientation = codec?.EncodedOrigin ?? SKEncodedOrigin.TopLeft;
        }

        // A new stream is needed because the codec has already consumed the first one.
        using(var memoryStream = new MemoryStream(inputImage))
        using(SKBitmap sourceBitmap = SKBitmap.Decode(memoryStream))
        {
            if(sourceBitmap is null)
                return null;
            return ProcessBitmap(sourceBitmap, orientation, compressionLevel, maxWidthHeight, resizeOperation, shouldResize);
        }
    }

    private static byte[] ResizeCore(Stream inputImage, int compressionLevel, int? maxWidthHeight, PictureResizeOperationType resizeOperation, bool isThumbnail = false)
    {
        // Unlike the byte-array overload, a null or empty stream gives null.
        if(inputImage is null) return null;
        using var memoryStream = new MemoryStream();
        // The input is copied so it can be read twice, once by the codec and once by Decode, even
        // if the source stream cannot seek.
        inputImage.CopyTo(memoryStream);
        memoryStream.Position = 0;
        if(memoryStream.Length == 0)
            return null;

        bool shouldResize = maxWidthHeight.HasValue;

        SKEncodedOrigin orientation;
        using(SKCodec codec = SKCodec.Create(new MemoryStream(memoryStream.ToArray())))
        {
            if(codec is null && isThumbnail)
                return null;
            orientation = codec?.EncodedOrigin ?? SKEncodedOrigin.TopLeft;
        }

        // Rewind after the codec has read the stream.
        memoryStream.Position = 0;
        using(SKBitmap sourceBitmap = SKBitmap.Decode(memoryStream))
        {
            if(sourceBitmap is null)
                return null;

            return ProcessBitmap(sourceBitmap, orientation, compressionLevel, maxWidthHeight, resizeOperation, shouldResize);
        }
    }

    /// <summary>
    /// Processes a bitmap image by resizing, adjusting orientation, and encoding it into a byte array.
    /// </summary>
    /// <param name="sourceBitmap">The source bitmap to process. Must not be null.</param>
    /// <param name="orientation">The encoded orientation of the image (e.g., rotation).</param>
    /// <param name="compressionLevel">The JPEG quality of the encoded output, ranging from 0 (smallest file) to 100 (best quality).</param>
    /// <param name="maxWidthHeight">The maximum width or height for the output image. If null, no resizing is performed. Must be positive if not null.</param>
    /// <param name="resizeOperation">Specifies the type of resizing operation to perform (e.g., scale up, scale down).</param>
    /// <param name="shouldResize">A flag indicating whether the image should be resized to the maximum width or height.</param>
    /// <returns>A byte array representing the processed image, or null if the operation fails or invalid input is provided.</returns>
    private static byte[] ProcessBitmap(SKBitmap sourceBitmap, SKEncodedOrigin orientation, int compressionLevel,
        int? maxWidthHeight, PictureResizeOperationType resizeOperation, bool shouldResize)
    {
        (int newWidth, int newHeight) = (sourceBitmap.Width, sourceBitmap.Height);
        if(shouldResize)
            (newWidth, newHeight) = CalculateSize(sourceBitmap.Width, sourceBitmap.Height, maxWidthHeight.Value, resizeOperation);

        // When shouldResize is false, newWidth and newHeight already hold the source size, so both
        // branches give the same values.
        int resizedHeight = shouldResize ? newHeight : sourceBitmap.Height;
        int resizedWidth = shouldResize ? newWidth : sourceBitmap.Width;

        // The target keeps the source color type, alpha type and color space.
        using(var scaledImage = new SKBitmap(new SKImageInfo(resizedWidth, resizedHeight, sourceBitmap.ColorType, sourceBitmap.AlphaType, sourceBitmap.ColorSpace)))
        {
            if(!sourceBitmap.ScalePixels(scaledImage, _samplingOptions))
                return null;

            // Orientation is applied after scaling. The limit therefore applies to the stored
            // dimensions, and a 90-degree rotation then swaps width and height.
            using var correctBitmap = HandleOrientation(scaledImage, orientation);
            using var modifiedImage = SKImage.FromBitmap(correctBitmap);
            using var encodedData = modifiedImage.Encode(SKEncodedImageFormat.Jpeg, compressionLevel);
            return encodedData.ToArray();
        }
    }

    /// <summary>
    /// Calculates the new width and height of an image while maintaining its aspect ratio,
    /// based on the specified resize operation and maximum allowed width or height.
    /// </summary>
    /// <param name="width">The original width of the image.</param>
    /// <param name="height">The original height of the image.</param>
    /// <param name="maxWidthHeight">The maximum allowed width and height for the resized image.</param>
    /// <param name="resizeOperation">The resize operation to perform (Downscale, Upscale, or UpscaleDownscale).</param>
    /// <returns>A tuple containing the new width and height of the resized image.</returns>
    private static (int, int) CalculateSize(int width, int height, int maxWidthHeight, PictureResizeOperationType resizeOperation = PictureResizeOperationType.Downscale)
    {
        // An image that is already a square of exactly the limit is kept as is.
        if(width == maxWidthHeight && height == maxWidthHeight)
            return (width, height);
        float aspectRatio = (float)width / height;

        bool isLandscape = aspectRatio >= 1.0f;

        // Upscaling happens only when both sides are below the limit and the operation allows it.
        bool shouldUpscale = width < maxWidthHeight && height < maxWidthHeight && (resizeOperation == PictureResizeOperationType.Upscale || resizeOperation == PictureResizeOperationType.UpscaleDownscale);
        // Downscaling happens when either side is above the limit and the operation allows it.
        bool shouldDownscale = (width > maxWidthHeight || height > maxWidthHeight) && (resizeOperation == PictureResizeOperationType.Downscale || resizeOperation == PictureResizeOperationType.UpscaleDownscale);

        if(shouldDownscale || shouldUpscale)
        {

            int newWidth, newHeight;
            // The longer side is set to the limit. For example, 4000x3000 with a limit of 256 has
            // ratio 1.333 and gives 256x192. A 3000x4000 image gives 192x256.
            if(isLandscape)
            {
                newWidth = maxWidthHeight;
                newHeight = (int)(maxWidthHeight / aspectRatio);
            }
            else
            {
                newHeight = maxWidthHeight;
                newWidth = (int)(maxWidthHeight * aspectRatio);
            }
            // One side is recomputed from the other. The int casts truncate, so results can be a
            // pixel smaller than exact.
            if((shouldUpscale && !isLandscape) || (shouldDownscale && width < maxWidthHeight))
            {
                newWidth = (int)(newHeight * aspectRatio);

            }
            else if((shouldUpscale && isLandscape) || (shouldDownscale && height < maxWidthHeight))
            {
                newHeight = (int)(newWidth / aspectRatio);
            }
            return (newWidth, newHeight);
        }
        return (width, height);
    }

    /// <summary>
    /// Handles the transformation of the input bitmap based on the specified orientation.
    /// Adjusts the bitmap by applying rotations according to the orientation parameter.
    /// </summary>
    /// <param name="bitmap">The input bitmap to be transformed according to the orientation. Must not be null.</param>
    /// <param name="orientation">The orientation state specifying how the bitmap should be transformed.</param>
    /// <returns>A new or the same bitmap with the specified orientation applied.</returns>
    private static SKBitmap HandleOrientation(SKBitmap bitmap, SKEncodedOrigin orientation)
    {
        switch(orientation)
        {
            // Rotates in place: the canvas draws a copy of the bitmap onto itself turned 180
            // degrees.
            case SKEncodedOrigin.BottomRight:
                using(var canvas = new SKCanvas(bitmap))
                {
                    canvas.RotateDegrees(180, bitmap.Width / 2f, bitmap.Height / 2f);
                    using(var original = bitmap.Copy())
                        canvas.DrawBitmap(original, 0, 0);
                }
                return bitmap;

            case SKEncodedOrigin.RightTop:
                // Width and height are swapped for the 90-degree turn. A new bitmap is returned
                // and the scaled one is left as it was.
                var rotatedBitmap = new SKBitmap(bitmap.Height, bitmap.Width, false);
                using(var canvas = new SKCanvas(rotatedBitmap))
                {
                    canvas.Translate(rotatedBitmap.Width, 0);
                    canvas.RotateDegrees(90);
                    canvas.DrawBitmap(bitmap, 0, 0);
                }
                return rotatedBitmap;

            case SKEncodedOrigin.LeftBottom:
                // Same swap as above, turned 270 degrees the other way about the bottom edge.
                var backRotatedBitmap = new SKBitmap(bitmap.Height, bitmap.Width, false);
                using(var canvas = new SKCanvas(backRotatedBitmap))
                {
                    canvas.Translate(0, backRotatedBitmap.Height);
                    canvas.RotateDegrees(270);
                    canvas.DrawBitmap(bitmap, 0, 0);
                }
                return backRotatedBitmap;

            // Mirrored origins and other origins are not transformed.
            default:
                return bitmap;
        }
    }

}
