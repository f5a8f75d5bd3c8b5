/*
 * Wraps one LayoutInfoItem as a non-persistent row that has a display name and a full name. The
 * caller creates the object, then calls Init with the layout item, which fills both names from it.
 * Until Init runs, Name, FullName and Item are all null.
 */
#nullable enable
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("112b7fd7-771f-4969-afbf-6a03bf1ad3cd")]
    public class InfoGroupLayoutItem : BaseNonPersistentClass {
        public string Name { get; set; }

        public string FullName { get; set; }

        [Browsable(false)]
        public LayoutInfoItem Item { get; set; }

        public InfoGroupLayoutItem(Session session) : base(session) { }

        public InfoGroupLayoutItem(IElrivioSession session) : base(session) { }

        /// <summary>
        /// item must not be null, and neither may its Model when PropertyEditorModel is null. For
        /// an item with no property editor model, Name and FullName both become Item.Model.Id.
        /// </summary>
        public void Init(LayoutInfoItem item) {
            Item = item;
            Name = Item.PropertyEditorModel?.Caption ?? Item.Model.Id;
            FullName = Item.PropertyEditorModel?.PropertyName ?? Item.Model.Id;
        }
    }
}
