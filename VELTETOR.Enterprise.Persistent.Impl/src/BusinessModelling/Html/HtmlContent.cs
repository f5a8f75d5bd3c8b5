using System.Collections.Generic;
using System.Web;

using DevExpress.Utils.Svg;

namespace VELTETOR.Enterprise.BusinessModelling.Html
{
    /// <summary>
    /// Represents a container for HTML content, CSS styles, and associated SVG images.
    /// </summary>
    public class HtmlContent
    {
        public string Html { get; set; }
        public string Css { get; set; }
        public Dictionary<string, SvgImage> SvgImages { get; } = new Dictionary<string, SvgImage>();

        public HtmlContent()
        {
        }
    }
}
