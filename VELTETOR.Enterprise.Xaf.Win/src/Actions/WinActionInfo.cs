/*
 * Extends ActionInfo with WinForms super-tooltip state built from an optional default setup.
 * UpdateDefaultSuperToolTip stores the default and immediately rebuilds SuperToolTip from it
 * through ResetSuperToolTipToDefault. UpdateSuperToolTip builds new setup args that copy the
 * default title and footer, then adds caller-supplied content. With no default, a reset sets
 * SuperToolTip to null, but UpdateSuperToolTip still creates a tooltip.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using VELTETOR.Enterprise.Xaf.Actions;

namespace VELTETOR.Enterprise.Xaf.Win.Actions
{
    public class WinActionInfo : ActionInfo
    {
        public bool IsToolTipLoaded { get; internal set; }
        public SuperToolTip SuperToolTip { get; private set; }
        public SuperToolTipSetupArgs DefaultSuperToolTipSetupArgs { get; private set; }

        public WinActionInfo(string actionId) : base(actionId)
        { }

        /// <summary>
        /// Reuses the existing SuperToolTip instance when one exists, so a reset reapplies the
        /// default instead of replacing the object.
        /// </summary>
        public void ResetSuperToolTipToDefault()
        {
            if (DefaultSuperToolTipSetupArgs != null)
            {
                if (SuperToolTip == null)
                    SuperToolTip = new SuperToolTip();
                SuperToolTip.Setup(DefaultSuperToolTipSetupArgs);
                SuperToolTip.AllowHtmlText = DefaultSuperToolTipSetupArgs.AllowHtmlText;
            }
            else
                SuperToolTip = null;
        }

        /// <summary>
        /// The args must be stored before the reset, because the reset reads them; passing null
        /// clears SuperToolTip.
        /// </summary>
        public void UpdateDefaultSuperToolTip(SuperToolTipSetupArgs args)
        {
            DefaultSuperToolTipSetupArgs = args;
            ResetSuperToolTipToDefault();
        }

        /// <summary>
        /// Title and footer come only from the default; contents come from the parameters, and a
        /// given item's caption replaces the default title. HTML text is always enabled.
        /// </summary>
        public void UpdateSuperToolTip(string contentText, ImageInfo? contentImage, ActionToolTipAlignment contentImageAlignment, ChoiceActionItem item = null)
        {
            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
            if (DefaultSuperToolTipSetupArgs != null)
            {
                args.Title.Text = DefaultSuperToolTipSetupArgs.Title.Text;
                args.Title.Image = DefaultSuperToolTipSetupArgs.Title.Image;
                args.Title.ImageOptions.SvgImageSize = DefaultSuperToolTipSetupArgs.Title.ImageOptions.SvgImageSize;
                args.Title.ImageOptions.SvgImage = DefaultSuperToolTipSetupArgs.Title.ImageOptions.SvgImage;

                args.Footer.Text = DefaultSuperToolTipSetupArgs.Footer.Text;
                args.Footer.Image = DefaultSuperToolTipSetupArgs.Footer.Image;
                args.Footer.ImageOptions.SvgImageSize = DefaultSuperToolTipSetupArgs.Footer.ImageOptions.SvgImageSize;
                args.Footer.ImageOptions.SvgImage = DefaultSuperToolTipSetupArgs.Footer.ImageOptions.SvgImage;
                // A footer of blank text such as "  " with no image gets no separator.
                args.ShowFooterSeparator = !string.IsNullOrWhiteSpace(args.Footer.Text) || args.Footer.Image != null;
            }

            args.Contents.ImageOptions.AssignSmallImage(contentImage);
            // Every alignment other than OnRight maps to Left.
            args.Contents.ImageAlign = contentImageAlignment == ActionToolTipAlignment.OnRight ? ToolTipImageAlignment.Right : ToolTipImageAlignment.Left;
            args.Contents.Text = contentText;
            args.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            if (item != null)
                args.Title.Text = item.Caption;

            // SuperToolTip is null unless a default was set, so it is created here when missing.
            if (SuperToolTip == null)
                SuperToolTip = new SuperToolTip();
            SuperToolTip.Setup(args);
        }
    }
}
