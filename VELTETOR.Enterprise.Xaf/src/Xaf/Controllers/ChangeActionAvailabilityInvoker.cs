/*
 * Lists the events that can trigger a change in action availability, from creation of the
 * controller's controls to a reload of the object space.
 */
namespace VELTETOR.Enterprise.Xaf.Controllers
{
    public enum ChangeActionAvailabilityInvoker
    {
        ControllerControlsCreated = 0,
        DetailViewCurrentObjectChanged = 1,
        ObjectSpaceCommited = 2,
        ListViewSelectionChanged = 3,
        FrameViewChanged = 4,
        ObjectSpaceReloaded = 5
    }
}
