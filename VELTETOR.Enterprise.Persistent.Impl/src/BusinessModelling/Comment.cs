using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

// ReSharper disable PartialMethodWithSinglePart
// ReSharper disable InconsistentNaming

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Enthält die Informationen zu einer Anmerkung.
    /// </summary>
    [DeferredDeletion(false)]
    [OptimisticLocking(false)]
    public abstract partial class Comment
        : ElrivioBaseObject,
          IComment
    {
        #region Fields

        /// <summary>
        /// Starts as empty rather than null; AfterConstructionInternal fills it from Guid, and
        /// OnSavingInternal refills it whenever it is blank or whitespace before a save.
        /// </summary>
        private string idOriginal = string.Empty;

        #region DateInsert

        /// <summary>
        /// Mapped under the public property name so criteria and the PersistentAlias on DateInsert
        /// point at this column; only OnSavingInternal writes it, and only for new objects.
        /// </summary>
        [Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string DateInsertPropertyName = nameof(DateInsert);
        #endregion

        #region DateOccured

        /// <summary>
        /// Nullable; AfterConstructionInternal sets it to the current time, and the first save sets
        /// it again to the save time, so a new comment's value is when it was first stored.
        /// </summary>
        private DateTime? dateOccured;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string DateOccuredPropertyName = nameof(DateOccured);
        #endregion

        #region DateUpdate

        /// <summary>
        /// Written through SetPropertyValue on every save, new or existing, so it always holds the
        /// time of the latest save.
        /// </summary>
        [Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string DateUpdatePropertyName = nameof(DateUpdate);
        #endregion

        #region Guid

        private Guid guid;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string GuidPropertyName = nameof(Guid);
        #endregion

        #region Id

        private int id;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string IdPropertyName = nameof(Id);
        #endregion

        #region IdOriginal

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string IdOriginalPropertyName = nameof(IdOriginal);

        /// <summary>
        /// Die Länge der persistenten Eigenschaft in Datenbank.
        /// </summary>
        public const int IdOriginalPropertySize = 255;
        #endregion

        #region LastModificationDate

        /// <summary>
        /// Null until an existing comment is saved again; IsModified is defined only by this value
        /// being non-null.
        /// </summary>
        private DateTime? lastModificationDate;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string LastModificationDatePropertyName = nameof(LastModificationDate);
        #endregion

        #region Message

        /// <summary>
        /// Setter trims input to an empty string, never null; the required-field rule on save then
        /// rejects empty or whitespace-only text.
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string MessagePropertyName = nameof(Message);

        /// <summary>
        /// Die Länge der persistenten Eigenschaft in Datenbank.
        /// </summary>
        public const int MessagePropertySize = -1;
        #endregion

        #region OriginObjectId

        private Guid? originObjectId;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string OriginObjectIdPropertyName = nameof(OriginObjectId);
        #endregion

        #region OriginObjectType

        private BusinessModelType originObjectType;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string OriginObjectTypePropertyName = nameof(OriginObjectType);
        #endregion

        #region IsModified

        /// <summary>
        /// Der Name dieser nicht persistenten Eigenschaft.
        /// </summary>
        public const string IsModifiedPropertyName = nameof(IsModified);

        /// <summary>
        /// Der Ausdruck, welcher die nicht persistente Eigenschaft definiert.
        /// </summary>
        public const string IsModifiedAliasExpression = "LastModificationDate IS NOT NULL";

        /// <summary>
        /// Der Ausdruck in der 'DevExpress.Data.Filtering.CriteriaOperator'-Darstellung.
        /// </summary>
        public const string IsModifiedAliasExpressionInMemory = "LastModificationDate IS NOT NULL";
        #endregion

        #region OriginObjectTypeFullName

        /// <summary>
        /// Der Name dieser nicht persistenten Eigenschaft.
        /// </summary>
        public const string OriginObjectTypeFullNamePropertyName = nameof(OriginObjectTypeFullName);

        /// <summary>
        /// Der Ausdruck, welcher die nicht persistente Eigenschaft definiert.
        /// </summary>
        public const string OriginObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.OriginObjectType]].Single([FullName])";

        /// <summary>
        /// Der Ausdruck in der 'DevExpress.Data.Filtering.CriteriaOperator'-Darstellung.
        /// </summary>
        public const string OriginObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.OriginObjectType]].Single([FullName])";
        #endregion

        #region CreatedBy

        private PermissionPolicyUser createdBy;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string CreatedByPropertyName = nameof(CreatedBy);
        #endregion

        #region LastModifiedBy

        private PermissionPolicyUser lastModifiedBy;

        /// <summary>
        /// Der Name dieser persistenten Eigenschaft.
        /// </summary>
        public const string LastModifiedByPropertyName = nameof(LastModifiedBy);
        #endregion

        #endregion

        /// <summary>
        /// Ermittelt den Namen der persistenten Eigenschaft des Objektes, welches diese Anmerkung enthält.
        /// </summary>
        /// <returns>
        /// Der Name der persistenten Eigenschaft.
        /// </returns>
        public abstract string GetOwnerPropertyName();

        /// <summary>
        /// Ermittelt das Objekt, dem diese Anmerkung zugeordnet ist.
        /// </summary>
        /// <returns>
        /// Das Objekt.
        /// </returns>
        public abstract ICommentsSupported GetOwner();

        #region TargetObject

        /// <summary>
        /// Ermittelt das Objekt, dem diese Anmerkung zugeordnet ist.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public ICommentsSupported TargetObject => GetOwner();
        #endregion

        #region Core Methods

        /// <summary>
        /// Registriert, dass die Berechnung für die Eigenschaft 'HasComments' für das angegebene Objekt durchgeführt werden soll.
        /// </summary>
        /// <param name="owner">
        /// Das Objekt, für welches die Eigenschaft 'HasComments' berechnet werden soll; Darf <c>null</c> sein.
        /// </param>
        private static void RegisterHasCommentsCalculation(ICommentsSupported owner)
        {
            // A null owner is skipped, so callers can pass the old or new side of a reassignment
            // without checking it themselves.
            if (owner != null)
            {
                ((IPersistentPropertyCalculatorOwner)owner).RegisterPropertyUpdateRequest("HasComments");
            }
        }
        #endregion
        #region DateOccuredDefaultValue

        /// <summary>
        /// Der Standardwert der persistenten Eigenschaft.
        /// </summary>
        public static DateTime DateOccuredDefaultValue => DateTimeProvider.Now;
        #endregion

        #region DateInsert

        /// <summary>
        /// Liefert das Erstellungsdatum des Datensatzes in der Datenbank.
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

        #region DateOccured

        /// <summary>
        /// Liefert das Auftreten-Datum des Datensatzes in der Datenbank.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? DateOccured
        {
            get => dateOccured;
            set => SetPropertyValue(DateOccuredPropertyName, ref dateOccured, value);
        }
        #endregion

        #region DateUpdate

        /// <summary>
        /// Liefert das Änderungsdatum des Datensatzes in der Datenbank.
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

        #region Guid

        /// <summary>
        /// Liefert den eindeutigen Schlüssel des Datensatzes aus der Datenbank.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }
        #endregion

        #region Id

        /// <summary>
        /// Liefert den eindeutigen, numerischen Schlüssel des Datensatzes aus der Datenbank.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get => id;
            set => id = value;
        }
        #endregion

        #region IdOriginal

        /// <summary>
        /// Liefert den eindeutigen, originalen Schlüssel des Datensatzes aus der Datenbank.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get => idOriginal;
            // Trimmed before storing, so " abc " and "abc" count as the same value for the unique
            // index.
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
        }
        #endregion

        #region LastModificationDate

        /// <summary>
        /// Liefert das Datum der letzten Änderung der Anmerkung.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? LastModificationDate
        {
            get => lastModificationDate;
            set => SetPropertyValue(LastModificationDatePropertyName, ref lastModificationDate, value);
        }
        #endregion

        #region Message

        /// <summary>
        /// Liefert die Nachricht der Anmerkung.
        /// </summary>
        [RuleRequiredField("VR_Comment_Message_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(SizeAttribute.Unlimited)]
        public string Message
        {
            get => message;
            set => SetPropertyValue(MessagePropertyName, ref message, value.TrimToEmptyString());
        }
        #endregion

        #region OriginObjectId

        /// <summary>
        /// Liefert die Object-Id des zugeordneten Objektes.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Guid? OriginObjectId
        {
            get => originObjectId;
            set => SetPropertyValue(OriginObjectIdPropertyName, ref originObjectId, value);
        }
        #endregion

        #region OriginObjectType

        /// <summary>
        /// Liefert den Business-Object-Typ des zugeordneten Objektes.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType OriginObjectType
        {
            get => originObjectType;
            set => SetPropertyValue(OriginObjectTypePropertyName, ref originObjectType, value);
        }
        #endregion

        #region IsModified

        /// <summary>
        /// Ermittelt den Wert, welcher angibt, ob die Anmerkung mindestens einmal bearbeitet wurde.
        /// </summary>
        [PersistentAlias(IsModifiedAliasExpression)]
        public bool IsModified => (bool)Evaluate(IsModifiedAliasExpression);
        #endregion

        #region OriginObjectTypeFullName

        /// <summary>
        /// Liefert den vollen Type-Namen der persistenten Eigenschaft von 'OriginObjectType'.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(OriginObjectTypeFullNameAliasExpression)]
        public string OriginObjectTypeFullName => OriginObjectType?.GetFullName();
        #endregion

        #region CreatedBy

        /// <summary>
        /// Liefert den Benutzer, der diese Anmerkung erstellt hat.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [NonCloneable]
        [Association("CreatedComments-CreatedBy")]
        public PermissionPolicyUser CreatedBy
        {
            get => createdBy;
            set => SetPropertyValue(CreatedByPropertyName, ref createdBy, value);
        }

        /// <summary>
        /// Liefert den Fremdschlüssel der <see cref="CreatedBy"/>.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("CreatedBy.Id")]
        [RefId]
        public int? CreatedByRefId
        {
            get
            {
                return CreatedBy?.Id;
            }

            set
            {
                // Skipped during loading because the CreatedBy association itself is loaded from
                // the database; resolving the key here would do a second lookup and could
                // overwrite that value.
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    CreatedBy = null;
                    return;
                }

                // A key that does not match any user throws instead of clearing the reference, so
                // a bad key cannot silently remove the creator.
                CreatedBy = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyUser>(value.Value)
                            ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyUser)}' with the key '{value}' was not found!");
            }
        }
        #endregion

        #region LastModifiedBy

        /// <summary>
        /// Liefert den Benutzer, der diese Anmerkung zuletzt bearbeitet hat.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [Association("LastModifiedComments-LastModifiedBy")]
        public PermissionPolicyUser LastModifiedBy
        {
            get => lastModifiedBy;
            set => SetPropertyValue(LastModifiedByPropertyName, ref lastModifiedBy, value);
        }

        /// <summary>
        /// Liefert den Fremdschlüssel der <see cref="LastModifiedBy"/>.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("LastModifiedBy.Id")]
        [RefId]
        public int? LastModifiedByRefId
        {
            get
            {
                return LastModifiedBy?.Id;
            }

            set
            {
                // Same loading guard as CreatedByRefId: the association is already filled from
                // storage.
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    LastModifiedBy = null;
                    return;
                }

                // An unknown key throws rather than leaving LastModifiedBy unchanged or null.
                LastModifiedBy = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyUser>(value.Value)
                                 ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyUser)}' with the key '{value}' was not found!");
            }
        }
        #endregion

        /// <inheritdoc />
        public Comment(Session session) : base(session)
        {
        }

        /// <inheritdoc />
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // Guid must be set before IdOriginal, because IdOriginal is copied from it on the next
            // line.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            // Creator comes from the current user at construction; OnSavingInternal sets it again
            // only if it is still null at save time.
            CreatedBy = ElrivioSecuritySystemImpl.GetAuditableCurrentUserFromDatabase<PermissionPolicyUser>(ElrivioSession);
            DateOccured = DateOccuredDefaultValue;
        }

        /// <inheritdoc />
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <inheritdoc />
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <inheritdoc />
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Führt die benutzerdefinierte Methode 'OnChangedCore' aus.
        /// </summary>
        /// <param name="memberInfo">
        /// Informationen über das persistente Objektmitglied.
        /// </param>
        /// <param name="propertyName">
        /// Der Name der persistenten Eigenschaft, welche sich geändert hat.
        /// </param>
        /// <param name="oldValue">
        /// Der alte Wert der persistenten Eigenschaft, welche sich geändert hat.
        /// </param>
        /// <param name="newValue">
        /// Der neue Wert der persistenten Eigenschaft, welche sich geändert hat.
        /// </param>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // A change to the owner reference must recount both owners: the one losing this
            // comment and the one gaining it. Either side may be null, for example on the first
            // assignment.
            if (propertyName == GetOwnerPropertyName())
            {
                RegisterHasCommentsCalculation(oldValue as ICommentsSupported);
                RegisterHasCommentsCalculation(newValue as ICommentsSupported);
            }
        }

        /// <inheritdoc />
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Covers objects whose IdOriginal was cleared after construction; without it the
            // unique index would collide on empty strings.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // One timestamp is shared by DateInsert and DateUpdate, so a new record gets identical
            // values for both.
            var now = DateTimeProvider.Now;

            // IsNewObject is still true here, before the base save completes, so DateInsert is
            // written only on the first save.
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }

            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            if (CreatedBy == null)
            {
                CreatedBy = ElrivioSecuritySystemImpl.GetAuditableCurrentUserFromDatabase<PermissionPolicyUser>(ElrivioSession);
            }

            // Runs after the base bookkeeping, so CreatedBy and the timestamps are already set
            // when the modification fields are decided.
            OnSavingCore();
        }

        /// <summary>
        /// Führt die benutzerdefinierte Methode 'OnSavingCore' aus.
        /// </summary>
        private void OnSavingCore()
        {
            // A first save overwrites DateOccured with the save time, replacing the default set at
            // construction. Later saves leave it alone and mark the comment as edited instead.
            if (IsNewObject)
            {
                DateOccured = DateTimeProvider.Now;
            }
            else
            {
                LastModificationDate = DateTimeProvider.Now;
                // Uses GetCurrentUserFromDatabase, unlike CreatedBy, which uses the auditable
                // variant.
                LastModifiedBy = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase((IElrivioDataAccessor)ElrivioSession);
            }
        }

        /// <inheritdoc />
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        /// <inheritdoc />
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();

            OnDeletingCore();
        }

        /// <summary>
        /// Führt die benutzerdefinierte Methode 'OnDeletingCore' aus.
        /// </summary>
        private void OnDeletingCore()
        {
            // If the owner was changed but not yet saved before the delete, both the old and the
            // new owner get their count recomputed. Otherwise only the current owner does.
            if (IsPropertyChanged(GetOwnerPropertyName(), out var propertyChange))
            {
                RegisterHasCommentsCalculation(propertyChange.OldValue as ICommentsSupported);
                RegisterHasCommentsCalculation(propertyChange.NewValue as ICommentsSupported);
            }
            else
            {
                RegisterHasCommentsCalculation(GetOwner());
            }
        }

        /// <inheritdoc />
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        /// <inheritdoc />
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <inheritdoc />
        protected override void CheckModel()
        {
            base.CheckModel();
        }
    }
}
