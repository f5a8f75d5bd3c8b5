// Stands in for DevExpress.ExpressApp's ViewShowingEventArgs and LoggingOffEventArgs, written from this project's
// callers: the arguments of the application's ViewShowing and LoggingOff events that 027 handles.
using System.ComponentModel;

namespace DevExpress.ExpressApp
{
    /// <summary>A view is about to be shown in a frame.</summary>
    public class ViewShowingEventArgs : System.EventArgs
    {
        public ViewShowingEventArgs(Frame targetFrame, View view, Frame sourceFrame)
        {
            TargetFrame = targetFrame;
            View = view;
            SourceFrame = sourceFrame;
        }

        public Frame TargetFrame { get; }
        public View View { get; }
        public Frame SourceFrame { get; }
    }

    /// <summary>The user is about to log off; set Cancel to stay logged on.</summary>
    public class LoggingOffEventArgs : CancelEventArgs
    {
        public LoggingOffEventArgs(object logonParameters, bool canCancel)
        {
            LogonParameters = logonParameters;
            CanCancel = canCancel;
        }

        public object LogonParameters { get; }
        public bool CanCancel { get; }
    }
}
