/*
 * Stores the settings and current value of a named integer sequence in its own table: a unique
 * Identifier, the current Value, a Step, a MaxValue and a rotation flag. New objects start with
 * rotation off, MaxValue at Int32.MaxValue, Step 1 and Value 0. Nothing in this class reads Step,
 * MaxValue or the rotation flag, or changes Value after construction. RegisterEntity declares the
 * same columns to the model builder with auditing and notification turned off.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [ImportProperty("Identifier")]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class IntegerSequence : ElrivioBaseObject, IInt32IdentifiedObject
    {
        /// <summary>
        /// This is the backing field for the Id key. The Id setter assigns it directly, while the
        /// other properties go through SetPropertyValue.
        /// </summary>
        private int id;
        public const string IdPropertyName = "Id";
        public const string IdentifierPropertyName = "Identifier";
        /// <summary>
        /// This length is used both by the Size attribute on Identifier and by its Size in
        /// RegisterEntity, so both stay at 255 characters.
        /// </summary>
        public const int IdentifierPropertySize = 255;

        /// <summary>
        /// AfterConstructionInternal applies the *DefaultValue constants. Value has no default
        /// constant and starts at the int default of 0.
        /// </summary>
        public const bool IsValueRotationEnabledDefaultValue = false;
        private bool isValueRotationEnabled;
        public const string IsValueRotationEnabledPropertyName = "IsValueRotationEnabled";

        public const int MaxValueDefaultValue = Int32.MaxValue;
        private int maxValue;
        public const string MaxValuePropertyName = "MaxValue";

        public const int StepDefaultValue = 1;
        private int step;
        public const string StepPropertyName = "Step";

        private int value;
        public const string ValuePropertyName = "Value";

        [Key(true)]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Saving with an empty Identifier fails this Save-context rule. The unique index means two
        /// sequences cannot share one identifier in the database.
        /// </summary>
        [RuleRequiredField("VR_IntegerSequence_Identifier_RequiredField", DefaultContexts.Save)]
        [Indexed(Unique = true), Size(IdentifierPropertySize)]
        public string Identifier {
            get
            {
                return identifier;
            }
            set
            {
                // Incoming values go through TrimToEmptyString before SetPropertyValue compares
                // and stores them.
                SetPropertyValue(IdentifierPropertyName, ref identifier, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// ImmediatePostData makes the editor post a change of the rotation flag to the object at
        /// once.
        /// </summary>
        [ImmediatePostData]
        public bool IsValueRotationEnabled
        {
            get
            {
                return isValueRotationEnabled;
            }
            set
            {
                SetPropertyValue(IsValueRotationEnabledPropertyName, ref isValueRotationEnabled, value);
            }
        }


        /// <summary>
        /// The display format "#,0.##" adds group separators, so 2147483647 shows as 2,147,483,647.
        /// The empty EditMask clears any edit mask.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                SetPropertyValue(MaxValuePropertyName, ref maxValue, value);
            }
        }

        [ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        public int Step
        {
            get
            {
                return step;
            }
            set
            {
                SetPropertyValue(StepPropertyName, ref step, value);
            }
        }


        /// <summary>
        /// The setter writes this.value because the implicit setter parameter is also named value
        /// and hides the field.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                SetPropertyValue(ValuePropertyName, ref this.value, value);
            }
        }

        /// <summary>
        /// The field starts as string.Empty, so a new sequence reads an empty Identifier instead of
        /// null until one is set.
        /// </summary>
        private string identifier = string.Empty;

        public IntegerSequence(Session session) : base(session)
        { }

        /// <summary>
        /// The base construction runs first. The three defaults are then applied through the
        /// property setters, so they pass through SetPropertyValue like edits.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            this.IsValueRotationEnabled = IsValueRotationEnabledDefaultValue;
            this.MaxValue = MaxValueDefaultValue;
            this.Step = StepDefaultValue;
        }

        /// <summary>
        /// The hooks from here to CheckModel only call the base implementation, so lifecycle
        /// behaviour comes from ElrivioBaseObject.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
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

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Unlike the two other entities, this one has no parent and maps to its own table. Id
            // is registered as the key, and the other five properties are plain persistent
            // columns.
            var entity = modelBuilder.Entity<IntegerSequence>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("0a2b0eff-afc6-48be-a8fc-b32e6fa4b744"));
            entity.Constructor(session => new IntegerSequence(session.Session));
            entity.ModelSource(XpoModelSource.Generated);
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(IdentifierPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Identifier)
                .Setter((obj, value) => obj.Identifier = value)
                .Size(IdentifierPropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<bool>(IsValueRotationEnabledPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsValueRotationEnabled)
                .Setter((obj, value) => obj.IsValueRotationEnabled = value)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<int>(MaxValuePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.MaxValue)
                .Setter((obj, value) => obj.MaxValue = value)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<int>(StepPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Step)
                .Setter((obj, value) => obj.Step = value)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<int>(ValuePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Value)
                .Setter((obj, value) => obj.Value = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
