/*
 * Wraps an action as a lookup row that exposes its id and caption and an SVG image decoded once at
 * construction.
 */
using DevExpress.Utils.Svg;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Utils;
using System.IO;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Actions
{
    public class XafActionRow
    {
        public SvgImage Image { get; }
        public string Id => XafAction.ActionId;
        public string Name => XafAction.Caption;

        public XafAction XafAction { get; }


        public XafActionRow( XafAction xafAction)
        {
            XafAction = xafAction;
            using (MemoryStream ms = xafAction.Image.ToMemoryStream())
            {
                // If the image yields no stream, Image stays null; the stream is disposed once
                // decoding is done.
                if (ms != null)
                {
                    Image = SvgImage.FromStream(ms);
                }
            }
        }
    }
}
