/*
 * Works on NewLinkDialog detail views: pre-fills TargetLink from the clipboard when the view's
 * controls are created, and offers a popup action that calls ConvertToValidLink on the current
 * object.
 */
using System.Windows.Forms;

using DevExpress.ExpressApp;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Configuration;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class NewLinkDialogDetailViewController : ElrivioWinViewController
{
    #region Actions

    public ElrivioSimpleAction ConvertToValidLinkAction { get; private set; }

    #endregion

    public NewLinkDialogDetailViewController()
        : base()
    {
        TargetObjectType = typeof(NewLinkDialog);
        TargetViewType = ViewType.DetailView;
    }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        ConvertToValidLinkAction = factory.CreateSimpleAction(nameof(ConvertToValidLinkAction))
            .SetCategory("PopupActions")
            .OnExecute(_ =>
            {
                // If the current object is not a NewLinkDialog, the action does nothing.
                if (GetCurrentObject() is NewLinkDialog instance)
                    instance.ConvertToValidLink();
            })
            .Build();
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // This runs each time the controls are created, so a URL on the clipboard replaces any
        // TargetLink already set.
        ExtractUrlFromClipboard();
    }

    private void ExtractUrlFromClipboard()
    {
        // Only plain-text clipboard content is read. Text that fails the URL check leaves
        // TargetLink unchanged.
        if (Clipboard.ContainsText(TextDataFormat.Text))
        {
            var clipboardContent = Clipboard.GetText(TextDataFormat.Text);
            if (StringUtils.IsValidUrl(clipboardContent))
            {
                if (View.GetCurrentObject() is NewLinkDialog instance)
                    instance.TargetLink = clipboardContent;
            }
        }
    }
}
