#if !ExcludeGeneratedCode
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.ReportsV2;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.Data.Filtering;
namespace VELTETOR.Enterprise.BusinessModelling {
    [DeferredDeletion(false)]
    [OptimisticLocking(false)]
    public sealed class ScriptToComponentLink  : ElrivioBaseObject,  IIntIdentifiedObject  {
        private int id;
        public const string IdPropertyName = "Id";
        [DevExpress.Xpo.KeyAttribute(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id { get => id; set => id = value; }

        private Script script;
        public const string ScriptPropertyName = "Script";
        [RuleRequiredField("VR_ScriptToComponentLink_Script_RequiredField", "Save", Name = "RequiredField - aggregated composite", SkipNullOrEmptyValues = false, ResultType = ValidationResultType.Error)]
        [ImmediatePostData]
        [Association("ScriptToComponentLinks-Script")]
        public Script Script
        {
            get => script;
            set => SetPropertyValue<Script>(ScriptPropertyName, ref script, value);
        }

        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("Script.Id")]
        [RefId]
        public int? ScriptRefId
        {
            get => Script == null ? (int?)null : Script.Id;
            set
            {
                if (IsLoading) return;
                if (!value.HasValue)
                    Script = null;
                else
                    Script = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Script>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'Script' with the key '{value}' was not found!");
            }
        }

        private ScriptComponent scriptComponent;
        public const string ScriptComponentPropertyName = "ScriptComponent";
        [RuleRequiredField("VR_ScriptToComponentLink_ScriptComponent_RequiredField", "Save", Name = "RequiredField - aggregated composite", SkipNullOrEmptyValues = false, ResultType = ValidationResultType.Error)]
        [ImmediatePostData]
        [Association("ScriptToComponentLinks-ScriptComponent")]
        public ScriptComponent ScriptComponent
        {
            get => scriptComponent;
            set => SetPropertyValue<ScriptComponent>(ScriptComponentPropertyName, ref scriptComponent, value);
        }

        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("ScriptComponent.Id")]
        [RefId]
        public int? ScriptComponentRefId
        {
            get => ScriptComponent == null ? (int?)null : ScriptComponent.Id;
            set
            {
                if (IsLoading) return;
                if (!value.HasValue)
                    ScriptComponent = null;
                else
                    ScriptComponent = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ScriptComponent>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'ScriptComponent' with the key '{value}' was not found!");
            }
        }

        public ScriptToComponentLink(Session session) : base(session) { }
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
        }
        protected override void OnLoading() {
            base.OnLoading();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue) {
            if (propertyName == ScriptPropertyName || propertyName == ScriptComponentPropertyName) {
                (oldValue as ScriptComponent)?.RegisterPropertyUpdateRequest(nameof(ScriptComponent.IsEnabled));
                (newValue as ScriptComponent)?.RegisterPropertyUpdateRequest(nameof(ScriptComponent.IsEnabled));
                ElrivioSession.RegisterScriptValidation();
            }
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

        public static void RegisterEntity(ModelBuilder modelBuilder) {
            EntityBuilder<ScriptToComponentLink> entity = modelBuilder.Entity<ScriptToComponentLink>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("70900233-13ed-4b03-95bf-a7d64e8064b1"));
            entity.Constructor(x => new ScriptToComponentLink(x.Session));
            entity.ModelSource(XpoModelSource.Xpo);

            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj,value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<Script>(ScriptPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association("ScriptToComponentLinks-Script", AssociationType.Direct)
                .Getter(x => x.Script)
                .Setter((obj,value) => obj.Script = value)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<ScriptComponent>(ScriptComponentPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association("ScriptToComponentLinks-ScriptComponent", AssociationType.Direct)
                .Getter(x => x.ScriptComponent)
                .Setter((obj,value) => obj.ScriptComponent = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
#endif
