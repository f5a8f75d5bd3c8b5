/*
 * Adds a single-selection action to views of any object implementing ICronExpressionOwner that
 * replaces the current object's cron expression with one picked from a template. The action
 * handler asks the user for a CronExpressionTemplate, writes the template's expression and name
 * onto the current object in the view's object space, and in a root list view commits and
 * refreshes straight away.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Win.Code.Cron;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

/// <summary>
/// Controller na generickou akci změny cron výrazu v libovolné objektové třídě,
/// která implementuje interface <see cref="ICronExpressionOwner" />.
/// 
/// akce je volatelná pouze při jednom vybraném záznamu
/// </summary>
public class CronExpressionOwnerViewController : ElrivioWinViewController
{
    public ElrivioSimpleAction ChangeCronExpressionAction { get; private set; }

    public CronExpressionOwnerViewController() : base()
    {
        this.TargetObjectType = typeof(ICronExpressionOwner);
    }


    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // SecurityMode.Never and RequireSingleObject apply here, so the handler always gets
        // exactly one current object to change.
        ChangeCronExpressionAction = factory
            .CreateSimpleAction("ChangeCronExpression", SecurityMode.Never)
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .WithoutWaitForm()
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(ChangeCronExpressionActionOnExecute)
            .Build();

    }


    private void ChangeCronExpressionActionOnExecute(SimpleExecuteContext context)
    {
        // A null template means the user picked nothing, and then the object is left unchanged.
        CronExpressionTemplate? template = CronExpressionTemplateViewHandler.AskForTemplate(ObjectSpace, Application);

        if (template is not null)
        {
            ICronExpressionOwner? target = GetCurrentObject() as ICronExpressionOwner;

            if (target is not null)
            {
                //focused object
                ICronExpressionOwner fTarget = ObjectSpace.GetObject(target);
                fTarget.CronExpression = template.CronExpression;
                // The template's Name becomes the owner's CronDescription, so the description
                // always matches the chosen template.
                fTarget.CronDescription = template.Name;

                //no save requested
                if (this.IsListView() && !ObjectSpace.IsNested)
                {
                    this.ObjectSpace.CommitChanges();
                    this.View.Refresh();
                }
            }
        }
    }
}
