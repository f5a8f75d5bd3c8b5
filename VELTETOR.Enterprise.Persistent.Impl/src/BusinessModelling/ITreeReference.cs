/*
 * Persistent record that joins two hierarchy-supporting objects as child and parent, so each
 * record describes one edge of a tree.
 */
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface ITreeReference : IElrivioXPObject
    {
        IHierarchySupported Child { get; set; }
        IHierarchySupported Parent { get; set; }
    }
}
