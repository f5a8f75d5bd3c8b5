/*
 * Shared base for list views shown as a grid or a tree list. Each activation resets the
 * customization form flag, and once the view's controls exist it adjusts tooltips and anchors
 * columns from the model. It also offers helpers that other view logic builds on: filling a
 * language combo box, caching the empty-list text, rolling back changes when a dialog is
 * cancelled, and sizing and placing the column customization form the first time it is shown after
 * activation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.ReportsV2.Win;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Customization;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.NonPersistent;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

/// <summary>
/// Společný objekt pro komponenty GridView a TreeView
/// </summary>
public class BaseGridLikeViewLogic : ElrivioWinViewLogic
{
    protected bool IsCustomizationFormShowed { get; set; }

    public BaseGridLikeViewLogic()
    {
        ViewType = ViewType.ListView;
    }

    #region Methods

    protected override void OnActivated()
    {
        base.OnActivated();
        // Cleared on each activation so ShowCustomizationForm resizes and repositions the form
        // again the next time it is called.
        IsCustomizationFormShowed = false;
    }

    protected override void OnViewControlsCreated()
    {
        //Griedlike component
        base.OnViewControlsCreated();
        if (IsGridLikeListEditor(out var component))
        {
            component.AdjustTooltipTexts();
            component.AnchorColumnsByModel();
        }
    }
    #endregion

    protected void DialogController_Cancelling(object sender, EventArgs e)
    {
        // The sender is expected to be a controller in a dialog frame; any other sender fails the
        // cast. Switching to AutoRollback makes the frame's modifications controller discard
        // pending changes on cancel instead of asking to save them.
        Controller dialogController = (Controller)sender;
        ModificationsController controller = dialogController.Frame.GetController<ModificationsController>();
        controller.ModificationsHandlingMode = ModificationsHandlingMode.AutoRollback;
    }



    protected void FillLanguageComboBox(ElrivioComboBoxObject<string> items)
    {
        //Language
        string currentLang = GeneralWinMainWindowController.GetCurrentAspectFromModel((ModelApplicationBase)Application.Model);

        // The Default entry carries an empty value and is flagged when the current aspect is
        // "default". Each supported language follows with its translated title, flagged when its
        // code equals the current aspect.
        items.AddItem("Default", string.Empty, currentLang == "default");
        foreach (ElrivioLanguage lang in ((BaseWinApplication)Application).GetSupportedLanguages())
        {
            string langCode = lang.ToCode();
            string title = XpoCache.FindTranslation(lang);
            items.AddItem(title, langCode, currentLang == langCode);
        }
    }

    protected string NoDataText { get; set; }
    protected Color? TextColor { get; set; }

    protected string GetNoDataText()
    {
        // The result is cached, including an empty string, so later calls return immediately
        // without reading the model again.
        if (NoDataText != null) return NoDataText;

        var text = string.Empty;
        if (IsListView(out var listView))
        {
            // In a lookup frame, the hosting property editor's own empty text takes precedence. If
            // it is blank, the lookup list view's model text is used.
            if (Frame is NestedFrame nestedFrame && (Frame.Context == TemplateContext.LookupControl || Frame.Context == TemplateContext.LookupWindow))
            {
                if (nestedFrame.ViewItem is PropertyEditor propertyEditor
                    && propertyEditor.Model is IModelMemberEmptyDataText model && !string.IsNullOrWhiteSpace(model.EmptyDataText))
                {
                    text = model.EmptyDataText;
                }
                else //WinLookupPropertyEditor
                {
                    if (listView.Model is IElrivioModelListViewWin winListViewModel)
                        text = winListViewModel.EmptyDataText;
                }
            }
            else
            {
                if (listView.Model is IElrivioModelListViewWin winListViewModel2)
                    text = winListViewModel2.EmptyDataText;
            }
        }

        // Whitespace-only text is stored as an empty string, so callers only need to test for
        // empty.
        if (string.IsNullOrWhiteSpace(text))
            NoDataText = string.Empty;
        else
            NoDataText = text;

        return NoDataText;
    }

    public void ShowCustomizationForm()
    {
        // A direct cast, so calling this on a view that is not a ListView throws.
        DevExpress.ExpressApp.ListView view = (DevExpress.ExpressApp.ListView)View;

        // The adjustment runs once per activation and only inside a WinWindow. Later calls do
        // nothing until OnActivated clears the flag.
        if (!IsCustomizationFormShowed)
        {
            if (Frame is WinWindow winWindow)
            {
                CustomizationFormBase customizationForm = null;
                System.Windows.Forms.Control sourceControl = null;
                if (IsGridListEditor(out var component))
                {
                    customizationForm = component.GridView.CustomizationForm;
                    sourceControl = component.GridView.GridControl;
                }
                else if (IsGridLikeListEditor(out var component2) && component2.Control is TreeList tree)
                {
                    //TreeList
                    customizationForm = tree.CustomizationForm;
                    sourceControl = tree;
                }
                else
                {
                    throw new NotSupportedException($"CustomizationFrom není v rámci pohledu (ListView) s ID: {view.Id} podporován. Pravděpodobně nepoužívá k zobrazení komponenty GridView nebo TreeList.");
                }

                int mainFormSize = 0;

                if (Application != null && Application.MainWindow != null && Application.MainWindow.Template != null)
                    mainFormSize = ((Form)Application.MainWindow.Template).Height;

                // The target height is half the main form's height, with a minimum of 300. For
                // example, a 900 pixel main form gives 450, while a 500 pixel form gives 250,
                // which is raised to 300.
                int height = mainFormSize / 2;
                if (height < 300) height = 300;

                int currentHeight = customizationForm.Height;
                // The form is moved up by as much as it grows, so its bottom edge stays in place.
                // For example, Y 600, current height 200 and new height 450 give 600 − 250 = 350.
                int newLocation = customizationForm.Location.Y - (height - currentHeight);
                customizationForm.Height = height;
                // When moving up would put the top above 50 and the window is taller than the new
                // height, the form is instead aligned from its old bottom edge against the source
                // control's height. For example, Y 100, current height 200, new height 450 and
                // control height 250 first give −150, which is then replaced by 100 + 200 − 250 =
                // 50.
                if (newLocation < 50 && winWindow.Form.Height - height > 0)
                {
                    newLocation = customizationForm.Location.Y + currentHeight - sourceControl.Height;
                }

                customizationForm.Location = new Point(customizationForm.Location.X, newLocation);


                IsCustomizationFormShowed = true;
            }
        }
    }
}
