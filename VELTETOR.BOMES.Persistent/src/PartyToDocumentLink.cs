/*
 * Links a document record to a Party and exposes that party to the shared document-link base as
 * the link's owner. The owner is held as an object reference, and PartyRefId offers the same owner
 * as a nullable integer key whose setter looks the party up in the session. Views default to not
 * allowing edits, and RegisterEntity repeats the attribute settings for the model builder while
 * declaring Party as the aggregated side of the "Party-DocumentLinks" association.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Utils;
using System;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.Persistent.Validation;

namespace VELTETOR.BOMES.Persistent
{
	#region
	[ModelDefault("AllowEdit", "False")]
	[ModelDefault("IsVisibleInDashboards", "True")]
	[MapInheritance(MapInheritanceType.ParentTable)]
	[OptimisticLocking(false), DeferredDeletion(false)]
	#endregion
	public sealed class PartyToDocumentLink : DocumentLink, IDocumentLink
	{
        #region properties

        /// <summary>
        /// Backing field for Party; it is changed only through SetPropertyValue, so each assignment
        /// raises change notification.
        /// </summary>
        private Party party;
        public const string PartyPropertyName = nameof(PartyToDocumentLink.Party);
		/// <summary>
		/// Validation on save rejects a link with no Party, because null values are not skipped.
		/// </summary>
		[RuleRequiredField("VR_PartyToDocumentLink_Party_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = ""), Association("Party-DocumentLinks")]
		public Party Party
		{
			get { return party; }
			set { SetPropertyValue(PartyPropertyName, ref party, value); }
        }
        /// <summary>
        /// Hidden from the UI and excluded from cloning; in criteria it resolves to Party.Id, so it
        /// never holds a value apart from Party.
        /// </summary>
        [Browsable(false), NonCloneable, PersistentAlias(nameof(Party) + "." + nameof(Id)), RefId]
        public int? PartyRefId
        {
            get
            {
                // Null while no party is assigned.
                return Party?.Id;
            }
            set
            {
                // During loading the incoming key is discarded, so restoring the object does no
                // session lookup and Party keeps the loaded value.
                if (IsLoading)
                    return;
                // Null clears the owner; a key with no matching Party, for example 42 when no such
                // record exists, throws InvalidOperationException and Party stays as it was.
                if (value == null)
                    Party = null;
                else
                    Party = ElrivioSession.GetObjectByKey<Party>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(Party)}' with the key '{value}' was not found!");
            }
        }
        #endregion properties

        /// <summary>
        /// Internal, so direct construction is limited to this assembly; the delegate registered in
        /// RegisterEntity calls it from inside the class.
        /// </summary>
        internal PartyToDocumentLink(Session session) : base(session) {
        }

		#region IElrivioObject API

		#region Constructor

		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();
		}

        #endregion Constructor

        #region IElrivioObject members

		#region Executing

		protected override void OnLoading()
		{
			base.OnLoading();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}
		#endregion Executing

		#region Notification

		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
		}

		#endregion Notification

		#region Saving

		protected override void OnSavingInternal()
		{
			base.OnSavingInternal();
		}

		protected override void OnSavedInternal()
		{
			base.OnSavedInternal();
		}

		#endregion Saving

		#region Deleting

		protected override void OnDeletingInternal()
		{
			base.OnDeletingInternal();
		}

		protected override void OnDeletedInternal()
		{
			base.OnDeletedInternal();
		}

		#endregion Deleting
		#endregion IElrivioObject members
		#endregion IElrivioObject API

        #region CustomMetadata

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);
        }
		protected override void CheckModel()
		{
			base.CheckModel();
        }

        #endregion CustomMetadata

        #region DocumentLink API

        public override string GetOwnerPropertyName()
        {
            // Tells the document-link base which property holds the owner; the constant evaluates
            // to "Party".
            return PartyToDocumentLink.PartyPropertyName;
		}

        public override IDocumentsSupported GetOwner()
        {
            // Returns Party as IDocumentsSupported; null until an owner is set.
            return Party;
        }

        #endregion DocumentLink API

        #region Entity registering

        /// <summary>
        /// DO NOT DELETE THIS COMMENT!!!
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			// Registers the type under DocumentLink, stored in the parent table, with no deferred
			// deletion and no optimistic locking, audited and notifiable; the Guid is the fixed
			// type identifier given to the model builder.
			var entity = modelBuilder.Entity<PartyToDocumentLink>()
				.Parent(modelBuilder.Entity<DocumentLink>())
				.MapInheritance(MapInheritanceType.ParentTable)
				.DeferredDeletion(false)
				.OptimisticLocking(false)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("00005b7e-b20c-49ee-ae2e-485c61230179"));
			// Factory the model builder uses to create instances within a session.
			entity.Constructor(x => new PartyToDocumentLink(x.Session));
			// persistent properties, calculated persistent and non-persistent properties
			entity.Property<Party>(PartyPropertyName)
				.MemberType(ElrivioMemberType.PersistentProperty)
				.Association("Party-DocumentLinks", AssociationType.Aggregated)
                .Getter(x=>x.Party)
                .Setter((obj, value) => obj.Party = value)
				.IsAuditable(true)
				.IsNotifiable(true);
		}

        #endregion Entity registering
    }

}
