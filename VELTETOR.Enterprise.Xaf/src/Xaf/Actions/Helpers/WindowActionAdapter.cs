/*
 * Serves actions hosted by an ElrivioWindowController, which has no current view. Every
 * object-space request creates a new one from the application, with no current-view object space
 * and no prior modifications. Each such object space is marked for disposal.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Actions.Helpers;

public class WindowActionAdapter : ActionAdapter
{
    private ElrivioWindowController Controller { get; }

    public WindowActionAdapter(ElrivioWindowController controller)
    {
        Controller = controller;
    }

    /// <summary>
    /// The options are ignored, so every object-space type gets a new object space.
    /// </summary>
    public override IElrivioObjectSpace GetObjectSpace(ActionOptionsObjectSpace options)
    {
        return Controller.Application.CreateElrivioObjectSpace();
    }

    public override IElrivioObjectSpace? GetObjectSpaceFromTheCurrentView()
    {
        return null;
    }

    public override bool IsObjectSpaceModified()
    {
        return false;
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
    /// The result is always true, because GetObjectSpace only ever hands out new object spaces.
    /// </summary>
    public override bool ShouldDisposeObjectSpace(ActionOptionsObjectSpace options)
    {
        return true;
    }
}
