/*
 * Plain data row that describes one XAF view by its name, type name and five flags: abstract,
 * enterprise view, new layout, frozen and locked. It has no behaviour of its own, so every value
 * comes from whoever creates the row.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("6d62aff6-fe03-4515-a389-1b86fc34d9c4")]
    [RemoveXafView(RemoveViewType.ObjectView)]
    public class XafViewInfo : VELTETOR.Enterprise.BusinessModelling.BaseNonPersistentClass {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public bool IsAbstract { get; set; }

        public bool IsEnterpriseView { get; set; }

        public bool HasNewLayout { get; set; }

        public bool IsFrozen { get; set; }

        public bool IsLocked { get; set; }

        public XafViewInfo(VELTETOR.Enterprise.Xpo.IElrivioSession session) : base(session) { }
    }
}
