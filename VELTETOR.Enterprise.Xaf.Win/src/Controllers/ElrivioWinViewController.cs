/*
 * Base Win view controller that supplies the Win action factory, a cached typed application, and a
 * WinViewHolder for the current view. The holder is created per view, kept in a private property
 * and disposed before the base disposal runs. The list-editor queries read the holder's Tag and
 * return false whenever the holder, tag or wrapper is missing.
 */
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioWinViewController : ElrivioViewController
{
    protected WinViewHolder ViewHolder
    {
        get { return ViewHolderInternal; }
    }


    /// <summary>
    /// Set in CreateViewHolder and cleared in DisposeViewHolder. It is null when no view is held.
    /// </summary>
    private WinViewHolder ViewHolderInternal { get; set; }


    private BaseWinApplication? _elrivioApplication = null;
    /// <summary>
    /// Hides the base property with the Win application type. The value is computed on first access
    /// and then reused; a null result is recomputed on the next access.
    /// </summary>
    public new BaseWinApplication ElrivioApplication => _elrivioApplication ??=
                                                    Application.ToElrivioXafWinApplication();


    public ElrivioWinViewController() : base() { }


    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override XafActionFactory CreateXafActionFactory()
    {
        return new Actions.WinXafActionFactory(this);
    }


    protected override void DisposeInternal()
    {
        base.DisposeInternal();
    }


    protected override void DisposeViewHolder()
    {
        // Disposing and clearing the reference before the base cleanup means ViewHolder never
        // returns an already disposed holder.
        if (ViewHolderInternal is not null)
        {
            ViewHolderInternal.Dispose();
            ViewHolderInternal = null;
        }

        base.DisposeViewHolder();
    }


    protected override ViewHolder CreateViewHolder(DevExpress.ExpressApp.View view)
    {
        // The holder is stored so ViewHolder can return it as a WinViewHolder without a cast.
        ViewHolderInternal = new WinViewHolder(view);
        return ViewHolderInternal;
    }


    public bool IsGridLikeListEditor()
    {
        if (ViewHolder != null)
        {
            if (ViewHolder.Tag != null)
            {
                // Both Grid and GridLike count as grid-like here.
                return ViewHolder.Tag.ListEditorType == KnownListEditorType.Grid ||
                       ViewHolder.Tag.ListEditorType == KnownListEditorType.GridLike;
            }
        }

        return false;
    }


    public bool IsGridLikeListEditor(out IGridLikeListEditorWrapper? wrapper)
    {
        // Each of these out-overloads hands the check to the tag's ListEditorWrapper. Without a
        // holder, tag or wrapper they set the wrapper to null and return false.
        if ((ViewHolder != null) && (ViewHolder.Tag != null) &&
            (ViewHolder.Tag.ListEditorWrapper != null))
        {
            return ViewHolder.Tag.ListEditorWrapper
                .IsGridLikeListEditor(out wrapper);
        }

        wrapper = null;
        return false;
    }


    public bool IsGridListEditor(out IGridListWrapper? wrapper)
    {
        if ((ViewHolder != null) && (ViewHolder.Tag != null) &&
            (ViewHolder.Tag.ListEditorWrapper != null))
        {
            return ViewHolder.Tag.ListEditorWrapper
                .IsGridListEditor(out wrapper);
        }

        wrapper = null;
        return false;
    }


    public bool IsPivotGridListEditor(out IPivotGridListWrapper? wrapper)
    {
        if ((ViewHolder != null) && (ViewHolder.Tag != null) &&
            (ViewHolder.Tag.ListEditorWrapper != null))
        {
            return ViewHolder.Tag.ListEditorWrapper
                .IsPivotGridListEditor(out wrapper);
        }

        wrapper = null;
        return false;
    }
}
