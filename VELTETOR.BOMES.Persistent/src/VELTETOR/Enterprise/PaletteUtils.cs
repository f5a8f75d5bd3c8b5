/*
 * Converts between System.Drawing colours and "#RRGGBB" hex strings; ToHex drops the alpha
 * channel, so red 255, green 0, blue 128 becomes "#FF0080".
 */
using System;
using System.Drawing;


namespace VELTETOR.Enterprise {
    public static class PaletteUtils {


     
        public static string ToHex(this System.Drawing.Color c) {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        public static System.Drawing.Color ToColor(this string hexaColor) {
            if (string.IsNullOrWhiteSpace(hexaColor)) {
                throw new ArgumentNullException(nameof(hexaColor), $"Argument '{nameof(hexaColor)}' can not be NULL or whitespace.");
            }

            hexaColor = hexaColor.Trim();
            // Input is trimmed and a missing "#" is prepended, so "FF0000" and "#FF0000" both
            // reach ColorTranslator.FromHtml in the same form.
            hexaColor = hexaColor.StartsWith('#') ? hexaColor : ('#' + hexaColor);

            return System.Drawing.ColorTranslator.FromHtml(hexaColor);
        }

    }
}
