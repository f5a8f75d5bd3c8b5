// Stands in for DevExpress.XtraNavBar (the navigation bar of groups and items), written from this project's callers.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
    public class NavBarControl : Control
    {
        public NavBarGroupCollection Groups { get; } = new NavBarGroupCollection();
        public NavBarGroup ActiveGroup { get; set; }
    }

    public class NavBarGroup : Component
    {
        public string Caption { get; set; }
        public bool Expanded { get; set; }
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
        public NavBarGroupControlContainer ControlContainer { get; set; }
    }

    public class NavBarGroupControlContainer : ContainerControl { }

    public class NavBarGroupCollection : Collection<NavBarGroup> { }

    public class NavBarGroupEventArgs : EventArgs
    {
        public NavBarGroupEventArgs(NavBarGroup group) { Group = group; }
        public NavBarGroup Group { get; }
    }
}
