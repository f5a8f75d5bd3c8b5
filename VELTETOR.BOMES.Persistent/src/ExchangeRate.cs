/*
 * Stores one exchange rate: a decimal Rate from a source Currency to a target Currency, with an
 * optional validity window and audit, owner and author stamps. Each writable property stores into
 * its backing field through SetPropertyValue, and string values go through TrimToEmptyString
 * first. AfterConstructionInternal seeds identity and owner data once, for new instances.
 * OnSavingInternal refreshes the author and timestamps on every save. RegisterEntity describes the
 * same members a second time for the model builder, so a new or renamed property must be changed
 * in both the attributes and that method.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Both criteria rules run on Save and are inverted, so a save is blocked when the criterion is
/// true. A negative Rate fails, while zero passes. A ValidFrom later than ValidTo fails, while
/// equal values pass. The date rule has SkipNullOrEmptyValues set and the rate rule does not.
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[RuleCriteria("VR_ExchangeRate_Rate_Kurz_musi_byt_vetsi_nebo_roven_nule", "Save", "Rate < 0", InvertResult = true, SkipNullOrEmptyValues = false, Name = "Rate_Kurz_musí_být_větší_nebo_roven_nule", CustomMessageTemplate = "Rate must be greater than or equal to zero.", UsedProperties = "Rate")]
[RuleCriteria("VR_ExchangeRate_ValidFrom_must_be_less_than_or_equal_to_ValidTo", "Save", "ValidFrom > ValidTo", InvertResult = true, SkipNullOrEmptyValues = true, Name = "ValidFrom_must_be_less_than_or_equal_to_ValidTo", CustomMessageTemplate = "Valid from must be less than or equal to valid to.", UsedProperties = "ValidFrom, ValidTo")]
[DeferredDeletion(true)]
public sealed class ExchangeRate : ElrivioBaseObject,
    IInt32ApplicationObject,
    IAuditingSupported,
    IGuidIdentifiedEditableObject,
    IDateInsertUpdate,
    IIdOriginalSupported,
    INotificationSupported,
    IObjectOwnerAndLastAuthor,
    INamingSupported,
    IInt32IdentifiedObject,
    IValidInterval
{
    #region Persistent Field Constants

    #region DateInsert

    /// <summary>
    /// The field is persisted under the public property's name, while DateInsert itself is a
    /// read-only alias of it. The only write in this class is the direct SetPropertyValue call in
    /// OnSavingInternal.
    /// </summary>
    [DevExpress.Xpo.Persistent(DateInsertPropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateInsert;

    public const string DateInsertPropertyName = nameof(DateInsert);

    #endregion

    #region DateUpdate

    /// <summary>
    /// Backing field for DateUpdate. It is persisted under the public name and written only by
    /// OnSavingInternal, on every save.
    /// </summary>
    [DevExpress.Xpo.Persistent(DateUpdatePropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateUpdate;

    public const string DateUpdatePropertyName = nameof(DateUpdate);

    #endregion

    #region Description

    public const string DescriptionPropertyName = nameof(Description);
    /// <summary>
    /// Column length used by the Size attribute and by RegisterEntity. Change both places through
    /// this constant.
    /// </summary>
    public const int DescriptionPropertySize = 2000;

    #endregion

    #region Guid

    /// <summary>
    /// Set once in AfterConstructionInternal, and its text also seeds IdOriginal.
    /// </summary>
    Guid guid;

    public const string GuidPropertyName = nameof(Guid);

    #endregion

    #region Id

    /// <summary>
    /// Key value. Its setter skips SetPropertyValue, so assigning it raises no change notification.
    /// </summary>
    int id;

    public const string IdPropertyName = nameof(Id);

    #endregion

    #region IdOriginal

    public const string IdOriginalPropertyName = nameof(IdOriginal);
    public const int IdOriginalPropertySize = 255;

    #endregion

    #region IsValid

    public const string IsValidPropertyName = nameof(IsValid);
    /// <summary>
    /// Query-side validity test: ValidFrom is inclusive, ValidTo is exclusive, and a null bound
    /// leaves that side open. For example, with ValidFrom at 08:00, ValidTo at 12:00 and the
    /// current UTC time at 12:00, the record is not valid. With ValidTo null, it stays valid from
    /// 08:00 on.
    /// </summary>
    public const string IsValidAliasExpression = $"(({ValidFromPropertyName} IS NULL OR {ValidFromPropertyName} <= UtcNow())" +
        $" AND ({ValidToPropertyName} IS NULL OR {ValidToPropertyName} > UtcNow()))";

    /// <summary>
    /// Same test for in-memory evaluation, but it compares against Now() instead of UtcNow(). The
    /// two forms therefore measure the bounds against different clocks.
    /// </summary>
    public const string IsValidAliasExpressionInMemory = $"(({ValidFromPropertyName} IS NULL OR {ValidFromPropertyName} <= Now())" +
        $" AND ({ValidToPropertyName} IS NULL OR {ValidToPropertyName} > Now()))";

    #endregion

    #region LastRateUpdate

    /// <summary>
    /// Backing field for LastRateUpdate. The setter stores the value after FloorToSecond.
    /// </summary>
    DateTime lastRateUpdate;

    public const string LastRateUpdatePropertyName = nameof(LastRateUpdate);

    #endregion

    #region Name

    public const string NamePropertyName = nameof(Name);
    public const int NamePropertySize = 255;

    #endregion

    #region ObjectLastUpdateAuthorName

    public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    #endregion

    #region ObjectOwnerId

    /// <summary>
    /// Nullable because AfterConstructionInternal stores null when no auditable current user
    /// exists.
    /// </summary>
    int? objectOwnerId;

    public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);

    #endregion

    #region ObjectOwnerName

    public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
    public const int ObjectOwnerNamePropertySize = 100;

    #endregion

    #region Rate

    /// <summary>
    /// Backing field for Rate, stored as NUMERIC(28,8) per RegisterEntity.
    /// </summary>
    decimal rate;

    public const string RatePropertyName = nameof(Rate);

    #endregion

    #region ValidFrom

    /// <summary>
    /// Null means the validity window has no lower bound.
    /// </summary>
    DateTime? validFrom;

    public const string ValidFromPropertyName = nameof(ValidFrom);

    #endregion

    #region ValidTo

    /// <summary>
    /// Null means the validity window has no upper bound.
    /// </summary>
    DateTime? validTo;

    public const string ValidToPropertyName = nameof(ValidTo);

    #endregion

    #region SourceCurrency

    /// <summary>
    /// Reference side of the association named on SourceCurrency.
    /// </summary>
    Currency sourceCurrency;

    public const string SourceCurrencyPropertyName = nameof(SourceCurrency);

    #endregion

    #region TargetCurrency

    /// <summary>
    /// Reference side of the association named on TargetCurrency.
    /// </summary>
    Currency targetCurrency;

    public const string TargetCurrencyPropertyName = nameof(TargetCurrency);

    #endregion

    #endregion

    #region DateInsert

    /// <summary>
    /// Read-only and hidden in every view. PersistentAlias points at the field, so the value can
    /// still be used in criteria and sorting.
    /// </summary>
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias(nameof(dateInsert))]
    [ReadOnlyPersistentProperty]
    public DateTime DateInsert => dateInsert;

    #endregion

    #region DateUpdate

    /// <summary>
    /// LockingDisabled keeps this column out of optimistic-locking comparisons, although
    /// OnSavingInternal rewrites it on every save.
    /// </summary>
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [PersistentAlias(nameof(dateUpdate))]
    [ReadOnlyPersistentProperty]
    public DateTime DateUpdate => dateUpdate;

    #endregion

    #region Description

    string description = string.Empty;

    [Size(DescriptionPropertySize)]
    public string Description
    {
        get => description;

        // The value is normalised by TrimToEmptyString before SetPropertyValue compares it and
        // raises the change.
        set => SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
    }

    #endregion

    #region Guid

    /// <summary>
    /// The unique index pairs Guid with GCRecord, so the Guid must be unique only among rows that
    /// share the same GCRecord value. Rows that were deferred-deleted and rows that are live do not
    /// collide.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    public Guid Guid
    {
        get => guid;

        set => SetPropertyValue(GuidPropertyName, ref guid, value);
    }

    #endregion

    #region Id

    /// <summary>
    /// Key(true) lets the key be generated on insert. The property is hidden in views and has no
    /// edit mask.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public int Id
    {
        get => id;

        set => id = value;
    }

    #endregion

    #region IdOriginal

    string idOriginal = string.Empty;

    /// <summary>
    /// Not editable in the UI and unique together with GCRecord. It is seeded from Guid on
    /// construction and refilled from Guid on save whenever it is blank or whitespace.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed("GCRecord", Unique = true)]
    [LocalizableData(false)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Size(IdOriginalPropertySize)]
    public string? IdOriginal
    {
        get => idOriginal;

        set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
    }

    #endregion

    #region IsValid

    /// <summary>
    /// Read-only in memory. The getter evaluates IsValidAliasExpressionInMemory against this
    /// object, while queries that name IsValid use the UtcNow() alias instead.
    /// </summary>
    [PersistentAlias(IsValidAliasExpression)]
    public bool IsValid => (bool)Evaluate(IsValidAliasExpressionInMemory);

    #endregion

    #region LastRateUpdate

    /// <summary>
    /// Not editable in the UI and shown as a short date. The setter passes the value through
    /// FloorToSecond before storing it.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "d")]
    [ModelDefault("EditMask", "d")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    public DateTime LastRateUpdate
    {
        get => lastRateUpdate;

        set => SetPropertyValue(LastRateUpdatePropertyName, ref lastRateUpdate, value.FloorToSecond());
    }

    #endregion

    #region Name

    string name = string.Empty;

    /// <summary>
    /// Required on Save. NonCloneable, so a cloned rate starts without the source's name.
    /// </summary>
    [RuleRequiredField("VR_ExchangeRate_Name_RequiredField", "Save", SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [NonCloneable]
    [Size(NamePropertySize)]
    public string Name
    {
        get => name;

        set => SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
    }

    #endregion

    #region ObjectLastUpdateAuthorName

    string objectLastUpdateAuthorName = string.Empty;

    /// <summary>
    /// Written by OnSavingInternal from the current auditable user, or from null when no user
    /// exists. Hidden and not editable, and excluded from locking.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    public string? ObjectLastUpdateAuthorName
    {
        get => objectLastUpdateAuthorName;

        set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
    }

    #endregion

    #region ObjectOwnerId

    /// <summary>
    /// Filled in AfterConstructionInternal from the current auditable user. NonCloneable, so a
    /// clone keeps the owner set at its own construction.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [NonCloneable]
    public int? ObjectOwnerId
    {
        get => objectOwnerId;

        set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
    }

    #endregion

    #region ObjectOwnerName

    string objectOwnerName = string.Empty;

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Size(ObjectOwnerNamePropertySize)]
    public string? ObjectOwnerName
    {
        get => objectOwnerName;

        set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
    }

    #endregion

    #region Rate

    /// <summary>
    /// The display shows two decimals while the column keeps eight. For example, 1.23456789 is
    /// stored in full but shown as 1.23.
    /// </summary>
    [ModelDefault("DisplayFormat", "{0:N2}")]
    [ModelDefault("EditMask", "")]
    [RuleRequiredField("VR_ExchangeRate_Rate_RequiredField", "Save", SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    public decimal Rate
    {
        get => rate;

        set => SetPropertyValue(RatePropertyName, ref rate, value);
    }

    #endregion

    #region ValidFrom

    /// <summary>
    /// Inclusive lower bound of the window that IsValid tests. Must not be later than ValidTo, per
    /// the class-level rule.
    /// </summary>
    public DateTime? ValidFrom
    {
        get => validFrom;

        set => SetPropertyValue(ValidFromPropertyName, ref validFrom, value);
    }

    #endregion

    #region ValidTo

    /// <summary>
    /// Exclusive upper bound: at exactly this time, IsValid is already false.
    /// </summary>
    public DateTime? ValidTo
    {
        get => validTo;

        set => SetPropertyValue(ValidToPropertyName, ref validTo, value);
    }

    #endregion

    #region SourceCurrency

    /// <summary>
    /// Required on Save. The association name must match the collection on Currency.
    /// ImmediatePostData pushes an edit to the object at once, before the editor loses focus.
    /// </summary>
    [ModelDefault("AllowEdit", "True")]
    [Association("TargetExchangeRates-SourceCurrency")]
    [ImmediatePostData]
    [RuleRequiredField("VR_ExchangeRate_SourceCurrency_RequiredField", "Save", SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "The source currency must be entered on the exchange rate.")]
    public Currency SourceCurrency
    {
        get => sourceCurrency;

        set => SetPropertyValue(SourceCurrencyPropertyName, ref sourceCurrency, value);
    }

    #region Ref ID

    /// <summary>
    /// Integer view of SourceCurrency for id-based access. It is hidden from the UI and not cloned.
    /// Reading it returns the currency's Id, or null when no currency is set.
    /// </summary>
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias($"{nameof(SourceCurrency)}.Id")]
    [RefId]
    public int? SourceCurrencyRefId
    {
        get => SourceCurrency?.Id;

        set
        {
            // While the object is loading, writes are ignored, and the reference arrives through
            // SourceCurrency itself instead.
            if (IsLoading)
            {
                return;
            }

            if (!value.HasValue)
            {
                SourceCurrency = null;
            }
            else
            {
                // An id that resolves to no Currency throws rather than clearing the reference.
                // For example, setting 42 with no such record fails with a message naming the key
                // 42. Null, handled above, is the only way to clear the currency through this
                // property.
                SourceCurrency = ElrivioSession.GetObjectByKey<Currency>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type '{nameof(Currency)}' with the key '{value}' was not found!");
            }
        }
    }

    #endregion

    #endregion

    #region TargetCurrency

    /// <summary>
    /// Required on Save. It pairs with the SourceExchangeRates-TargetCurrency collection on
    /// Currency and posts edits immediately, like SourceCurrency.
    /// </summary>
    [Association("SourceExchangeRates-TargetCurrency")]
    [ImmediatePostData]
    [RuleRequiredField("VR_ExchangeRate_TargetCurrency_RequiredField", "Save", SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "The target currency must be entered on the exchange rate.")]
    public Currency TargetCurrency
    {
        get => targetCurrency;

        set => SetPropertyValue(TargetCurrencyPropertyName, ref targetCurrency, value);
    }

    #region Ref ID

    /// <summary>
    /// Mirrors SourceCurrencyRefId for TargetCurrency: it ignores writes while loading, clears on
    /// null and throws when the key is not found.
    /// </summary>
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias($"{nameof(TargetCurrency)}.Id")]
    [RefId]
    public int? TargetCurrencyRefId
    {
        get => TargetCurrency?.Id;

        set
        {
            if (IsLoading)
            {
                return;
            }

            if (!value.HasValue)
            {
                TargetCurrency = null;
            }
            else
            {
                TargetCurrency = ElrivioSession.GetObjectByKey<Currency>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type '{nameof(Currency)}' with the key '{value}' was not found!");
            }
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Every instance is bound to the given session. The builder's constructor lambda in
    /// RegisterEntity calls this overload.
    /// </summary>
    public ExchangeRate(Session session)
        : base(session)
    {
    }

    #region Auditable Public Methods

    /// <summary>
    /// Runs once, for new objects only, after base initialisation. Guid comes first because
    /// IdOriginal is derived from it.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();

        // With no auditable user, the owner fields are reset explicitly to null and empty.
        var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();

        if (currentUser is not null)
        {
            ObjectOwnerId = currentUser.Id;
            ObjectOwnerName = currentUser.Name;
        }
        else
        {
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }
    }

    /// <summary>
    /// Only forwards to base. The other bodiless overrides below likewise add no behaviour of their
    /// own.
    /// </summary>
    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Base logic runs first, then the identity, author and timestamps are refreshed. These run on
    /// every save, not only on inserts.
    /// </summary>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // This check restores IdOriginal if it was cleared after construction. Its unique index
        // then keeps a value other than blank.
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            IdOriginal = Guid.ToString();
        }

        // The null-conditional access passes null when no auditable user exists. The setter then
        // normalises that value.
        ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

        // One reading of the clock is used for both stamps, so a new record gets an identical
        // DateInsert and DateUpdate.
        var now = DateTimeProvider.Now;

        if (IsNewObject)
        {
            // DateInsert has no setter, so the field is written directly through SetPropertyValue,
            // and only while the object is still new.
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
        }

        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    #endregion

    #region Public Methods

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion

    #region ELRIVIO Model Builder

    /// <summary>
    /// Registers the type with the model builder. Each Property call repeats a member's kind, size,
    /// converter and audit or notification flags from the attributes above.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Parent-table inheritance mapping, deferred deletion, optimistic locking, auditing and
        // notifications, plus a fixed type id.
        var builder = modelBuilder.Entity<ExchangeRate>()
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("1755D80E-8C42-4E88-BD5F-D7DE44701F23"));

        // Factory the builder uses to create instances bound to a session.
        builder.Constructor(x => new ExchangeRate(x.Session));

        // ReadOnlyPersistent with only a getter, matching the property that has no setter. It is
        // left out of auditing and notifications.
        builder.Property<DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.ReadOnlyPersistent)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        builder.Property<DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.ReadOnlyPersistent)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        builder.Property<string>(DescriptionPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Description)
            .Setter((obj, value) => obj.Description = value)
            .Size(ExchangeRate.DescriptionPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        builder.Property<Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // Marked as the key, and neither audited nor notified.
        builder.Property<int>(IdPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        builder.Property<string>(IdOriginalPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(ExchangeRate.IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // Calculated member that carries both alias forms: the UtcNow() one for queries and the
        // Now() one for in-memory evaluation.
        builder.Property<bool>(IsValidPropertyName)
            .MemberType(ElrivioMemberType.Calculated)
            .Getter(x => x.IsValid)
            .PersistentAlias(ExchangeRate.IsValidAliasExpression, ExchangeRate.IsValidAliasExpressionInMemory)
            .IsAuditable(false)
            .IsNotifiable(false);

        builder.Property<DateTime>(LastRateUpdatePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.LastRateUpdate)
            .Setter((obj, value) => obj.LastRateUpdate = value)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .IsAuditable(true)
            .IsNotifiable(true);

        builder.Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Name)
            .Setter((obj, value) => obj.Name = value)
            .Size(ExchangeRate.NamePropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);

        builder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectLastUpdateAuthorName)
            .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
            .Size(ExchangeRate.ObjectLastUpdateAuthorNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        builder.Property<int?>(ObjectOwnerIdPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectOwnerId)
            .Setter((obj, value) => obj.ObjectOwnerId = value)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        builder.Property<string>(ObjectOwnerNamePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectOwnerName)
            .Setter((obj, value) => obj.ObjectOwnerName = value)
            .Size(ExchangeRate.ObjectOwnerNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        // NUMERIC(28,8) allows 20 digits before the decimal point and 8 after it. Values with more
        // fractional digits do not fit the column as given.
        builder.Property<decimal>(RatePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Rate)
            .Setter((obj, value) => obj.Rate = value)
            .IsAuditable(true)
            .IsNotifiable(true)
            .DbType("NUMERIC(28,8)");

        builder.Property<DateTime?>(ValidFromPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ValidFrom)
            .Setter((obj, value) => obj.ValidFrom = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        builder.Property<DateTime?>(ValidToPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ValidTo)
            .Setter((obj, value) => obj.ValidTo = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Aggregated association to Currency, registered under the same name as the attribute on
        // SourceCurrency.
        builder.Property<Currency>(SourceCurrencyPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("TargetExchangeRates-SourceCurrency", AssociationType.Aggregated)
            .Getter(x => x.SourceCurrency)
            .Setter((obj, value) => obj.SourceCurrency = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Aggregated association for TargetCurrency. The name must match the attribute and the
        // collection on Currency.
        builder.Property<Currency>(TargetCurrencyPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("SourceExchangeRates-TargetCurrency", AssociationType.Aggregated)
            .Getter(x => x.TargetCurrency)
            .Setter((obj, value) => obj.TargetCurrency = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }

    #endregion
}
