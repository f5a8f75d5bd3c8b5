/*
 * Adds a "load schema" popup action to views of CustomPropertySchema that copies properties from
 * other schemas into the current one. When the custom-properties module is inactive the whole
 * controller is switched off. The popup lists schemas in the action's object space. On execute the
 * chosen schemas are brought into that same space and passed to the current schema's LoadSchema,
 * and the user is warned when some properties were skipped.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Security;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class CustomPropertySchemaWinViewController : ElrivioWinViewController
{
    public ElrivioPopupWindowAction LoadCustomPropertySchemaAction { get; private set; }

    public CustomPropertySchemaWinViewController() : base()
    {
        this.TargetObjectType = typeof(CustomPropertySchema);
    }


    protected override void OnActivated()
    {
        base.OnActivated();

        // The module's inactive message serves as the Active key, so the reason the controller is
        // off can be read from that entry.
        if (!ElrivioApplication.ElrivioModules.CustomProperties.IsActive)
        {
            String inactiveMessage = ElrivioApplication.ElrivioModules.CustomProperties.GetInactiveMessage();
            this.Active[inactiveMessage] = false;
        }
    }


    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // The action asks for exactly one current schema, which becomes the target of the load.
        LoadCustomPropertySchemaAction = factory
            .CreatePopupWindowAction(nameof(LoadCustomPropertySchemaAction), SecurityMode.Always)
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .SetCategory("Edit")
            .SetObjectSpaceType(ActionObjectSpaceType.Filtered)
            .OnCreatePopupWindow(LoadSchemaAction_OnCreatePopupWindow)
            .OnExecute(LoadSchemaAction_OnExecute)
            .WithoutSavedObjectSpaceCriteria()
            .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.Never)
            .Build();
    }


    private void LoadSchemaAction_OnExecute(PopupWindowExecuteContext context)
    {
        // The selected popup objects are mapped into context.ObjectSpace, so the sources and the
        // target schema share one object space during LoadSchema.
        CustomPropertySchema[] schemas = context
            .GetPopupWindowSelectedObjects<CustomPropertySchema>()
            .Select(i => context.ObjectSpace.GetObject<CustomPropertySchema>(i))
            .ToArray();

        CustomPropertySchema toSchema = GetCurrentObject<CustomPropertySchema>(context.ObjectSpace);
        LoadCustomPropertySchemaResult result = toSchema.LoadSchema(schemas);

        // Properties that do not fit the target type are reported only as a count. For example,
        // with 3 skipped the warning says "celkem 3" and names the class caption of the target
        // schema's SupportedObjectType.
        if (result.SkippedProperties.Count > 0)
        {
            String className = CaptionHelper.GetClassCaption(toSchema.SupportedObjectType.GetFullName());
            String message = $"Některé vlastnosti/výrazy byly při načítání " +
                             $"přeskočeny (celkem {result.SkippedProperties.Count}), jelikož " +
                             $"nejsou kompatibilní s typem {className}.";

            Application.ShowAlert(message, level: Enterprise.UI.Alert.ElrivioAlertLevel.Warning);
        }
    }


    private void LoadSchemaAction_OnCreatePopupWindow(PopupWindowCreateContext context)
    {
        // A non-root list view of all CustomPropertySchema objects, built on the action's object
        // space, is what the popup shows for picking source schemas.
        ListView listView = Application.CreateListView(context.ObjectSpace,
            typeof(CustomPropertySchema), isRoot: false);

        context.ObjectToShow = listView;
    }
}
