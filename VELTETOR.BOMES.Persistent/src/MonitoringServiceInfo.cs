using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Представляет объект расширения служебной информации для объекта мониторинга типа <see cref="MonitoringService" />.
/// </summary>
[ModelDefault("AllowNew", "False")]
[ModelDefault("AllowEdit", "False")]
[ModelDefault("IsVisibleInDashboards", "True")]
[OptimisticLocking(false)]
[DeferredDeletion(true)]
public sealed class MonitoringServiceInfo :
	ElrivioBaseObject,
	IInt32RootObject
{
	#region Основные.

	#region Метка создания.

	/// <summary>
	/// Метка создания.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
	private DateTime dateInsert = default;

	/// <summary>
	/// Имя свойства <see cref="DateInsert" />.
	/// </summary>
	public const string DateInsertPropertyName = "DateInsert";
	
	/// <summary>
	/// Метка создания.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[ReadOnlyPersistentProperty, PersistentAlias("dateInsert"), NonCloneable]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("EditMask", "G")]
	[ModelDefault("DisplayFormat", "G")]
	public DateTime DateInsert
	{
		get
		{
			// Read-only. The value is set only in OnSavingInternal on the first save.
			return dateInsert;
		}
	}

	#endregion

	#region Метка последнего обновления.

	/// <summary>
	/// Метка последнего обновления.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
	private DateTime dateUpdate = default;

	/// <summary>
	/// Имя свойства <see cref="DateUpdate" />.
	/// </summary>
	public const string DateUpdatePropertyName = "DateUpdate";
	
	/// <summary>
	/// Метка последнего обновления.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[ReadOnlyPersistentProperty, PersistentAlias("dateUpdate"), NonCloneable]
	[LockingDisabled]
	[IgnoreSystemObjectValidation]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("EditMask", "G")]
	[ModelDefault("DisplayFormat", "G")]
	public DateTime DateUpdate
	{
		get
		{
			// Read-only. The value is refreshed in OnSavingInternal on every save.
			return dateUpdate;
		}
	}

	#endregion

	#region Глобальный уникальный идентификатор.

	/// <summary>
	/// Глобальный уникальный идентификатор.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	private Guid guid = Guid.Empty;

	/// <summary>
	/// Имя свойства <see cref="Guid" />.
	/// </summary>
	public const string GuidPropertyName = "Guid";

	/// <summary>
	/// Глобальный уникальный идентификатор.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[Indexed("GCRecord", Unique=true), NonCloneable]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	public Guid Guid
	{
		get
		{
			return guid;
		}
		set
		{
			// The unique index pairs Guid with GCRecord, so the same Guid can appear again only on
			// rows that carry a different GCRecord value, as deferred deletion sets.
			SetPropertyValue(GuidPropertyName, ref guid, value);
		}
	}

	#endregion

	#region Уникальный идентификатор.

	/// <summary>
	/// Уникальный идентификатор.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	private int id = 0;

	/// <summary>
	/// Имя свойства <see cref="Id" />.
	/// </summary>
	public const string IdPropertyName = "Id";
	
	/// <summary>
	/// Уникальный идентификатор.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[Key(true)]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("EditMask", "")]
	[ModelDefault("DisplayFormat", "#,0.##")]
	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			// The key is assigned straight to the field with no change notification, because
			// Key(true) makes it database-generated.
			id = value;
		}
	}

	#endregion

	#region Уникальный идентификатор внешней системы.

	/// <summary>
	/// Значение по умолчанию для свойства <see cref="IdOriginal" />.
	/// </summary>
	private string idOriginal = string.Empty;

	/// <summary>
	/// Имя свойства <see cref="IdOriginal" />.
	/// </summary>
	public const string IdOriginalPropertyName = "IdOriginal";

	/// <summary>
	/// Размерность свойства <see cref="IdOriginal" />.
	/// </summary>
	public const int IdOriginalPropertySize = 255;

	/// <summary>
	/// Уникальный идентификатор внешней системы.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// LocalizableDisabled.
	/// </summary>
	/// <remarks>
	/// При создании объекта по умолчанию в данное поле сохраняется строковое представление значения свойства <see cref="Guid" />.
	/// </remarks>
	[Indexed("GCRecord", Unique = true)]
	[Size(IdOriginalPropertySize)]
	[LocalizableData(false)]
	[NonCloneable]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("AllowEdit", "False")]
	public string IdOriginal
	{
		get
		{
			return idOriginal;
		}
		set
		{
			// Input is trimmed, and the stored value is capped at IdOriginalPropertySize (255)
			// characters.
			SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
		}
	}

	#endregion

	#region Является ли активным.

	/// <summary>
	/// Значение по умолчанию для свойства <see cref="IsActive" />.
	/// </summary>
	public const bool IsActiveDefaultValue = true;

	/// <summary>
	/// Значение свойства является ли активным.
	/// AuditingDefault.
	/// NotificationDefault.
	/// </summary>
	private bool isActive;

	/// <summary>
	/// Имя свойства <see cref="IsActive" />.
	/// </summary>
	public const string IsActivePropertyName = "IsActive";

	/// <summary>
	/// Значение свойства Является ли активным.
	/// </summary>
	[ImmediatePostData]
	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			SetPropertyValue(IsActivePropertyName, ref isActive, value);
		}
	}

	#endregion

	#region Имя последнего автора изменения.

	/// <summary>
	/// Размерность свойства <see cref="ObjectLastUpdateAuthorName" />.
	/// </summary>
	public const int ObjectLastUpdateAuthorNamePropertySize = 100;

	/// <summary>
	/// Имя свойства <see cref="ObjectLastUpdateAuthorName" />.
	/// </summary>
	public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

	/// <summary>
	/// Значение свойства Имя последнего автора изменения.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	private string objectLastUpdateAuthorName = string.Empty;

	/// <summary>
	/// Имя последнего автора изменения.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[Size(ObjectLastUpdateAuthorNamePropertySize)]
	[LockingDisabled]
	[IgnoreSystemObjectValidation]
	[NonCloneable]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("AllowEdit", "False")]
	public string ObjectLastUpdateAuthorName
	{
		get
		{
			return objectLastUpdateAuthorName;
		}
		set
		{
			// Trimmed the same way. The column size is ObjectLastUpdateAuthorNamePropertySize
			// (100).
			SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
		}
	}

	#endregion

	#region Создатель.

	/// <summary>
	/// Значение свойства Создатель.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	private int? objectOwnerId = default(int?);

	/// <summary>
	/// Имя свойства <see cref="ObjectOwnerId" />.
	/// </summary>
	public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

	/// <summary>
	/// Создатель.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[NonCloneable]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("AllowEdit", "False")]
	[ModelDefault("EditMask", "")]
	[ModelDefault("DisplayFormat", "#,0.##")]
	public int? ObjectOwnerId
	{
		get
		{
			return objectOwnerId;
		}
		set
		{
			SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
		}
	}

	#endregion

	/// <summary>
	/// Размерность свойства <see cref="ObjectOwnerName" />.
	/// </summary>
	public const int ObjectOwnerNamePropertySize = 100;

	/// <summary>
	/// Имя свойства <see cref="ObjectOwnerName" />.
	/// </summary>
	public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

	/// <summary>
	/// Значение свойства Имя создателя.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	private string objectOwnerName = string.Empty;

	/// <summary>
	/// Имя создателя.
	/// NonCloneable.
	/// AuditingDisabled.
	/// NotificationDisabled.
	/// </summary>
	[Size(ObjectOwnerNamePropertySize)]
	[NonCloneable]
	[ElrivioVisibleInLookupListView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ModelDefault("AllowEdit", "False")]
	public string ObjectOwnerName
	{
		get
		{
			return objectOwnerName;
		}
		set
		{
			// Trimmed the same way, with a column size of ObjectOwnerNamePropertySize (100).
			SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
		}
	}

	#endregion

	#region Объект мониторинга.

	/// <summary>
	/// Имя свойства <see cref="MonitoringService" />.
	/// </summary>
	public const string MonitoringServicePropertyName = "MonitoringService";

	/// <summary>
	/// Значение свойства Объект мониторинга.
	/// </summary>
	private MonitoringService monitoringService = null;

	/// <summary>
	/// Объект мониторинга.
	/// </summary>
	[OneToOneAssociation("MonitoringService-MonitoringServiceInfo")]
	[ExplicitLoading(-1)]
	[NonCloneable]
	[EditorAlias("ObjectProperty")]
	[ExpandObjectMembers(ExpandObjectMembers.Never)]
	[ImmediatePostData]
	public MonitoringService MonitoringService
	{
		get
		{
			return monitoringService;
		}
		set
		{
			// While XPO is loading, only the field is assigned. This skips back-link updates and
			// change notifications while both ends are still being read in.
			if (IsLoading)
			{
				monitoringService = value;
			}
			else if (!ReferenceEquals(monitoringService, value))
			{
				// The previous partner is held so its back link can be cleared and it can be
				// passed as the old value to OnChanged below.
				var previousValue = monitoringService;
				monitoringService = value;
				// Clear the old service's back link only while it still points at this record. If
				// it has already been moved to another info object, it is left alone.
				if (previousValue?.MonitoringServiceInfo == this)
				{
					previousValue.MonitoringServiceInfo = null;
				}
				if (monitoringService != null)
				{
					// Setting the back link re-enters this setter from the other side. The
					// ReferenceEquals check above then finds the same value and stops the loop.
					monitoringService.MonitoringServiceInfo = this;
				}
				// OnChanged is raised once, after both ends of the one-to-one link agree, and
				// carries the previous and the new service.
				OnChanged(MonitoringServicePropertyName, previousValue, monitoringService);
			}
		}
	}

	#region Мнимые свойства.

	/// <summary>
	/// Имя свойства <see cref="MonitoringServiceRefId" />.
	/// </summary>
	public const string MonitoringServiceRefIdPropertyName = "MonitoringServiceRefId";

	/// <summary>
	/// Объект мониторинга.
	/// </summary>
	/// <remarks>
	/// NonCloneable.
	/// </remarks>
	[Browsable(false)]
	[NonCloneable]
	[RefId]
	[PersistentAlias("MonitoringService.Id")]
	public int? MonitoringServiceRefId
	{
		get
		{
			// Reads the key through the loaded reference. The PersistentAlias lets queries use
			// MonitoringService.Id without loading the object.
			return MonitoringService?.Id;
		}
		set
		{
			// Values pushed in during loading are ignored, because the MonitoringService reference
			// is restored by the loader itself.
			if (IsLoading)
			{
				return;
			}
			if (value.HasValue)
			{
				// A key with no matching MonitoringService record throws, rather than quietly
				// clearing the link.
				var record = ElrivioSession.GetObjectByKey<MonitoringService>(value.Value, false) ?? throw new InvalidOperationException(
					$"The record of type 'MonitoringService' with the key '{value}' was not found!");
				// Reassigning the same instance is skipped so the linking logic and change
				// notifications do not run needlessly.
				if (!ReferenceEquals(MonitoringService, record))
				{
					MonitoringService = record;
				}
			}
			else if (MonitoringService != null)
			{
				// A null key clears the link only when one exists, which avoids a change
				// notification when nothing changes.
				MonitoringService = null;
			}
		}
	}

	#endregion

	#endregion

	#region Конструкторы.
	
#pragma warning disable IDE0290
	public MonitoringServiceInfo(Session session) :
		base(session)
	{
	}
#pragma warning restore IDE0290 

	#endregion

	#region События.
	
	#region Начало создания объекта.
	
	/// <summary>
	/// The base class runs first so the session and metadata used below are ready before the
	/// defaults are assigned.
	/// </summary>
	protected override void AfterConstructionInternal()
	{
		base.AfterConstructionInternal();
		// Устанавливается значение глобального уникального идентификатора объекта из сессионного идентификатора метаданных объекта.
		Guid = ElrivioObjectMetadata.SessionIdentificator;
		// Устанавливается значение по умолчанию для уникального идентификатора внешней системы как строковое представление глобального уникального идентификатора объекта.
		IdOriginal = Guid.ToString();
		// The creator is recorded only at construction. OnSavingInternal never changes
		// ObjectOwnerId or ObjectOwnerName.
		var owner = ElrivioSession.GetAuditableCurrentUserFromSecurity();
		if (owner != null)
		{
			// Устанавливается значение по умолчанию для создателя в виде уникального идентификатора текущего пользователя.
			ObjectOwnerId = owner.Id;
			// Устанавливается значение по умолчанию для имени создателя в виде текущего имени текущего пользователя.
			ObjectOwnerName = owner.Name;
		}
		else
		{
			// Without a current user, both creator fields are reset explicitly, so ObjectOwnerId
			// stays null and ObjectOwnerName stays empty.
			ObjectOwnerId = null;
			ObjectOwnerName = string.Empty;
		}
		// Устанавливается значение по умолчанию для являются ли активными.
		IsActive = IsActiveDefaultValue;
	}

	#endregion

	#region Загрузка объекта.

	protected override void OnLoading()
	{
		base.OnLoading();
	}

	/// <summary>
	/// Событие срабатывает после загрузки объекта в память (в сессии пользователя).
	/// </summary>
	protected override void OnLoaded()
	{
		base.OnLoaded();
	}

	#endregion

	#region Изменение объекта.

	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
	}

	#endregion

	#region Сохранение объекта.

	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();
		// Если уникальный идентификатор внешней системы пустой.
		if (string.IsNullOrWhiteSpace(IdOriginal))
		{
			// Устанавливается значение по умолчанию для уникального идентификатора внешней системы как строковое представление глобального уникального идентификатора объекта.
			IdOriginal = Guid.ToString();
		}
		// The current user is read again on every save, so the last author always reflects whoever
		// saved last, not the creator.
		var owner = ElrivioSession.GetAuditableCurrentUserFromSecurity();
		// Устанавливается имя последнего автора изменения по текущему пользователю.
		ObjectLastUpdateAuthorName = owner?.Name;
		// One timestamp is taken per save, so on the first save DateInsert and DateUpdate are
		// exactly equal.
		var date = DateTimeProvider.Now;
		// Если объект новый.
		if (IsNewObject)
		{
			// Устанавливается значение свойства Дата создания.
			SetPropertyValue(DateInsertPropertyName, ref dateInsert, date);
		}
		// Устанавливается значение свойства Дата последнего обновления.
		SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, date);
	}

	#endregion

	#region Обработка сохранения объекта.

	protected override void OnSavedInternal()
	{
		base.OnSavedInternal();
	}

	#endregion

	#region Удаление объекта.
	
	protected override void OnDeletingInternal()
	{
		base.OnDeletingInternal();
	}

	#endregion

	#region Обработка удаления объекта.

	protected override void OnDeletedInternal()
	{
		base.OnDeletedInternal();
		// After deletion the link is dropped. Through the setter, the service's
		// MonitoringServiceInfo is also reset if it still points here.
		MonitoringService = null;
	}
	
	#endregion

	/// <inheritdoc />
	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
	}

	protected override void CheckModel()
	{
		base.CheckModel();
	}

	public override string ToString()
	{
		// Fall back to the base text when there is no service or it is deleted. IsSessionDisposed
		// is checked first so IsDeleted is never read on a service whose session is gone.
		if (MonitoringService == null ||
			(!MonitoringService.IsSessionDisposed() && MonitoringService.IsDeleted))
		{
			return base.ToString();
		}
		// For example, a service whose auditable name is "Gateway" shows as "Gateway (INFO)".
		return $"{MonitoringService.GetAuditableName()} (INFO)";
	}
	
	#endregion

	#region Регистрация объекта в модели.

	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		// The fluent registration repeats the class attributes: own table, deferred deletion, no
		// optimistic locking. It also fixes the type identifier, so that value has to stay stable
		// for records already stored.
		var entityBuilder = modelBuilder.Entity<MonitoringServiceInfo>().
			MapInheritance(MapInheritanceType.OwnTable).
			IsAuditable(false).
			IsNotifiable(true).
			DeferredDeletion(true).
			OptimisticLocking(false).
			IsInfoExtender(true).
			TypeId(new Guid("d16bfc1c-8849-4fa8-ad3d-ed5da6b4e9a7"));
		// The model builds instances through this factory, which passes in the underlying XPO
		// session.
		entityBuilder.Constructor(session => new MonitoringServiceInfo(session.Session));
		entityBuilder.Property<DateTime>(DateInsertPropertyName).
			ValueConverter(typeof(GeneralDateTimeConverter)).
			NonCloneable(true).
			Getter(x => x.DateInsert).
			MemberType(ElrivioMemberType.Simple).
			IsAuditable(false).
			IsNotifiable(false);
		entityBuilder.Property<DateTime>(DateUpdatePropertyName).
			ValueConverter(typeof(GeneralDateTimeConverter)).
			NonCloneable(true).
			Getter(x => x.DateUpdate).
			MemberType(ElrivioMemberType.Simple).
			IsAuditable(false).
			IsNotifiable(false);
		entityBuilder.Property<Guid>(GuidPropertyName).
			NonCloneable(true).
			Getter(x => x.Guid).
			Setter((obj, value) => obj.Guid = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(false);
		entityBuilder.Property<int>(IdPropertyName).
			Key(true).
			Getter(x => x.Id).
			Setter((obj, value) => obj.Id = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(false);
		entityBuilder.Property<string>(IdOriginalPropertyName).
			NonCloneable(true).
			Size(IdOriginalPropertySize).
			Getter(x => x.IdOriginal).
			Setter((obj, value) => obj.IdOriginal = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(false);
		// IsActive is the only simple field here that is registered as notifiable.
		entityBuilder.Property<bool>(IsActivePropertyName).
			Getter(x => x.IsActive).
			Setter((obj, value) => obj.IsActive = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(true);
		entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).
			NonCloneable(true).
			Size(ObjectLastUpdateAuthorNamePropertySize).
			Getter(x => x.ObjectLastUpdateAuthorName).
			Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(false);
		entityBuilder.Property<int?>(ObjectOwnerIdPropertyName).
			NonCloneable(true).
			Getter(x => x.ObjectOwnerId).
			Setter((obj, value) => obj.ObjectOwnerId = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(false);
		entityBuilder.Property<string>(ObjectOwnerNamePropertyName).
			NonCloneable(true).
			Size(ObjectOwnerNamePropertySize).
			Getter(x => x.ObjectOwnerName).
			Setter((obj, value) => obj.ObjectOwnerName = value).
			MemberType(ElrivioMemberType.Persistent).
			IsAuditable(false).
			IsNotifiable(false);
		// IsInfoExtenderOwner marks the service as the object this info record extends. The
		// association name must match the OneToOneAssociation attribute on the property.
		entityBuilder.Property<MonitoringService>(MonitoringServicePropertyName).
			ExplicitLoading(-1).
			Getter(x => x.MonitoringService).
			Setter((obj, value) => obj.MonitoringService = value).
			MemberType(ElrivioMemberType.Persistent).
			Association("MonitoringService-MonitoringServiceInfo", AssociationType.OneToOne).
			IsInfoExtenderOwner(true).
			IsAuditable(false).
			IsNotifiable(true);
	}

	#endregion
}
