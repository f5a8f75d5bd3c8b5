/*
 * Sets full-text search to look only in the list view's visible columns, and exposes the base
 * filter controller as an IElrivioController.
 */
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioFilterController : FilterController, IElrivioController
{
    public bool ShowActionsInPermissionLookup => false;


    public ElrivioFilterController() : base()
    {
        this.FullTextSearchTargetPropertiesMode = FullTextSearchTargetPropertiesMode.VisibleColumns;
    }
}
