// Stands in for DevExpress.Xpo.XPBaseCollection.SuspendChangedEvents/ResumeChangedEvents (holding back the
// collection's change notifications during a batch of changes), written from this project's callers.
using System.ComponentModel;

namespace DevExpress.Xpo
{
    public abstract partial class XPBaseCollection
    {
        private int changedEventsSuspended;
        private bool changedWhileSuspended;

        /// <summary>Holds back CollectionChanged and ListChanged until as many ResumeChangedEvents calls.</summary>
        public void SuspendChangedEvents() => changedEventsSuspended++;

        /// <summary>Lets the change notifications through again; when changes were held back, one list reset is raised.</summary>
        public void ResumeChangedEvents()
        {
            if (changedEventsSuspended > 0 && --changedEventsSuspended == 0 && changedWhileSuspended)
            {
                changedWhileSuspended = false;
                listChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        /// <summary>Whether notifications are held back now (the change is remembered then).</summary>
        private bool ChangedEventsSuspended()
        {
            if (changedEventsSuspended == 0)
            {
                return false;
            }

            changedWhileSuspended = true;
            return true;
        }
    }
}
