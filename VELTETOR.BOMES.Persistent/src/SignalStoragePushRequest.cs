/*
 * Persists a push request that links a MetricModification to a SignalStorage, along with the time
 * it was requested and, optionally, the time it was processed. Both date setters send their values
 * through DateTimeUtils.FloorToSecond before SetPropertyValue. The two RefId properties expose the
 * related objects by key: reading one returns the related Id, and writing one looks the object up
 * in ElrivioSession and assigns the reference. Records are read-only in the generated UI, and they
 * are removed outright on deletion because deferred deletion and optimistic locking are both off.
 */
using System;
using System.ComponentModel;


using VELTETOR.Utils;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Persistent;

[OptimisticLocking(false)]
[DeferredDeletion(false)]
[ModelDefault("AllowNew", "False")]
[ModelDefault("AllowEdit", "False")]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed partial class SignalStoragePushRequest
    : VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject
{
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    public DateTime? DateProcessed
    {
        get => dateProcessed;
        set
        {
            // A null value is stored as null without reaching FloorToSecond, so the cast to
            // DateTime only runs for a non-null value.
            SetPropertyValue(
                DateProcessedPropertyName,
                ref dateProcessed,
                value == null ? null : DateTimeUtils.FloorToSecond((DateTime)value)
            );
        }
    }

    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    public DateTime DateRequested
    {
        get => dateRequested;
        // There is no null branch here, unlike DateProcessed, so every stored request time goes
        // through FloorToSecond.
        set => SetPropertyValue(DateRequestedPropertyName, ref dateRequested, DateTimeUtils.FloorToSecond(value));
    }

    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
    public long Id
    {
        get => id;
        set => SetPropertyValue(IdPropertyName, ref id, value);
    }

    /// <summary>
    /// Computed by evaluating IsProcessedAliasExpression against this object; it has no backing
    /// field and no setter, so it cannot be assigned directly.
    /// </summary>
    [PersistentAlias(IsProcessedAliasExpression)]
    public bool IsProcessed => (bool)Evaluate(IsProcessedAliasExpression);

    [ImmediatePostData]
    [ModelDefault("AllowEdit", "False")]
    [Association("SignalStoragePushRequests-MetricModification")]
    public MetricModification MetricModification
    {
        get => metricModification;
        set => SetPropertyValue(MetricModificationPropertyName, ref metricModification, value);
    }

    [PersistentAlias("MetricModification.Id")]
    [NonCloneable]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.RefId]
    [Browsable(false)]
    public long? MetricModificationRefId
    {
        // Reading yields null when no MetricModification is linked, otherwise its Id.
        get => MetricModification?.Id;
        set
        {
            // While the object is loading, the setter does nothing, so the MetricModification
            // reference loaded by the session is not replaced through a key lookup.
            if (IsLoading) return;

            if (value == null)
            {
                MetricModification = null;
                return;
            }

            // An unknown key throws instead of clearing the link: assigning 7 when no
            // MetricModification has key 7 in ElrivioSession raises InvalidOperationException and
            // leaves the previous reference in place.
            MetricModification =
                ElrivioSession.GetObjectByKey<MetricModification>((long)value)
                ?? throw new InvalidOperationException($"The record of type 'MetricModification' with the key '{value}' was not found!");
        }
    }

    [ImmediatePostData]
    [ModelDefault("AllowEdit", "False")]
    [Association("SignalStoragePushRequests-SignalStorage")]
    public SignalStorage SignalStorage
    {
        get => signalStorage;
        set => SetPropertyValue(SignalStoragePropertyName, ref signalStorage, value);
    }

    [PersistentAlias("SignalStorage.Id")]
    [NonCloneable]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.RefId]
    [Browsable(false)]
    public int? SignalStorageRefId
    {
        get => SignalStorage?.Id;
        set
        {
            // Follows the same rules as MetricModificationRefId: ignored during loading, null
            // unlinks, and a missing key throws; the key here is an int rather than a long.
            if (IsLoading) return;

            if (value == null)
            {
                SignalStorage = null;
                return;
            }

            SignalStorage =
                ElrivioSession.GetObjectByKey<SignalStorage>((int)value)
                ?? throw new InvalidOperationException($"The record of type 'SignalStorage' with the key '{value}' was not found!");
        }
    }

    public SignalStoragePushRequest(Session session)
        : base(session)
    {
    }

    /// <summary>
    /// This and the following lifecycle overrides only forward to the base class and add no
    /// behavior of their own.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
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

    public override void InitializePersistentPropertyCalculations(VELTETOR.Enterprise.BusinessModelling.CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }
}
