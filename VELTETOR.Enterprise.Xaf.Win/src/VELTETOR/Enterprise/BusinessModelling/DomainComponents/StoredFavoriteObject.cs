/*
 * Represents one object in a favourites list as a row in which only the IsFavorite check box can
 * be edited. The name, owner and object id are fixed at construction time. The ImmediatePostData
 * attribute posts each check-box toggle right away, so a handler can react to it without a
 * separate save.
 */
#nullable enable
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("d2b6f011-2b32-4959-92da-b7cb818c2fb4")]
    [RemoveXafView(RemoveViewType.ObjectView)]
    public class StoredFavoriteObject : BaseNonPersistentClass {
        private bool isFavorite;

        [ImmediatePostData]
        [BooleanEditorOptions(GeneralCheckBoxStyle.CheckBoxWithInlineCaption)]
        public bool IsFavorite {
            get => isFavorite;
            set => SetPropertyValue(nameof(IsFavorite), ref isFavorite, value);
        }

        public string Name { get; }

        public string ObjectOwner { get; }

        /// <summary>
        /// Internal, so only code in this assembly can map the row back to the stored object id.
        /// </summary>
        internal int ObjectId { get; }

        public StoredFavoriteObject(IElrivioSession session, int objectId, bool isFavorite, string name, string objectOwner) : base(session) {
            // Writes the field directly instead of going through SetPropertyValue, so constructing
            // the object raises no property change for the initial favourite state.
            this.isFavorite = isFavorite;
            ObjectOwner = objectOwner;
            ObjectId = objectId;
            Name = name;
        }
    }
}
