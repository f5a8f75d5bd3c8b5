/*
 * Registers the persistence model of FilterNode with a ModelBuilder and supplies its life-cycle
 * overrides. RegisterEntity declares FilterNode as a child of ProcessingNode stored in the
 * parent's table, with deferred deletion, optimistic locking, auditing and notification, a fixed
 * type id, a session-based factory and six properties. Each property's getter and setter delegates
 * go through the public properties declared in FilterNode.cs. The overrides forward to the base
 * class, and OnLoaded and OnChangedInternal then call the partial hooks OnLoadedCore and
 * OnChangedCore.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace VELTETOR.BOMES.Persistent
{
    public sealed partial class FilterNode
    {
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // ParentTable mapping stores FilterNode's own fields in the ProcessingNode table;
            // these settings match the MapInheritance and DeferredDeletion attributes on the class
            // in FilterNode.cs.
            var entity = modelBuilder.Entity<FilterNode>()
                .Parent(modelBuilder.Entity<ProcessingNode>())
                .MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.TypeId(new System.Guid("3f035141-afaa-4d39-996a-dbddb96f568c"));

            // The model uses this factory to create instances, binding each new node to the same
            // session as x through the constructor below.
            entity.Constructor(x => new FilterNode(x.Session));
            
            // Each setter delegate assigns through the public property, so writes made through the
            // model take the same SetPropertyValue path as direct assignments.
            entity.Property<double>(DifferencePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
                .Getter(x => x.Difference)
                .Setter((obj, value) => obj.Difference = value)
                .IsAuditable()
                .IsNotifiable();
            // A null StartValue makes IsChange adopt the first pushed value as its reference,
            // while a set value becomes the first reference instead.
            entity.Property<double?>(StartValuePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
                .Getter(x => x.StartValue)
                .Setter((obj, value) => obj.StartValue = value)
                .IsAuditable()
                .IsNotifiable();
            entity.Property<FilterChangeMode>(FilterChangeModePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
                .Getter(x => x.FilterChangeMode)
                .Setter((obj, value) => obj.FilterChangeMode = value)
                .IsAuditable()
                .IsNotifiable();
            entity.Property<FilterComparisonMode>(FilterComparisonModePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
                .Getter(x => x.FilterComparisonMode)
                .Setter((obj, value) => obj.FilterComparisonMode = value)
                .IsAuditable()
                .IsNotifiable();
            entity.Property<FilterDifferenceMode>(FilterDifferenceModePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
                .Getter(x => x.FilterDifferenceMode)
                .Setter((obj, value) => obj.FilterDifferenceMode = value)
                .IsAuditable()
                .IsNotifiable();
            // With FilterType.Any, IsChange and HasChangedByPercentage ignore Difference and all
            // mode settings; any other value selects the comparison operator.
            entity.Property<FilterType>(FilterTypePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
                .Getter(x => x.FilterType)
                .Setter((obj, value) => obj.FilterType = value)
                .IsAuditable()
                .IsNotifiable();
        }
        #region Extended (Custom Code Included Within Generated Class)
        #region Initialization (Constructor, AfterConstruction)
        /// <summary>
        /// The factory registered in RegisterEntity needs this constructor, which only hands the
        /// session to ProcessingNode.
        /// </summary>
        public FilterNode(DevExpress.Xpo.Session session) : base(session)
        {
        }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }
        #endregion

        #region Life Cycle (OnLoading, OnLoaded, OnChangingInternal, OnChangedInternal, OnSavingInternal, OnSavedInternal, OnDeletingInternal, OnDeletedInternal)
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        #region OnLoaded
        protected override void OnLoaded()
        {
            base.OnLoaded();
            // This runs after base.OnLoaded, so a hook implementation sees the fully loaded state.
            OnLoadedCore();
        }

        partial void OnLoadedCore();
        #endregion

        #region OnChanged
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        partial void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue);
        #endregion

        /// <summary>
        /// The saving, saved, deleting and deleted steps add nothing beyond the base class.
        /// </summary>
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
        #endregion

        /// <summary>
        /// FilterNode adds no calculated properties, so initialization is left to the base.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #region Commands
        #endregion
        #endregion
    }
}
