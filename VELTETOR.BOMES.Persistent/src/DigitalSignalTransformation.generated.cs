/*
 * Holds the three persisted settings of the transformation: AggregationLevel, OutputDataType and
 * TransformedValue. Each is backed by a field and a property-name constant that also serves as its
 * JSON key and change identifier. New objects get Day, One and Hours as defaults, and a change to
 * any of the three triggers monitoring board versioning. RegisterEntity describes the type and its
 * properties to the model builder; the remaining lifecycle overrides only pass through to the base
 * class.
 */
using System;

using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;

namespace VELTETOR.BOMES.Persistent
{
    public sealed partial class DigitalSignalTransformation
    {
        /// <summary>
        /// Read by AfterConstructionInternal; the other two defaults are set directly in
        /// AfterConstructionCore.
        /// </summary>
        public const AggregationLevel AggregationLevelDefaultValue = AggregationLevel.Day;
        private AggregationLevel aggregationLevel;
        /// <summary>
        /// The name constants are shared by SetPropertyValue, OnChangedCore, RegisterEntity and the
        /// JSON members. If one is renamed, stored JSON under the old name is read as missing and
        /// falls back to defaults.
        /// </summary>
        public const string AggregationLevelPropertyName = "AggregationLevel";
        private DigitalSignalTransformationOutput outputDataType;
        public const string OutputDataTypePropertyName = "OutputDataType";
        private DigitalSignalTransformationValue transformedValue;
        public const string TransformedValuePropertyName = "TransformedValue";

        /// <summary>
        /// Do not use Output themself since it produces AggregationLevel.Undefined results.
        /// </summary>
        [ImmediatePostData]
        [EnumPropertyEditorOptions(DataSourceMethod = nameof(GetAvailableAggregationLevels))]
        public AggregationLevel AggregationLevel
        {
            get
            {
                return aggregationLevel;
            }
            set
            {
                // Writes through XPO's SetPropertyValue under the name constant, the same name
                // OnChangedCore checks for.
                SetPropertyValue<AggregationLevel>(AggregationLevelPropertyName, ref aggregationLevel, value);
            }
        }

        /// <summary>
        /// ImmediatePostData posts edits at once, so views react to a new output unit without
        /// waiting for focus to leave the editor.
        /// </summary>
        [ImmediatePostData]
        public DigitalSignalTransformationOutput OutputDataType
        {
            get
            {
                return outputDataType;
            }
            set
            {
                SetPropertyValue<DigitalSignalTransformationOutput>(OutputDataTypePropertyName, ref outputDataType, value);
            }
        }

        /// <summary>
        /// This value defines whitch value is counted as activated one.
        /// 1 => DST will count Value 1 as present signal (counted value)
        /// 0 => Dst will count value 0 as present signal (counted value)
        /// </summary>
        [ImmediatePostData]
        public DigitalSignalTransformationValue TransformedValue
        {
            get
            {
                return transformedValue;
            }
            set
            {
                SetPropertyValue<DigitalSignalTransformationValue>(TransformedValuePropertyName, ref transformedValue, value);
            }
        }

        /// <summary>
        /// Session-bound constructor, also used by the constructor delegate registered in
        /// RegisterEntity.
        /// </summary>
        public DigitalSignalTransformation(Session session) : base(session)
        {
        }

        /// <summary>
        /// Base initialization runs first, then the defaults are assigned through the property
        /// setters, so they go through SetPropertyValue like any edit.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            AggregationLevel = DigitalSignalTransformation.AggregationLevelDefaultValue;
            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            TransformedValue = DigitalSignalTransformationValue.One;
            OutputDataType = DigitalSignalTransformationOutput.Hours;
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// Base handling runs before the type-specific reaction in OnChangedCore.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only the three settings that shape the computed output request a new monitoring
            // board version; changes to other members are ignored here.
            if (propertyName == TransformedValuePropertyName ||
                propertyName == OutputDataTypePropertyName ||
                propertyName == AggregationLevelPropertyName)
            {
                this.TryRegisterMonitoringBoardVersioning();
            }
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

        /// <summary>
        /// Mirrors the class attributes (parent-table inheritance, deferred deletion) and adds
        /// optimistic locking, auditing and notifications; the fixed TypeId identifies this entity
        /// type in the model.
        /// </summary>
        public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
        {
            var builder = modelBuilder.Entity<DigitalSignalTransformation>()
                .Parent(modelBuilder.Entity<ExecutableNode>())
                .MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("fca5013b-ffe2-4e5f-8e43-29ae7eafa1c0"));

            // Lets the model create instances with the builder's session.
            builder.Constructor(x => new DigitalSignalTransformation(x.Session));

            // Each property is wired to its public getter and setter, so writes made through the
            // model still go through SetPropertyValue.
            builder.Property<AggregationLevel>(AggregationLevelPropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
                .Getter(x => x.AggregationLevel)
                .Setter((obj, value) => obj.AggregationLevel = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            builder.Property<DigitalSignalTransformationOutput>(OutputDataTypePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
                .Getter(x => x.OutputDataType)
                .Setter((obj, value) => obj.OutputDataType = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            builder.Property<DigitalSignalTransformationValue>(TransformedValuePropertyName)
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
                .Getter(x => x.TransformedValue)
                .Setter((obj, value) => obj.TransformedValue = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
