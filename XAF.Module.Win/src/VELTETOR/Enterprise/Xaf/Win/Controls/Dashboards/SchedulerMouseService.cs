/*
 * Replaces a scheduler's mouse handler service so that, in the Timeline view, Ctrl plus wheel
 * zooms the time scale, Shift plus wheel scrolls through time, and the wheel alone scrolls through
 * resources. Register swaps the service in and wraps the previous one, so other views and other
 * mouse events still go through it. CustomMouseHandler exposes the protected scroll and zoom
 * routines of the WinForms scheduler handler for this dispatch.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

using DevExpress.Portable.Input;
using DevExpress.Services;
using DevExpress.Utils;
using DevExpress.Utils.KeyboardHandler;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Native;
using System.Windows.Forms;

public class SchedulerMouseService : MouseHandlerServiceWrapper
{
    CustomMouseHandler MouseHandler { get; }
    SchedulerControl SchedulerControl { get; }
    KeyEventArgs? PressedKey { get; set; }

    public SchedulerMouseService(SchedulerControl schedulerContol, IMouseHandlerService service)
        : base(service)
    {
        this.SchedulerControl = schedulerContol;
        // The handler is initialized and put in its default state here, so it is ready before
        // OnMouseWheel passes it the first wheel event.
        this.MouseHandler = new CustomMouseHandler(schedulerContol);
        this.MouseHandler.Initialize();
        this.MouseHandler.SwitchToDefaultState();
    }

    public override void OnMouseWheel(PortableMouseEventArgs e)
    {
        if (this.SchedulerControl.ActiveViewType != SchedulerViewType.Timeline)
        {
            base.OnMouseWheel(e);
            return;
        }

        // The Ctrl state is read from the handler, while the Shift state is read from the static
        // KeyboardHandler.
        if (this.MouseHandler.IsControlPressed)
        {
            this.MouseHandler.PerformZoomScroll(e);
        }
        else if (KeyboardHandler.IsShiftPressed)
        {
            this.MouseHandler.PerformDateTimeScroll(e);
        }
        else
        {
            this.MouseHandler.PerformResourceScroll(e);
        }
    }

    public static void Register(SchedulerControl schedulerControl)
    {
        var service = schedulerControl.GetService(typeof(IMouseHandlerService)) as IMouseHandlerService;
        // The existing service is removed before the wrapper is added, so the control holds only
        // one IMouseHandlerService registration.
        if (service != null)
            schedulerControl.RemoveService(typeof(IMouseHandlerService));
        var cs = new SchedulerMouseService(schedulerControl, service);
        schedulerControl.AddService(typeof(IMouseHandlerService), cs);
    }
}

public class CustomMouseHandler : WinFormsSchedulerMouseHandler
{
    SchedulerControl SchedulerControl { get; }

    public CustomMouseHandler(SchedulerControl control)
        : base(control)
    {
        this.SchedulerControl = control;
    }

    public void PerformDateTimeScroll(PortableMouseEventArgs e)
    {
        base.PerformWheelScroll(e);
    }

    public void PerformZoomScroll(PortableMouseEventArgs e)
    {
        base.PerformWheelZoom(e);
    }

    public void PerformResourceScroll(PortableMouseEventArgs e)
    {
        // A positive delta (wheel turned away from the user) scrolls back to earlier resources; a
        // negative or zero delta scrolls forward.
        if (e.Delta > 0)
        {
            base.ScrollResourceBackward(e);
        }
        else
        {
            base.ScrollResourceForward(e);
        }
    }
}
