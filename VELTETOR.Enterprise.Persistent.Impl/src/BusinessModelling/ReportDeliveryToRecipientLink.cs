/*
 * Persists one link between a NotificationRecipient and a ReportDelivery, joining them through two
 * associations so that each side can hold many links. Each reference has a nullable integer RefId
 * companion. Its getter reads the referenced object's Id, and its setter turns a key back into an
 * object through the object's session. RegisterEntity repeats the class-level mapping for the
 * custom model builder, and the lifecycle overrides only forward to the base class.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling;

[ModelDefault("IsVisibleInDashboards", "True")]
[OptimisticLocking(false)]
[DeferredDeletion(false)]
public sealed class ReportDeliveryToRecipientLink : ElrivioBaseObject, IIntIdentifiedObject {

	/// <summary>
	/// Surrogate key generated by the store and hidden from detail, list and lookup views. The
	/// setter assigns the field directly, so unlike the references it raises no change notification
	/// through SetPropertyValue.
	/// </summary>
	private int id;
	public const string IdPropertyName = "Id";
	[Key(autoGenerate: true)]
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	public int Id {
		get {
			return this.id;
		}
		set {
			this.id = value;
		}
	}

	private NotificationRecipient notificationRecipient;
	public const string NotificationRecipientPropertyName = "NotificationRecipient";
	/// <summary>
	/// ImmediatePostData commits an edit to the object as soon as it is made. XPO pairs the two
	/// ends of an association by this exact name, so the name must match the one on
	/// NotificationRecipient.
	/// </summary>
	[ImmediatePostData]
	[Association("ReportDeliveryToRecipientLinks-NotificationRecipient")]
	public NotificationRecipient NotificationRecipient {
		get {
			return this.notificationRecipient;
		}
		set {
			this.SetPropertyValue(NotificationRecipientPropertyName, ref this.notificationRecipient, value);
		}
	}

	/// <summary>
	/// Not stored: PersistentAlias makes criteria evaluate it as NotificationRecipient.Id. For
	/// example, setting 7 looks up the recipient with key 7, possibly from the session cache, and
	/// throws InvalidOperationException if none exists. Setting null clears the reference.
	/// </summary>
	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias("NotificationRecipient.Id")]
	[RefId]
	public int? NotificationRecipientRefId {
		get {
			return this.NotificationRecipient?.Id;
		}
		set {
			// While the object is being loaded, incoming values are ignored, so loading never
			// triggers a lookup or the not-found exception.
			if (this.IsLoading == true) {
				return;
			}
			if (value.HasValue == false) {
				this.NotificationRecipient = null;
			} else {
				this.NotificationRecipient = this.ElrivioSession.GetObjectByKey<NotificationRecipient>(value, false)
					?? throw new InvalidOperationException(@$"The record of type '{nameof(NotificationRecipient)}' with the key '{value}' was not found!");
			}
		}
	}

	private ReportDelivery reportDelivery;
	public const string ReportDeliveryPropertyName = "ReportDelivery";
	[ImmediatePostData]
	[Association("ReportDeliveryToRecipientLinks-ReportDelivery")]
	public ReportDelivery ReportDelivery {
		get {
			return this.reportDelivery;
		}
		set {
			this.SetPropertyValue(ReportDeliveryPropertyName, ref this.reportDelivery, value);
		}
	}

	/// <summary>
	/// Same pattern as NotificationRecipientRefId, applied to ReportDelivery: null clears the
	/// reference, and a key the session cannot find throws.
	/// </summary>
	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias("ReportDelivery.Id")]
	[RefId]
	public int? ReportDeliveryRefId {
		get {
			return this.ReportDelivery?.Id;
		}
		set {
			if (this.IsLoading == true) {
				return;
			}
			if (value.HasValue == false) {
				this.ReportDelivery = null;
			} else {
				this.ReportDelivery = this.ElrivioSession.GetObjectByKey<ReportDelivery>(value, false)
					?? throw new InvalidOperationException(@$"The record of type '{nameof(ReportDelivery)}' with the key '{value}' was not found!");
			}
		}
	}

	public ReportDeliveryToRecipientLink(Session session)
		: base(session) {
	}

	/// <summary>
	/// This override and the lifecycle overrides after it only call the base implementation. Any
	/// logic added to them should keep that call so the base behaviour still runs.
	/// </summary>
	protected override void AfterConstructionInternal() {
		base.AfterConstructionInternal();
	}

	protected override void OnLoading() {
		base.OnLoading();
	}

	protected override void OnLoaded() {
		base.OnLoaded();
	}

	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
	}

	protected override void OnSavingInternal() {
		base.OnSavingInternal();
	}

	protected override void OnSavedInternal() {
		base.OnSavedInternal();
	}

	protected override void OnDeletingInternal() {
		base.OnDeletingInternal();
	}

	protected override void OnDeletedInternal() {
		base.OnDeletedInternal();
	}

	public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
		base.InitializePersistentPropertyCalculations(property);
	}

	protected override void CheckModel() {
		base.CheckModel();
	}

	/// <summary>
	/// Registers the class-attribute mapping with the custom model builder: no deferred deletion,
	/// no optimistic locking, no auditing or notifications, and a fixed TypeId for this entity
	/// type. The Id and both references are exposed through getter and setter delegates. Their
	/// association names must stay identical to those on the properties.
	/// </summary>
	public static void RegisterEntity(Xpo.Model.Core.ModelBuilder modelBuilder) {
		var entityBuilder = modelBuilder.Entity<ReportDeliveryToRecipientLink>()
			.MapInheritance(MapInheritanceType.ParentTable)
			.DeferredDeletion(false)
			.OptimisticLocking(false)
			.IsAuditable(false)
			.IsNotifiable(false)
			.TypeId(new Guid("d9643fb3-2d16-4096-99df-68c157099929"));
		entityBuilder.Constructor((x) => new ReportDeliveryToRecipientLink(x.Session));
		entityBuilder.ModelSource(Xpo.Model.XpoModelSource.XpoMetadata);
		entityBuilder.Property<int>(IdPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Getter((x) => x.Id)
			.Setter((obj, value) => obj.Id = value)
			.Key(autoGenerate: true)
			.IsAuditable(false)
			.IsNotifiable(false);
		entityBuilder.Property<NotificationRecipient>(NotificationRecipientPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Association("ReportDeliveryToRecipientLinks-NotificationRecipient")
			.Getter((x) => x.NotificationRecipient)
			.Setter((obj, value) => obj.NotificationRecipient = value)
			.IsAuditable(false)
			.IsNotifiable(false);
		entityBuilder.Property<ReportDelivery>(ReportDeliveryPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Association("ReportDeliveryToRecipientLinks-ReportDelivery")
			.Getter((x) => x.ReportDelivery)
			.Setter((obj, value) => obj.ReportDelivery = value)
			.IsAuditable(false)
			.IsNotifiable(false);
	}

}
