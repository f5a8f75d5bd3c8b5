/*
 * Lets the user edit the documentation page name from a view's context-help model. The constructor
 * copies the name from the view model into DocumentationPageName, and Save writes the edited value
 * back, so edits reach the model only when Save is called.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContextHelp;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Persistent.Impl.UI;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

[DomainComponent]
[TypeId("42f28c57-0f36-4105-9578-942c439efa3f")]
[RemoveXafView(RemoveViewType.ShowInDashboard)]
public class DocumentationPageToView : BaseNonPersistentClass, IModelContextHelp, IDisabledRefreshAction
{
    public string? DocumentationPageName { get; set; }
    public View View { get; }

    public DocumentationPageToView(Session session, View view) : base(session)
    {
        // Throws InvalidOperationException for a null view or for a view whose model does not
        // implement IModelContextHelp, so every constructed object has a non-null View.
        if (view?.Model is not IModelContextHelp modelContextHelp)
        {
            throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessObjects_DocumentationPageToView_DocumentationPageToView_ViewNullException);
        }
        
        View = view;
        DocumentationPageName = modelContextHelp.DocumentationPageName;
    }

    public void Save()
    {
        if (View?.Model is IModelContextHelp modelContextHelp)
        {
            modelContextHelp.DocumentationPageName = DocumentationPageName;
        }
    }
}
