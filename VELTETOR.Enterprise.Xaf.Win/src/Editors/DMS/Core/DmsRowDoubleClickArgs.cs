/*
 * Event data for a row double-click, carrying a single ElrivioBaseObject fixed at construction.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    public class DmsRowDoubleClickArgs : EventArgs
    {
        public ElrivioBaseObject Object { get; }

        public DmsRowDoubleClickArgs(ElrivioBaseObject obj)
        {
            Object = obj;
        }
    }
}
