/*
 * Attaches a comment record to a Party and hands that owner to the shared comment base, both as an
 * object reference and as a nullable integer key. Assigning PartyRefId resolves the key through
 * the session and writes the result into Party, and the key's getter reads from Party, so both
 * views always report the same owner. RegisterEntity repeats the attribute settings for the model
 * builder and declares Party as the aggregated side of the "Party-Comments" association.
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
	[ModelDefault("IsVisibleInDashboards", "True")]
	[MapInheritance(MapInheritanceType.ParentTable)]
	[OptimisticLocking(false), DeferredDeletion(false)]
	#endregion
	public sealed class PartyComment : Comment, IComment
	{
        #region properties

        /// <summary>
        /// Backing field for Party; it is written only through SetPropertyValue, so every
        /// assignment raises change notification.
        /// </summary>
        private Party party;
        public const string PartyPropertyName = nameof(PartyComment.Party);
		/// <summary>
		/// Saving fails validation while Party is null, because null values are not skipped; the
		/// same association name is declared again in RegisterEntity.
		/// </summary>
		[RuleRequiredField("VR_PartyComment_Party_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = ""), Association("Party-Comments")]
		public Party Party
		{
			get { return party; }
			set { SetPropertyValue(PartyPropertyName, ref party, value); }
        }
        /// <summary>
        /// Key-only view of Party: hidden from the UI, left out when the object is cloned, and
        /// mapped in criteria to Party.Id.
        /// </summary>
        [Browsable(false), NonCloneable, PersistentAlias(nameof(Party) + "." + nameof(Id)), RefId]
        public int? PartyRefId
        {
            get
            {
                // Returns null when no party is assigned, for example on a new comment before an
                // owner is chosen.
                return Party?.Id;
            }
            set
            {
                // During loading the assignment is ignored, so restoring the object never triggers
                // a key lookup; Party is the value that is kept.
                if (IsLoading)
                    return;
                // A null key clears the owner, and any other key must exist: assigning 42 when no
                // Party with key 42 is found throws InvalidOperationException and leaves Party
                // unchanged.
                if (value == null)
                    Party = null;
                else
                    Party = ElrivioSession.GetObjectByKey<Party>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(Party)}' with the key '{value}' was not found!");
            }
        }
        #endregion properties

        public PartyComment(Session session) : base(session) {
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

        #region Comment API

        public override string GetOwnerPropertyName()
        {
            // Tells the comment base which property holds the owner; the constant evaluates to
            // "Party".
            return PartyComment.PartyPropertyName;
		}

        public override ICommentsSupported GetOwner()
        {
            // Party is handed out as ICommentsSupported and is null until an owner is set.
            return Party;
        }

        #endregion Comment API

        #region Entity registering

        /// <summary>
        /// DO NOT DELETE THIS COMMENT!!!
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			// Registers the type under Comment, stored in the parent table, with no deferred
			// deletion and no optimistic locking, audited and notifiable; the Guid is the fixed
			// type identifier given to the model builder.
			var entity = modelBuilder.Entity<PartyComment>()
				.Parent(modelBuilder.Entity<Comment>())
				.MapInheritance(MapInheritanceType.ParentTable)
				.DeferredDeletion(false)
				.OptimisticLocking(false)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("00025b7e-b20c-49ee-ae2e-485c61230179"));
			// Factory that the model builder uses to create instances inside a given session.
			entity.Constructor(x => new PartyComment(x.Session));
			// persistent properties, calculated persistent and non-persistent properties
			entity.Property<Party>(PartyPropertyName)
				.MemberType(ElrivioMemberType.PersistentProperty)
				.Association("Party-Comments", AssociationType.Aggregated)
                .Getter(x=>x.Party)
                .Setter((obj, value) => obj.Party = value)
				.IsAuditable(true)
				.IsNotifiable(true);
		}

        #endregion Entity registering
    }

}
