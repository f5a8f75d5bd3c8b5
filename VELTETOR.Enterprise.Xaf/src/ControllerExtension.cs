/*
 * Reports where a controller's frame sits in the UI (a nested frame, a lookup control or a lookup
 * window) by checking the frame type and its template context. FindMasterObject uses that answer
 * to pick which View extension finds the master object. IsLookup is the shared test that the three
 * named lookup helpers call with different flag pairs.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise
{
    public static class ControllerExtension
    {
        /// <summary>
        /// Returns null when the frame is neither a lookup control nor nested. The lookup-control
        /// branch is tested first, so it wins. The object space is passed on only in the nested
        /// case.
        /// </summary>
        public static object FindMasterObject(this ViewController controller, IElrivioObjectSpace objectSpace = null)
        {
            object masterObject = null;
            if (controller.IsLookupControl())
            {
                masterObject = controller.View.FindMasterObjectFromLookupListView();
            }
            else if (controller.IsNestedFrame())
            {
                masterObject = controller.View.FindMasterObjectFromNestedListView(objectSpace);
            }
            return masterObject;
        }

        public static bool IsNestedFrame(this Controller controller)
            =>controller.Frame != null && controller.Frame is NestedFrame;

        /// <summary>
        /// Items selection in lookup window
        /// </summary>
        public static bool IsLookupWindow(this Controller controller)
            => controller.IsLookup(false, true);

        /// <summary>
        /// Lookup control in the parent view (lookup property control)
        /// </summary>
        public static bool IsLookupControl(this Controller controller)
            => controller.IsLookup(true, false);


        /// <summary>
        /// Items selection in lookup window or lookup control in the parent view (lookup property control)
        /// </summary>
        public static bool IsLookupView(this Controller controller)
            => controller.IsLookup(true, true);


        /// <summary>
        /// The flags choose which contexts count: (true, true) matches either context, (false,
        /// true) matches only LookupWindow, (true, false) matches only LookupControl, and (false,
        /// false) always gives false. A null frame or a null context also gives false.
        /// </summary>
        public static bool IsLookup(this Controller controller, bool isControl, bool isWindow)
        {
            if (controller.Frame != null && controller.Frame.Context != null)
            {
                bool isLookupControl = controller.Frame.Context == DevExpress.ExpressApp.TemplateContext.LookupControl;
                bool isLookupWindow = controller.Frame.Context == DevExpress.ExpressApp.TemplateContext.LookupWindow;

                bool b = false;

                if (isControl && isWindow)
                {
                    b = isLookupControl || isLookupWindow;
                }
                else if (isControl == false && isWindow)
                {
                    b = isLookupWindow;
                }
                else if (isControl && isWindow == false)
                {
                    b = isLookupControl;
                }
                return b;
            }
            return false;
        }
    }
}
