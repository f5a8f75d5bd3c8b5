/*
 * Serves actions hosted by an ElrivioViewController. The application, controller and object space
 * all come from that controller. GetObjectSpace maps the configured object-space type to the
 * controller's own object space, a nested one, or a newly created one. ShouldDisposeObjectSpace
 * matches that mapping, so only object spaces created for the action are disposed.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Helpers;

public class ViewActionAdapter : ActionAdapter
{
    private ElrivioViewController Controller { get; }

    public ViewActionAdapter(ElrivioViewController controller)
    {
        Controller = controller;
    }

    public override XafApplication GetApplication()
    {
        return Controller.Application;
    }

    public override Controller GetController()
    {
        return Controller;
    }

    /// <summary>
    /// This reads View.ObjectSpace directly and does not make GetObjectSpace's View check.
    /// </summary>
    public override IElrivioObjectSpace? GetObjectSpaceFromTheCurrentView()
    {
        return Controller.View.ObjectSpace.ToElrivioObjectSpace();
    }

    public override bool IsObjectSpaceModified()
    {
        // With no object space, this reports unmodified.
        return Controller.ObjectSpace?.IsModified ?? false;
    }

    public override IElrivioObjectSpace GetObjectSpace(ActionOptionsObjectSpace options)
    {
        // The View check runs before the ObjectSpace check, so a controller missing both reports
        // the missing View.
        if (Controller.View == null)
        {
            throw new InvalidOperationException(
                $"View controller '{Controller.GetType().Name}' doesn't have assigned View!");
        }

        if (Controller.ObjectSpace == null)
        {
            throw new InvalidOperationException(
                $"View controller '{Controller.GetType().Name}' doesn't have a ObjectSpace!");
        }

        // Root and SharedObjectSpace return the controller's existing object space. Nested creates
        // a child of that space. New and Filtered create a fresh object space from the
        // application. Any other value throws.
        return options.ObjectSpaceType switch
        {
            ActionObjectSpaceType.Root or ActionObjectSpaceType.SharedObjectSpace => Controller.ObjectSpace,
            ActionObjectSpaceType.Nested => Controller.ObjectSpace.CreateNestedObjectSpace(),
            ActionObjectSpaceType.New or ActionObjectSpaceType.Filtered => Controller.Application.CreateElrivioObjectSpace(),
            _ => throw ElrivioNotSupportedException.Create(options.ObjectSpaceType)
        };
    }

    public override bool ShouldDisposeObjectSpace(ActionOptionsObjectSpace options)
    {
        // The result is true for every type except Root and SharedObjectSpace, whose object space
        // belongs to the controller and must stay alive.
        return options.ObjectSpaceType is not (ActionObjectSpaceType.Root or ActionObjectSpaceType.SharedObjectSpace);
    }
}
