// Stands in for DevExpress.XtraNavBar (the navigation bar of groups and items), written from this project's callers.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
    public class NavBarControl : Control
    {
        NavBarGroup activeGroup;
        public NavBarGroupCollection Groups { get; } = new NavBarGroupCollection();

        /// <summary>The open group; setting another raises ActiveGroupChanged.</summary>
        public NavBarGroup ActiveGroup
        {
            get => activeGroup;
            set { if (activeGroup == value) return; activeGroup = value; ActiveGroupChanged?.Invoke(this, new NavBarGroupEventArgs(value)); }
        }

        public event NavBarGroupEventHandler ActiveGroupChanged;
    }

    public delegate void NavBarGroupEventHandler(object sender, NavBarGroupEventArgs e);

    /// <summary>The control the nav bar adds for a group's container; the container is its first child.</summary>
    public class NavBarGroupControlContainerWrapper : ContainerControl
    {
        public NavBarGroupControlContainerWrapper(NavBarGroupControlContainer controlContainer)
        {
            ControlContainer = controlContainer;
            if (controlContainer != null) { controlContainer.Dock = DockStyle.Fill; Controls.Add(controlContainer); }
        }

        public NavBarGroupControlContainer ControlContainer { get; }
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
