/*
 * A persistent XPO business object describes a job trigger that is either cron-based or a simple
 * repeat. Rules keyed on Type 0 cover the cron fields and rules keyed on Type 1 cover the
 * RepeatCount and RepeatInterval fields. Appearance rules hide the fields of the other kind, and
 * save-time validation checks only the fields of the current kind. Code is a calculated, persisted
 * and uniquely indexed summary that is rebuilt through RegisterPropertyUpdateRequest whenever
 * Type, CronExpression, Name, RepeatCount or RepeatInterval changes. AfterConstructionInternal
 * sets identity, owner and defaults on new objects, and OnSavingInternal fills IdOriginal, the
 * last author and the timestamps before every save.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.Utils.Converters;

using System;

using VELTETOR.Utils;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;

using DevExpress.ExpressApp.ConditionalAppearance;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [AppearanceRule( "Cron_Hidden_Properties", AppearanceItemType.ViewItem, TargetItems = "CronExpression, CronDescription", Context = "Any", Criteria = "Type != 0" )]
    [AppearanceRule( "Simple_Hidden_Properties", AppearanceItemType.ViewItem, TargetItems = "RepeatCount, RepeatInterval", Context = "Any", Criteria = "Type != 1" )]
    [XafDefaultProperty( NamePropertyName )]
    [DeferredDeletion( true )]
    [RuleCriteria( "VR_TaskJobTrigger_CronExpression_Valid", DefaultContexts.Save,
                   "IsValidCronExpression(CronExpression)",
                   TargetCriteria = "Type = 0",
                   CustomMessageTemplate = "Must be valid Cron expression.",
                   Name = "CronExpression_Valid" )]
    [RuleCombinationOfPropertiesIsUnique( "VR_TaskJobTrigger_RepeatCount_RepeatInterval_Unique", DefaultContexts.Save,
                                          "RepeatCount, RepeatInterval",
                                          TargetCriteria = "Type = 1",
                                          CustomMessageTemplate = "The combination of RepeatCount and RepeatInterval is already in use by another simple trigger.",
                                          Name = "RepeatCount_RepeatInterval_Unique" )]
    public sealed partial class TaskJobTrigger
        : ElrivioBaseObject, IEnableDisable, IInt32RootObject
    {
        /// <summary>
        /// Only passes the session to the base class. Defaults belong in AfterConstructionInternal
        /// because, in XPO, objects loaded from the database also go through this constructor.
        /// </summary>
        public TaskJobTrigger( Session session )
            : base( session )
        {
        }

        /// <summary>
        /// Returns Name, so captions and lookups show the trigger's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A RepeatCount of -1 is the default applied to new objects, and it is also the lowest
        /// value the RepeatCount editor allows.
        /// </summary>
        public const int  RepeatCountDefaultValue = -1;
        /// <summary>
        /// This default is a property rather than a const because C# cannot declare a TimeSpan as a
        /// const. One hour is stored as RepeatInterval 1.0.
        /// </summary>
        public static TimeSpan RepeatIntervalDefaultValue => TimeSpan.FromHours( 1 );

        #region [CronExpression]

        public const string CronExpressionPropertyName = nameof( CronExpression );
        public const int CronExpressionPropertySize = 100;
        /// <summary>
        /// Starts as the empty string, and the setter trims every assigned value.
        /// </summary>
        string cronExpression = string.Empty;

        /// <summary>
        /// Cron uniqueness is checked only on save and only for triggers whose Type is 0. Simple
        /// triggers can therefore share any leftover CronExpression value.
        /// </summary>
        [RuleUniqueValue( "VR_TaskJobTrigger_CronExpression_Unique_Cron_Description", DefaultContexts.Save,
                          TargetCriteria = "Type = 0",
                          CustomMessageTemplate = "The Cron expression {TargetObject.CronExpression} is already in use by another trigger.",
                          Name = "Unique_Cron_Description")]
        [EditorAlias( "ELRIVIO CronExpressionTemplatePropertyEditor" )]
        [Size( CronExpressionPropertySize ), LocalizableData( false )]
        public string CronExpression
        {
            get
            {
                return cronExpression;
            }

            set
            {
                // Trims the value before storing it. SetPropertyValue raises the change
                // notification that reaches OnChangedCore and requests a Code recalculation.
                SetPropertyValue( CronExpressionPropertyName, ref cronExpression, StringUtils.TrimToEmptyString( value ) );
            }
        }

        #endregion [CronExpression]

        #region [DateInsert]

        /// <summary>
        /// DateInsert is a read-only alias over dateInsert. Only OnSavingInternal writes it, and
        /// only on the first save.
        /// </summary>
        [PersistentAlias( "dateInsert" ), ReadOnlyPersistentProperty]
        [NonCloneable]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        [ModelDefault( "DisplayFormat", "G" ), ModelDefault( "EditMask", "G" )]
        public DateTime DateInsert => dateInsert;
        public const string DateInsertPropertyName = nameof( DateInsert );
        /// <summary>
        /// The column name and value converter sit on the field itself, so the stored value goes
        /// through GeneralDateTimeConverter.
        /// </summary>
        [Persistent( "DateInsert" ), ValueConverter( typeof( ValueConverters.GeneralDateTimeConverter ) )]
        private DateTime dateInsert;

        #endregion [DateInsert]

        #region [DateUpdate]

        /// <summary>
        /// DateUpdate is stamped on every save, and LockingDisabled keeps it out of the optimistic
        /// locking comparison.
        /// </summary>
        [PersistentAlias( "dateUpdate" ), ReadOnlyPersistentProperty]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        [ModelDefault( "DisplayFormat", "G" ), ModelDefault( "EditMask", "G" )]
        public DateTime DateUpdate => dateUpdate;
        public const string DateUpdatePropertyName = nameof( DateUpdate );
        [Persistent( "DateUpdate" ), ValueConverter( typeof( ValueConverters.GeneralDateTimeConverter ) )]
        private DateTime dateUpdate;

        #endregion [DateUpdate]

        #region [Description]
        /// <summary>
        /// Holds up to 2000 characters. The setter trims values, and the field starts as the empty
        /// string.
        /// </summary>
        [IgnoreSystemObjectValidation]
        [Size( DescriptionPropertySize )]
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                SetPropertyValue( DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString( value ) );
            }
        }

        public const string DescriptionPropertyName = nameof( Description );
        public const int DescriptionPropertySize = 2000;
        private string description = string.Empty;

        #endregion [Description]

        #region [Guid]

        /// <summary>
        /// Guid is indexed uniquely together with GCRecord. With deferred deletion, a soft-deleted
        /// row keeps its Guid without blocking a live row that has the same value.
        /// </summary>
        [NonCloneable]
        [Indexed( nameof( GCRecord ), Unique = true )]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue( GuidPropertyName, ref guid, value );
            }
        }
        public const string GuidPropertyName = nameof( Guid );
        private Guid guid;

        #endregion [Guid]

        #region [Id]

        /// <summary>
        /// Id is the key and is assigned directly rather than through SetPropertyValue, so setting
        /// it raises no change notification and never triggers a Code recalculation.
        /// </summary>
        [Key( true )]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        [ModelDefault( "DisplayFormat", "#,0.##" ), ModelDefault( "EditMask", "" )]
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
        public const string IdPropertyName = nameof( Id );
        private int id;

        #endregion [Id]

        #region [IdOriginal]

        /// <summary>
        /// IdOriginal is filled from Guid at construction and again on save if it is blank. It is
        /// not editable in the UI and is unique alongside GCRecord.
        /// </summary>
        [NonCloneable]
        [Indexed( nameof( GCRecord ), Unique = true )]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        [Size( IdOriginalPropertySize )]
        [ModelDefault( "AllowEdit", "False" ), LocalizableData( false )]
        public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            set
            {
                SetPropertyValue( IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString( value ) );
            }
        }
        public const string IdOriginalPropertyName = nameof( IdOriginal );
        public const int IdOriginalPropertySize = 255;
        private string idOriginal = string.Empty;

        #endregion [IdOriginal]

        #region [IsEnabled]

        /// <summary>
        /// ImmediatePostData posts the value as soon as it changes in the UI. New triggers start
        /// enabled.
        /// </summary>
        [ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetPropertyValue( IsEnabledPropertyName, ref isEnabled, value );
            }
        }
        public const string IsEnabledPropertyName = nameof( IsEnabled );
        private bool isEnabled;

        #endregion [IsEnabled]

        #region [IsSystemObject]

        /// <summary>
        /// New triggers start as non-system objects, and the flag is not copied when a trigger is
        /// cloned.
        /// </summary>
        [ImmediatePostData]
        [NonCloneable]
        public bool IsSystemObject
        {
            get
            {
                return isSystemObject;
            }
            set
            {
                SetPropertyValue( IsSystemObjectPropertyName, ref isSystemObject, value );
            }
        }
        public const string IsSystemObjectPropertyName = nameof( IsSystemObject );
        private bool isSystemObject;

        #endregion [IsSystemObject]

        #region [Name]

        /// <summary>
        /// Name is required and unique both by validation rule and by a unique index with GCRecord.
        /// Because Name feeds Code, changing it also refreshes the fallback Code.
        /// </summary>
        [RuleRequiredField( "VR_TaskJobTrigger_Name_RequiredField", DefaultContexts.Save )]
        [RuleUniqueValue( "VR_TaskJobTrigger_Name_unique", DefaultContexts.Save )]
        [IgnoreSystemObjectValidation]
        [Indexed( nameof( GCRecord ), Unique = true )]
        [Size( NamePropertySize )]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyValue( NamePropertyName, ref name, StringUtils.TrimToEmptyString( value ) );
            }
        }
        public const string NamePropertyName = nameof( Name );
        public const int NamePropertySize = 100;
        private string name = string.Empty;

        #endregion [Name]

        #region [ObjectLastUpdateAuthorName]

        /// <summary>
        /// OnSavingInternal overwrites this on every save from the current security user.
        /// LockingDisabled keeps that write out of the locking check.
        /// </summary>
        [Size( ObjectLastUpdateAuthorNamePropertySize )]
        [ModelDefault( "AllowEdit", "False" )]
        [NonCloneable]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue( ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString( value ) );
            }
        }
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof( ObjectLastUpdateAuthorName );
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        string objectLastUpdateAuthorName = string.Empty;

        #endregion [ObjectLastUpdateAuthorName]

        #region [ObjectOwnerId]

        /// <summary>
        /// ObjectOwnerId is set once in AfterConstructionInternal from the current user, and it
        /// stays null when there is no user.
        /// </summary>
        [ModelDefault( "AllowEdit", "False" ), ModelDefault( "DisplayFormat", "#,0.##" ), ModelDefault( "EditMask", "" )]
        [NonCloneable]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        public int? ObjectOwnerId
        {
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue( ObjectOwnerIdPropertyName, ref objectOwnerId, value );
            }
        }
        public const string ObjectOwnerIdPropertyName = nameof( ObjectOwnerId );
        private int? objectOwnerId;

        #endregion [ObjectOwnerId]

        #region [ObjectOwnerName]

        [Size( ObjectOwnerNamePropertySize )]
        [ModelDefault( "AllowEdit", "False" )]
        [NonCloneable]
        [ElrivioVisibleInListView( false ), ElrivioVisibleInDetailView( false ), ElrivioVisibleInLookupListView( false )]
        public string ObjectOwnerName
        {
            get
            {
                return objectOwnerName;
            }
            set
            {
                SetPropertyValue( ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString( value ) );
            }
        }
        public const string ObjectOwnerNamePropertyName = nameof( ObjectOwnerName );
        public const int ObjectOwnerNamePropertySize = 100;
        string objectOwnerName = string.Empty;

        #endregion [ObjectOwnerName]

        #region [RepeatCount]

        /// <summary>
        /// The editor allows -1 as the minimum, which is the value new triggers start with. The
        /// Type 1 uniqueness rule pairs this value with RepeatInterval.
        /// </summary>
        [ModelDefault( "MinValue", "-1" )]
        [ModelDefault( "DisplayFormat", "#,0.##" ), ModelDefault( "EditMask", "" )]
        public int RepeatCount
        {
            get
            {
                return repeatCount;
            }
            set
            {
                SetPropertyValue( RepeatCountPropertyName, ref repeatCount, value );
            }
        }
        public const string RepeatCountPropertyName = nameof( RepeatCount );
        private int repeatCount;

        #endregion [RepeatCount]

        #region [RepeatInterval]

        /// <summary>
        /// The interval is stored in hours as a double. The editor reads input in days, hours and
        /// minutes using 24-hour days, within 0h to 10000000d, so an entry of 1h 30m is stored as
        /// 1.5.
        /// </summary>
        [EditorAlias( "ELRIVIO DoubleAsJiraTimeSpanPropertyEditor" )]
        [TimeSpanEditorOptions( numberOfHoursInOneDay: 24, inputFormat: "d|h|m", timeSpanUnit: TimeSpanUnit.Hours, maxValue: @"10000000d", minValue:@"0h" )]
        public double RepeatInterval
        {
            get
            {
                return repeatInterval;
            }
            set
            {
                SetPropertyValue( RepeatIntervalPropertyName, ref repeatInterval, value );
            }
        }
        public const string RepeatIntervalPropertyName = nameof( RepeatInterval );
        private double repeatInterval;

        /// <summary>
        /// Turns the stored hours into a TimeSpan, so 1.5 becomes 01:30:00. The Code calculation
        /// reads the interval through this method.
        /// </summary>
        public TimeSpan RepeatIntervalAsTimeSpan()
        {
            return TimeSpan.FromHours( RepeatInterval );
        }

        /// <summary>
        /// Stores TotalHours, so 90 minutes is saved as 1.5. Because the value goes through the
        /// RepeatInterval setter, Code is recalculated.
        /// </summary>
        public void SetRepeatInterval( TimeSpan value )
        {
            RepeatInterval = value.TotalHours;
        }
        #endregion [RepeatInterval]

        #region [Type]

        /// <summary>
        /// ImmediatePostData makes the UI post a change at once, so the appearance rules can swap
        /// the visible fields and Code can be rebuilt for the new kind.
        /// </summary>
        [ImmediatePostData]
        public TaskJobTriggerType Type
        {
            get
            {
                return type;
            }
            set
            {
                SetPropertyValue( TypePropertyName, ref type, value );
            }
        }
        public const string TypePropertyName = nameof( Type );
        private TaskJobTriggerType type;

        #endregion [Type]

        #region [Custom]

        #region [Code]

        /// <summary>
        /// Code has no setter. GetCalculatedPropertyValue returns the code field, which is
        /// refreshed by the UpdateAction built in InitializePropertyCalculation.
        /// </summary>
        [PersistentAlias( "code" )]
        public string Code
        {
            get
            {
                return this.GetCalculatedPropertyValue<string>( nameof( Code ), ref code );
            }
        }

        public const string CodePropertyName = nameof( Code );
        /// <summary>
        /// The unknown-type code "[?:" + Name + "]" also fits this size, since a 100-character Name
        /// plus 4 wrapping characters is 104.
        /// </summary>
        public const int CodePropertySize = CronExpressionPropertySize + 4;
        /// <summary>
        /// The unique index with GCRecord means two live triggers whose computed Code is identical,
        /// such as two cron triggers with one expression, cannot both be stored.
        /// </summary>
        [Size( CodePropertySize ), Persistent( "Code" ), Indexed( nameof( GCRecord ), Unique = true )]
        private string code = string.Empty;

        #endregion [Code]

        #region [TaskJobToTriggerLinks]

        /// <summary>
        /// Aggregated marks the links as parts of the trigger. The association name pairs this side
        /// with the link class's Trigger side.
        /// </summary>
        [Aggregated]
        [Association( "TaskJobToTriggerLinks-Trigger" )]
        public XPCollection<TaskJobToTriggerLink> TaskJobToTriggerLinks
        {
            get
            {
                return GetCollection<TaskJobToTriggerLink>( TaskJobToTriggerLinksPropertyName );
            }
        }
        public const string TaskJobToTriggerLinksPropertyName = nameof( TaskJobToTriggerLinks );

        #endregion [TaskJobToTriggerLinks]

        #endregion

        #region [Lifecycle]

        /// <summary>
        /// Runs only for new objects and calls the base class first. Guid must be assigned before
        /// IdOriginal, because IdOriginal copies Guid's string form.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // Ownership comes from the auditable current user. With no user, the id is null and
            // the name is empty.
            IElrivioSecurityUser currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if ( currentUser != null )
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            // Both kinds' defaults are set whatever the Type is, so a trigger switched to the
            // simple kind already has RepeatCount -1 and a one-hour interval.
            IsEnabled = true;
            IsSystemObject = false;
            RepeatCount = RepeatCountDefaultValue;
            SetRepeatInterval( RepeatIntervalDefaultValue );

            // Requests Code up front so that a new trigger gets a Code even if none of the tracked
            // inputs is ever changed.
            this.RegisterPropertyUpdateRequest( CodePropertyName );
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal( ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue )
        {
            base.OnChangedInternal( memberInfo, propertyName, oldValue, newValue );
            // Runs the base change handling before this class's own reaction to the changed
            // property.
            OnChangedCore( memberInfo, propertyName, oldValue, newValue );
        }

        private void OnChangedCore( ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue )
        {
            // These are exactly the values the Code UpdateAction reads. A new input to that
            // calculation must be added here, or Code will go stale when the new input changes.
            if ( propertyName == TypePropertyName
                 || propertyName == CronExpressionPropertyName
                 || propertyName == NamePropertyName
                 || propertyName == RepeatCountPropertyName
                 || propertyName == RepeatIntervalPropertyName )
            {
                this.RegisterPropertyUpdateRequest( CodePropertyName );
            }
        }

        protected override void OnSavingInternal()
        {
            // Runs the base saving logic first, then fills the audit fields before the row is
            // written.
            base.OnSavingInternal();

            // Restores IdOriginal from Guid if some code has cleared it, because the UI does not
            // allow editing it.
            if ( string.IsNullOrWhiteSpace( IdOriginal ) )
            {
                IdOriginal = Guid.ToString();
            }

            // The null-conditional operator passes null when there is no current security user.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // Reads the clock once, so a new object's DateInsert and DateUpdate carry exactly the
            // same time.
            DateTime now = DateTimeProvider.Now;
            // IsNewObject holds only until the first save, so DateInsert is written once and
            // DateUpdate is written on every save.
            if ( IsNewObject )
            {
                SetPropertyValue( DateInsertPropertyName, ref dateInsert, now );
            }
            SetPropertyValue( DateUpdatePropertyName, ref dateUpdate, now );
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

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion [Lifecycle]

        #region [Calculations]

        /// <summary>
        /// Lets the base class set up its calculations first, then attaches this class's Code
        /// calculation to the same CalculatedProperty.
        /// </summary>
        public override void InitializePersistentPropertyCalculations( CalculatedProperty property )
        {
            base.InitializePersistentPropertyCalculations( property );
            InitializePropertyCalculation( property );
        }

        private void InitializePropertyCalculation( CalculatedProperty property )
        {
            // Only the Code property gets an UpdateAction here. Any other property name is left as
            // the base class configured it.
            if ( property.PropertyName == CodePropertyName )
            {
                // The lambda reads the current property values each time it runs, not the values
                // present when it was attached.
                property.UpdateAction = () =>
                {
                    switch ( Type )
                    {
                        case TaskJobTriggerType.Cron:
                            // A cron trigger's code carries only its expression, for example "[C:0
                            // 0 * * *]"; Code is sized to hold the longest allowed
                            // CronExpression plus its four wrapping characters.
                            return "[C:" + CronExpression + "]";
                        // With the new-object defaults, this produces "[S:RC=-1;RI=" followed by
                        // TimeSpanUtils' expression for one hour with 24-hour days and an empty
                        // third argument, then "]".
                        case TaskJobTriggerType.Simple:
                            return $"[S:RC={RepeatCount};RI={TimeSpanUtils.ToTimeSpanExpression( RepeatIntervalAsTimeSpan(), 24, "" )}]";
                        // Any Type outside the two named cases falls back to the name, so a
                        // trigger named Nightly gets "[?:Nightly]".
                        default:
                            return "[?:" + Name + "]";
                    }
                };
            }
        }

        #endregion [Calculations]
    }
}
