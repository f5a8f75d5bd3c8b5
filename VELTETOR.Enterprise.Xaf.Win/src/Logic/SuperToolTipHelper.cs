/*
 * Turns an ElrivioToolTip into a DevExpress SuperToolTip. The tooltip's flags and its title,
 * content and footer items are copied into setup args, and Setup applies them. An explicit maximum
 * width is set afterwards, only when one is given.
 */
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    /// <summary>
    /// Builds the WinForms super tool tip of an <see cref="ElrivioToolTip"/>: its title, content and footer with their
    /// images, HTML and width settings.
    /// </summary>
    public static class SuperToolTipHelper
    {
        public static SuperToolTip CreateSuperToolTip(ElrivioToolTip tooltip)
        {
            // The footer separator is drawn only when it is requested and the footer is not empty,
            // so an empty footer never leaves a stray line.
            var args = new SuperToolTipSetupArgs
            {
                AllowHtmlText = tooltip.AllowHtml ? DefaultBoolean.True : DefaultBoolean.False,
                ShowFooterSeparator = tooltip.ShowFooterSeparator && !tooltip.Footer.IsEmpty
            };
            Assign(args.Title, tooltip.Title);
            Assign(args.Contents, tooltip.Content);
            Assign(args.Footer, tooltip.Footer);

            var superToolTip = new SuperToolTip();
            superToolTip.Setup(args);
            if (tooltip.ExplicitMaxWidth.HasValue)
            {
                superToolTip.MaxWidth = tooltip.ExplicitMaxWidth.Value;
            }
            return superToolTip;
        }

        private static void Assign(ToolTipItem target, ElrivioToolTipItem source)
        {
            target.Text = source.Text;
            // The alignment is cast through int, so the two enums must keep the same numeric
            // values for the same positions.
            target.ImageAlign = (ToolTipImageAlignment)(int)source.ImageAlign;
            if (!string.IsNullOrWhiteSpace(source.ImageName))
            {
                target.Image = ImageLoader.Instance.GetImageInfo(source.ImageName).Image;
            }
        }
    }
}
