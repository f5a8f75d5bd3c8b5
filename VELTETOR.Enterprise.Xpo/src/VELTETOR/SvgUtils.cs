/*
 * Writes a DevExpress SVG image into an in-memory stream and returns its bytes.
 */
using System;
using System.IO;
using System.Linq;

namespace VELTETOR
{
    public static class SvgUtils
    {
        public static byte[] ToBytes(this DevExpress.Utils.Svg.SvgImage svg)
        {
            // A null image yields an empty array, not null.
            if (svg == null)
                return Array.Empty<byte>();

            using (MemoryStream stream = new MemoryStream())
            {
                svg.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
