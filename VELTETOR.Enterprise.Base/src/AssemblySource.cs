using System;
namespace VELTETOR.Enterprise
{
    /// <summary>
    /// VELTETOR is 0, so a HasFlag test for it is always true; test equality instead.
    /// </summary>
    [Flags]
    public enum AssemblySource
    {
        //Default
        VELTETOR = 0,
        DevExpress = 1,
        // The project's own assemblies that hold the task-server jobs and notification handlers
        Notifications = 2,
        // The application's XAF module assemblies (XAF.Module, XAF.Module.Win) besides the VELTETOR ones
        Modules = 4
    }
}
