/*
 * Captures screen pixels into bitmaps, either the area under one form or the whole desktop across
 * all monitors, and saves them in the shared ScreenshotFormat. The file helpers take a
 * full-desktop capture, save it and dispose the bitmap; the methods that return a bitmap leave
 * disposal to the caller.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.IO;

public static class ScreenshotTaker
{
    public static ImageFormat ScreenshotFormat { get; set; } = ImageFormat.Jpeg;

    /// <summary>
    /// This is computed once when the class initializes, so later changes to ScreenshotFormat do
    /// not change it; with Jpeg it yields image/Jpeg.
    /// </summary>
    public static string ScreenshotMimeType { get; } = @"image/" + ScreenshotFormat.ToString();

    public static Bitmap TakeScreenShot(Form form)
    {
        // Copies whatever is on screen within the form's bounds, including any windows covering
        // the form.
        var rect = new Rectangle(form.Location, form.Size);

        var bitmap = default(Bitmap);

        using (var g = form.CreateGraphics())
        {
           bitmap = new Bitmap(rect.Width, rect.Height, g);

            using (var memoryGraphics = Graphics.FromImage(bitmap))
            {
                memoryGraphics.CopyFromScreen(rect.X, rect.Y, 0, 0, rect.Size, CopyPixelOperation.SourceCopy);
            }
        }

        return bitmap;
    }

    public static Bitmap TakeScreenShot()
    {
        var bounds = Rectangle.Empty;

        // Unions every monitor's bounds, so two 1920x1080 screens side by side give a 3840x1080
        // bitmap.
        foreach (var screen in System.Windows.Forms.Screen.AllScreens)
        {
            bounds = Rectangle.Union(bounds, screen.Bounds);
        }

        var bitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);

        using (var memoryGraphics = Graphics.FromImage(bitmap))
        {
            memoryGraphics.CopyFromScreen(bounds.X, bounds.Y, 0, 0, bounds.Size, CopyPixelOperation.SourceCopy);
        }

        return bitmap;
    }

    public static string TakeScreenShotAsFile()
    {
        using var bitmap = TakeScreenShot();

        return GetImageAsFile(bitmap);
    }

    public static void TakeScreenShotAsFile(string detinationFilePath)
    {
        using var bitmap = TakeScreenShot();

        GetImageAsFile(bitmap, detinationFilePath);
    }

    public static string GetImageAsFile(Bitmap bitmap)
    {
        // Names the file after the machine and a millisecond timestamp, places it in the temp
        // folder, and uses the format name as the extension.
        var fileName = $"{Environment.MachineName}_{DateTime.Now.ToString("yyyyMMddHHmmssfff")}.{ScreenshotFormat}";

        var destinationFilePath = Path.Combine(Path.GetTempPath(), fileName);

        GetImageAsFile(bitmap, destinationFilePath);

        return destinationFilePath;
    }

    public static void GetImageAsFile(Bitmap bitmap, string destinationFilePath)
    {
        bitmap.Save(destinationFilePath, ScreenshotFormat);
    }
}
