/*
 * Checks that a simple action built with a small image sets the ribbon style of the bar item it
 * customizes from its paint style: image-only gives a small item without text, and
 * caption-and-image gives a small item with text.
 */
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>The ribbon items of a Win view controller's actions with small images, by their paint style.</summary>
public sealed class WinXafActionFactoryTests
{
    private sealed class SmallImagesController : ElrivioWinViewController
    {
        /// <summary>
        /// The test reads both properties right after construction, so it relies on
        /// CreateActionsCore having run by then; otherwise they would still be null.
        /// </summary>
        public ElrivioSimpleAction ImageOnly { get; private set; } = null!;
        public ElrivioSimpleAction CaptionAndImage { get; private set; } = null!;

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            ImageOnly = factory.CreateSimpleAction("ImageOnly").SetImageSize(XafActionImageSize.Small).SetPaintStyle(ActionItemPaintStyle.Image).Build();
            // The two actions differ only in paint style, so any difference between the two ribbon
            // styles comes from that setting alone.
            CaptionAndImage = factory.CreateSimpleAction("CaptionAndImage").SetImageSize(XafActionImageSize.Small).SetPaintStyle(ActionItemPaintStyle.CaptionAndImage).Build();
        }
    }

    [Fact]
    public void Image_only_items_show_the_icon_alone_and_caption_and_image_items_keep_their_caption()
    {
        var controller = new SmallImagesController();
        BarItem imageOnly = new BarButtonItem(), captionAndImage = new BarButtonItem();
        // OnCustomizeControl is called directly on fresh BarButtonItems, so no ribbon or form has
        // to exist.
        controller.ImageOnly.OnCustomizeControl(imageOnly);
        controller.CaptionAndImage.OnCustomizeControl(captionAndImage);

        Assert.Equal(RibbonItemStyles.SmallWithoutText, imageOnly.RibbonStyle);
        Assert.Equal(RibbonItemStyles.SmallWithText, captionAndImage.RibbonStyle);
    }
}
