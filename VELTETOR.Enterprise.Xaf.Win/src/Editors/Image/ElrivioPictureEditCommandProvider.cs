/*
 * Command provider for the picture editor. Its paste overrides pass straight through to the base.
 * The internal Core methods let code in this assembly call the base paste logic directly, and the
 * two getters expose the base clipboard image properties for ElrivioPictureEdit.CanPaste.
 */
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors.Controls;
using System.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image {
    using Image = System.Drawing.Image;
public class ElrivioPictureEditCommandProvider : PictureEditCommandProvider {
    public ElrivioPictureEditCommandProvider(DevExpress.XtraEditors.Controls.IPictureMenu owner) : base(owner) {
    }

    protected override void PasteSvgImage(SvgImage image) {
        base.PasteSvgImage(image);
    }

    protected override void PasteSvgImage(SvgImage image, string openFile) {
        base.PasteSvgImage(image, openFile);
    }

    /// <summary>
    /// The Core methods call the base implementation by name, so they bypass any later override of
    /// PasteSvgImage or PasteImage.
    /// </summary>
    internal void PasteSvgImageCore(SvgImage image) {
        base.PasteSvgImage(image);
    }
    internal void PasteSvgImageCore(SvgImage image, string openFile) {
        base.PasteSvgImage(image, openFile);
    }

    protected override void PasteImage(Image im) {
        base.PasteImage(im);
    }

    protected override void PasteImage(Image im, string openFile) {
        base.PasteImage(im, openFile);
    }

    internal void PasteImageCore(Image im) {
        base.PasteImage(im);
    }

    internal void PasteImageCore(Image im, string openFile) {
        base.PasteImage(im, openFile);
    }

    /// <summary>
    /// Returns the base ClipboardSvgImage; CanPaste treats a non-null result as pasteable content.
    /// </summary>
    public SvgImage GetClipBoardSvgImage() {
        return ClipboardSvgImage;
    }

    public Image GetClipBoardImage() {
        return ClipboardImage;
    }
}
}
