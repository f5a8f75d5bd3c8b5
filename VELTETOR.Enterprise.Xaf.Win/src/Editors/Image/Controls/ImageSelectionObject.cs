/*
 * Plain data holder that pairs an image name with its SVG image and an integer index, and has no
 * behavior of its own.
 */
using DevExpress.Utils.Svg;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image.Controls
{
    public class ImageSelectionObject
    {
        public string ImageName { get; set; }
        public SvgImage Image { get; set; }
        public int ImageIndex { get; set; }
    }
}
