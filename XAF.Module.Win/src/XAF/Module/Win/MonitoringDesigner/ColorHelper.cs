/*
 * Shifts a color's saturation or luminosity by converting RGB to HSL with all components in 0..1,
 * adding the adjustment clamped to that range, and converting back. The result is always fully
 * opaque, because ColorFromHSL ignores the input alpha.
 */
using System;
using System.Drawing;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class ColorHelper
{
    public static Color AdjustSaturation(Color originalColor, float saturationAdjustment)
    {
        // Example: adding -2 to a saturation of 0.4 clamps it to 0, which turns the color gray.
        ColorToHSL(originalColor, out var hue, out var saturation, out var luminosity);

        // Adjust saturation
        saturation = Math.Min(Math.Max(0, saturation + saturationAdjustment), 1);

        return ColorFromHSL(hue, saturation, luminosity);
    }

    public static Color AdjustLuminosity(Color originalColor, float luminosityAdjustment)
    {
        // Convert RGB to HSL
        ColorToHSL(originalColor, out var hue, out var saturation, out var luminosity);

        // Adjust Luminosity
        luminosity = Math.Min(Math.Max(0, luminosity + luminosityAdjustment), 1);

        return ColorFromHSL(hue, saturation, luminosity);
    }

    /// <summary>
    /// Hue comes out as a fraction of the full circle (0..1), not degrees. Example: pure red
    /// (255,0,0) gives max 1, min 0, luminosity 0.5 and delta 1. Because 0.5 is not above 0.5,
    /// saturation is 1/(1+0) = 1, and hue is (0-0)/1 + 0 = 0.
    /// </summary>
    private static void ColorToHSL(Color color, out float hue, out float saturation, out float luminosity)
    {
        var r = color.R / 255f;
        var g = color.G / 255f;
        var b = color.B / 255f;

        var max = Math.Max(r, Math.Max(g, b));
        var min = Math.Min(r, Math.Min(g, b));
        luminosity = (max + min) / 2;

        if (max == min)
        {
            hue = saturation = 0; // achromatic
        }
        else
        {
            var delta = max - min;
            saturation = luminosity > 0.5 ? delta / (2 - max - min) : delta / (max + min);

            if (max == r)
            {
                // Adding 6 when g is below b keeps the red sector's hue non-negative before the
                // division by 6.
                hue = (g - b) / delta + (g < b ? 6 : 0);
            }
            else if (max == g)
            {
                hue = (b - r) / delta + 2;
            }
            else
            {
                hue = (r - g) / delta + 4;
            }

            hue /= 6;
        }
    }

    /// <summary>
    /// Inverse of ColorToHSL. The red and blue channels sample the hue curve one third of the
    /// circle ahead and behind, and hueToRgb wraps t back into 0..1.
    /// </summary>
    private static Color ColorFromHSL(float hue, float saturation, float luminosity)
    {
        float r, g, b;

        if (saturation == 0)
        {
            r = g = b = luminosity; // achromatic
        }
        else
        {
            Func<float, float, float, float> hueToRgb = (p, q, t) =>
            {
                if (t < 0f) t += 1;
                if (t > 1f) t -= 1;
                if (t < 1f / 6) return p + (q - p) * 6 * t;
                if (t < 1f / 2) return q;
                if (t < 2f / 3) return p + (q - p) * (2f / 3 - t) * 6;
                return p;
            };

            var q = luminosity < 0.5 ? luminosity * (1 + saturation) : luminosity + saturation - luminosity * saturation;
            var p = 2 * luminosity - q;
            r = hueToRgb(p, q, hue + 1f / 3);
            g = hueToRgb(p, q, hue);
            b = hueToRgb(p, q, hue - 1f / 3);
        }

        // The int cast truncates, e.g. 0.5 × 255 = 127.5 becomes 127, so a round trip can lose one
        // unit per channel.
        return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
    }
}
