/*
 * Image combo box parts whose view info replaces the base context-image padding with a value
 * computed by PaddingUtils. The value is recalculated at construction and again whenever the
 * default look-and-feel style changes. The repository item always creates this view info, and it
 * raises EditorCreated whenever it creates an ImageComboBoxEdit.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.ComboBox;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using Padding = System.Windows.Forms.Padding;

public class ElrivioImageComboBoxEdit : ImageComboBoxEdit
{
    protected override BaseEditViewInfo EditViewInfo => base.EditViewInfo; // https://supportcenter.devexpress.com/ticket/details/t1185066/include-sticky-controls-padding-in-the-calculation-of-the-comboboxpixelsstartpadregular-op
}

public class ElrivioImageComboBoxEditViewInfo : ImageComboBoxEditViewInfo
{
    /// <summary>
    /// Returns the cached value from UpdateImagePadding, not the base padding.
    /// </summary>
    public override Padding ContextImagePadding => ContextImagePaddingCore;
    private Padding ContextImagePaddingCore { get; set; }
    protected override Padding MaskBoxPadding => base.MaskBoxPadding; // https://supportcenter.devexpress.com/ticket/details/t1185066/include-sticky-controls-padding-in-the-calculation-of-the-comboboxpixelsstartpadregular-op

    public ElrivioImageComboBoxEditViewInfo(RepositoryItem item)
        : base(item) // https://supportcenter.devexpress.com/ticket/details/t1185066/include-sticky-controls-padding-in-the-calculation-of-the-comboboxpixelsstartpadregular-op
    {
        // The static default look-and-feel event keeps a reference to this view info until Dispose
        // unsubscribes.
        DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
        UpdateImagePadding();
    }

    private void Default_StyleChanged(Object? sender, EventArgs e)
    {
        UpdateImagePadding();
    }

    private void UpdateImagePadding()
    {
        // Reads base.ContextImagePadding so the helper gets the unadjusted value; reading the
        // override would feed the already adjusted value back into the calculation.
        ContextImagePaddingCore = VELTETOR.Enterprise.Xaf.Win.Code.PaddingUtils.CalculateContextImagePadding(base.ContextImagePadding);
    }

    public override void Dispose()
    {
        DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
        base.Dispose();
        GC.SuppressFinalize(this);
    }
}

public class ElrivioRepositoryItemImageComboBox : RepositoryItemImageComboBox
{
    /// <summary>
    /// Raised with the new editor, but only when the base creates an ImageComboBoxEdit.
    /// </summary>
    public event EventHandler<ImageComboBoxEdit>? EditorCreated;

    public override BaseEdit CreateEditor()
    {
        var result = base.CreateEditor();

        if (result is ImageComboBoxEdit edit)
        {
            EditorCreated?.Invoke(this, edit);
        }

        return result;
    }

    public override BaseEditViewInfo CreateViewInfo()
    {
        return new ElrivioImageComboBoxEditViewInfo(this);
    }
}
