/*
 * Defines an email message that belongs to one ReportDelivery, stored in the EmailMessage table
 * and registered as a child entity of EmailMessage. The message can be linked through the
 * ReportDelivery reference or through ReportDeliveryRefId, which takes a key and resolves it to
 * the matching ReportDelivery via the session. RegisterEntity declares the same settings the class
 * attributes carry (parent-table mapping, deferred deletion, default property, association) to the
 * ModelBuilder. The lifecycle overrides only forward to EmailMessage and add no behavior.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;
using System.ComponentModel;
using DevExpress.Xpo.DB;
using System.Runtime.CompilerServices;
using VELTETOR.Utils.Metadata;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;
#pragma warning disable CS0067

[MapInheritance(MapInheritanceType.ParentTable)]
[XafDefaultProperty(nameof(EmailMessage.Subject))]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class ReportDeliveryEmailMessage : EmailMessage {
    /// <summary>
    /// Backing field for the many-to-one link; written only through SetPropertyValue so that change
    /// notification and dirty tracking run.
    /// </summary>
    private ReportDelivery reportDelivery;
    public const string ReportDeliveryPropertyName = "ReportDelivery";
    /// <summary>
    /// The association name must match the one on the ReportDelivery side and the one passed to
    /// Association in RegisterEntity.
    /// </summary>
    [Association(@"ReportDeliveryEmailMessages-ReportDelivery")]
    [ImmediatePostData]
    public ReportDelivery ReportDelivery {
        get {
            return reportDelivery;
        }
        set {
            SetPropertyValue(ReportDeliveryPropertyName, ref reportDelivery, value);
        }
    }
    /// <summary>
    /// The PersistentAlias lets criteria on ReportDeliveryRefId be evaluated as ReportDelivery.Id,
    /// so the key needs no column of its own.
    /// </summary>
    [NonCloneable]
    [RefId]
    [Browsable(false)]
    [PersistentAlias("ReportDelivery.Id")]
    public Int32? ReportDeliveryRefId {
        get {
            return ReportDelivery?.Id;
        }
        set {
            // While XPO is loading the object, assignments to the alias are ignored so they do not
            // replace the reference that loading sets.
            if(IsLoading) {
                return;
            }
            // A null key clears the link rather than looking anything up.
            if(!value.HasValue) {
                ReportDelivery = null;
                return;
            }
            // Resolves the key through the session; when nothing is found, for example for a key
            // of 42, an InvalidOperationException is thrown that names '42'.
            ReportDelivery = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ReportDelivery>(value.Value, false)
                ?? throw new System.InvalidOperationException($"The record of type 'ReportDelivery' with the key '{value}' was not found!");
        }
    }



    public ReportDeliveryEmailMessage(Session session)
        : base(session) {
    }


    /// <summary>
    /// <para>This method is invoked at the end of a constructor's code.</para>
    /// <para>To learn more about constructors, see <see href="https://docs.microsoft.com/en-us/dotnet/csharp/programming-guide/classes-and-structs/constructors">Constructors (C# Programming Guide)</see>.</para>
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
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue) {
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
    /// The property name passed to Property must equal ReportDeliveryPropertyName for getter,
    /// setter and association to bind; the fixed TypeId Guid identifies this entity type.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder) {
        var entityBuilder = modelBuilder.Entity<ReportDeliveryEmailMessage>()
            .Parent(modelBuilder.Entity<EmailMessage>())
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .XafDefaultProperty(SubjectPropertyName)
            .IsNotifiable(true)
            .TypeId(new Guid("ad45205d-5852-47e0-97c9-0f2689b886df"));

        entityBuilder.Constructor(x => new ReportDeliveryEmailMessage(x.Session));
        entityBuilder.ModelSource(VELTETOR.Enterprise.Xpo.Model.XpoModelSource.Session);

        entityBuilder.Property<ReportDelivery>(ReportDeliveryPropertyName)
             .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Association(@"ReportDeliveryEmailMessages-ReportDelivery", AssociationType.None)
             .Getter(x => x.ReportDelivery)
             .Setter((obj, value) => obj.ReportDelivery = value)
             .IsAuditable(true)
             .IsNotifiable(true);


    }




}
