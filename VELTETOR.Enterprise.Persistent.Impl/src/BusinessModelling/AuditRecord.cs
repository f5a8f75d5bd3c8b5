 using System;
 using System.Globalization;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using DevExpress.Persistent.Base;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /*  Version 24.2.xx
         
        Contains source code of XAF Audit entity
        Several tailoring (commented with ELRIVIO Custom) has been done in source code

        Platform version 24.2.xx
    */

    /// <summary>
    /// Represents an audit record with details about changes made to an object, including the property name, old value, new value, 
    /// and owner information.
    /// </summary>
    /// <remarks>
    /// The <see cref="AuditRecord"/> class is used to track changes to properties of objects in a system. It captures details such as:
    /// <list type="bullet">
    /// <item><description>The name of the application where the change occurred.</description></item>
    /// <item><description>The name and type of the owner object.</description></item>
    /// <item><description>The name and type of the target object (if applicable).</description></item>
    /// <item><description>The old and new values of the changed property.</description></item>
    /// </list>
    /// This class also provides utility methods to retrieve linked object types, property names, and other metadata related to the change.
    /// </remarks>
    [DeleteByDirectSqlEnabled(true)]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public sealed class AuditRecord : ElrivioBaseObject, IElrivioLinkedObject, IChangedProperties, IInt64IdentifiedObject
    {
        /*  ELRIVIO Custom - begin  */

        private string oldValueAlias;
        private string newValueAlias;

        /// <summary>
        /// Stored date values that begin with this prefix are treated as UTC by GetAliasValue; all
        /// other date strings are treated as local time.
        /// </summary>
        public const string DATE_UTC_PREFIX = "UTC:";

        private ElrivioTypeInfo _linkedTypeInfo;
        private ElrivioMemberInfo _linkedMemberInfo;
        private string _propertyNameAlias;

        /// <summary>
        /// Gets the alias value for the <see cref="OldValue"/> property, intended for display purposes in the GUI.
        /// </summary>
        /// <remarks>
        /// If <see cref="OldValue"/> is an enum or references an existing <see cref="ElrivioBaseObject"/> type (via <see cref="VELTETOR.Enterprise.Xpo.BusinessModelType"/>), a translation is returned instead of the raw value.
        /// </remarks>
        public string OldValueAlias
        {
            get
            {
                // The alias is computed on first read and then cached for the life of the
                // instance. Changing OldValue or PropertyName afterwards does not refresh it.
                if (this.oldValueAlias == null)
                {
                    FillInfo();
                    if (this._linkedMemberInfo != null)
                    {
                        this.oldValueAlias = GetAliasValue(this._linkedMemberInfo, this.OldValue);
                    }
                    else
                    {
                        this.oldValueAlias = this.OldValue;
                    }
                }
                return this.oldValueAlias;
            }
        }

        /// <summary>
        /// Gets the alias value for the <see cref="NewValue"/> property, intended for display purposes in the GUI.
        /// </summary>
        /// <remarks>
        /// If <see cref="NewValue"/> is an enum or references an existing <see cref="ElrivioBaseObject"/> type (via <see cref="VELTETOR.Enterprise.Xpo.BusinessModelType"/>), a translation is returned instead of the raw value.
        /// </remarks>
        public string NewValueAlias
        {
            get
            {
                // This is cached the same way as OldValueAlias; later changes to NewValue are not
                // reflected.
                if (this.newValueAlias == null)
                {
                    FillInfo();
                    if (this._linkedMemberInfo != null)
                    {
                        this.newValueAlias = GetAliasValue(this._linkedMemberInfo, this.NewValue);
                    }
                    else
                    {
                        this.newValueAlias = this.NewValue;
                    }
                }
                return this.newValueAlias;
            }
        }

        /// <summary>
        /// Turns a stored old or new value into display text based on the metadata of the changed
        /// member. Any value that is not recognised is passed through unchanged.
        /// </summary>
        private string GetAliasValue(ElrivioMemberInfo memberInfo, string value)
        {
            // Blank values and the literal "BLOB" marker are never translated; they fall through
            // and are returned exactly as stored.
            if (!string.IsNullOrWhiteSpace(value) && value != "BLOB")
            {
                // Date handling comes before the enum and type checks and always returns, so a
                // DateTime member never reaches the translation lookups below.
                if (memberInfo.UnderlyingMemberType == typeof(DateTime))
                {
                    var result = value;
                    if (value.StartsWith(AuditRecord.DATE_UTC_PREFIX))
                    {
                        // The text after the prefix is parsed with the invariant culture and taken
                        // as UTC, then shown in local time with the current culture's general
                        // format. If parsing fails, the raw stored string is shown unchanged.
                        if (DateTime.TryParse(value.AsSpan(DATE_UTC_PREFIX.Length), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dateTimeUtc))
                        {
                            result = dateTimeUtc.ToLocalTime().ToString("G");
                        }
                    }
                    else
                    {
                        // Values without the prefix are tried first as Czech-formatted dates, then
                        // as English-formatted ones, and are taken as local time. The first
                        // culture that parses wins, so a string valid in both cultures is read
                        // with the Czech day and month order. If neither parses, the raw string is
                        // returned.
                        if (DateTime.TryParse(value, CultureInfo.GetCultureInfo("cs"), DateTimeStyles.AssumeLocal, out var dateTimeCS))
                        {
                            result = dateTimeCS.ToString("G");
                        }
                        else if (DateTime.TryParse(value, CultureInfo.GetCultureInfo("en"), DateTimeStyles.AssumeLocal, out var dateTimeEN))
                        {
                            result = dateTimeEN.ToString("G");
                        }
                    }

                    return result;
                }
                if (memberInfo.UnderlyingMemberType.IsEnum)
                {
                    return XpoCache.FindTranslation(memberInfo.UnderlyingMemberType, value, null);
                }
                // This compares MemberType, not UnderlyingMemberType as the branches above do.
                // When no type info matches the stored value, the raw value is returned.
                if (memberInfo.MemberType == typeof(BusinessModelType))
                {
                    var typeInfo = XpoCache.FindTypeInfo(value, false);
                    if (typeInfo != null)
                    {
                        return XpoCache.FindTranslation(typeInfo.Type, null, null);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Resolves the type and member metadata for the changed property once and caches it for
        /// all three alias getters. Only a successful lookup is cached, so a record whose type or
        /// member cannot be found repeats the lookup on every call to an alias getter whose own
        /// cache is still empty.
        /// </summary>
        private void FillInfo()
        {
            if (this._linkedTypeInfo != null)
            {
                return;
            }
            // Only the member name is used here; any "index|" prefix in PropertyName is stripped
            // before the member lookup.
            var (_, memberName) = ParsePropertyName(this.PropertyName);
            Type linkedObjectType = GetLinkedObjectType();
            if (linkedObjectType != null)
            {
                var typeInfo = XpoCache.FindTypeInfo(linkedObjectType);
                // The second argument is false, and a null result leaves both cached fields unset,
                // so an unknown member name falls back to raw values.
                var memberInfo = typeInfo.FindMember(memberName, false);
                if (memberInfo != null)
                {
                    this._linkedTypeInfo = typeInfo;
                    this._linkedMemberInfo = memberInfo;
                }
            }
        }

        /// <summary>
        /// Gets the alias value for the <see cref="PropertyName"/> property, intended for display purposes in the GUI.
        /// </summary>
        /// <remarks>
        /// If the type contains defined translation for the <see cref="PropertyName"/>, the value will be the translation. Otherwise, an empty string will be used.
        /// </remarks>
        [PersistentAlias("PropertyName")]
        public string PropertyNameAlias
        {
            get {
                // A null field means "not computed yet". An empty string is the cached result for
                // an unresolved member, so the lookup is not repeated.
                if (_propertyNameAlias == null)
                {
                    FillInfo();
                    if (this._linkedMemberInfo != null)
                    {
                        _propertyNameAlias = XpoCache.FindTranslation(this._linkedTypeInfo.Type, this._linkedMemberInfo.Name, null);
                    }
                    else
                    {
                        _propertyNameAlias = string.Empty;
                    }
                }
                return _propertyNameAlias;
            }
        }

        /// <summary>
        ///  Try to make the audit record to become deleted. Do not cause deadlock errors.
        /// </summary>
        public bool ShouldBeDeletedOnRepeatedCommit() => IsNewObject;

        /// <summary>
        /// Gets the type of the linked object, based on <see cref="TargetObjectType"/> if it is set, otherwise based on the <see cref="OwnerType"/>.
        /// </summary>
        /// <remarks>
        /// If both <see cref="TargetObjectType"/> and <see cref="OwnerType"/> are <c>null</c>, the result will <c>null</c>.
        /// </remarks>
        public Type GetLinkedObjectType()
            => this.TargetObjectType?.SystemType ?? this.OwnerType?.SystemType;

        /// <summary>
        /// Gets the identifier of the linked object.
        /// </summary>
        /// <remarks>
        /// If the <see cref="TargetObjectId"/> is <c>null</c>, the <see cref="OwnerId"/> (<c>Guid</c>) will be returned.
        /// </remarks>
        public Guid GetLinkedObjectId()
            => this.TargetObjectId ?? this.OwnerId;

        /// <summary>
        /// Gets the name of the property (displayed as <see cref="PropertyName"/>) affected by the change.
        /// </summary>
        /// <remarks>
        /// Check out the <see cref="ParsePropertyName"/> method. It is used to parse the string value of PropertyName.
        /// </remarks>
        public string GetPropertyName()
            => ParsePropertyName(this.PropertyName).PropertyName;

        /// <summary>
        /// Get the type of the <see cref="OwnerType"/> object, representing a custom business type within the ELRIVIO framework.
        /// </summary>
        /// <remarks>
        /// The result is stored in <see cref="OwnerType"/>. If the property is <c>null</c>, the result is also <c>null</c>.
        /// </remarks>
        public Type GetOwnerType()
            => this.OwnerType?.SystemType;

        /// <summary>
        /// Get the type of the <see cref="TargetObjectType"/> object, representing a custom business type within the ELRIVIO framework.
        /// </summary>
        /// <remarks>
        /// The result is stored in <see cref="TargetObjectType"/>. If the property is <c>null</c>, the result is also <c>null</c>.
        /// </remarks>
        public Type GetTargetType()
            => this.TargetObjectType?.SystemType;

        /// <summary>
        /// Parses a string value to extract an index and a member name.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>If the string contains a "pipe" (<c>|</c>), the part before it represents the index, and the part after it represents the name.</description></item>
        /// <item><description>If the string doesn't contain a pipe, the index will be <c>null</c> and the name will be the entire string.</description></item>
        /// </list>
        /// </remarks>
        public static (int? Index, string PropertyName) ParsePropertyName(string value)
        {
            // Examples: "3|Amount" gives (3, "Amount"); "x|Amount" gives (null, "Amount");
            // "|Amount" gives (null, "Amount"); "Amount" gives (null, "Amount"). Null or
            // whitespace input is returned unchanged as the name, with a null index.
            int? index = default;
            string name = value;
            if (!string.IsNullOrWhiteSpace(value))
            {
                var indexOfSeparator = value.IndexOf('|');
                // The separator must sit after at least one character to count as an index prefix.
                // The case where it is the first character is handled separately below, without
                // parsing.
                if (indexOfSeparator > 0)
                {
                    if (Int32.TryParse(value.AsSpan(0, indexOfSeparator), out var parsedIndex))
                    {
                        index = parsedIndex;
                    }
                    // The name is everything after the first pipe, so any further pipes stay in
                    // the name.
                    name = value.Substring(indexOfSeparator + 1);
                } else if (indexOfSeparator == 0)
                {
                    name = value.Substring(1);
                }
            }
            return (index, name);
        }

        /// <summary>
        /// Explicit implementation; the target, when set, takes precedence over the owner, matching
        /// GetLinkedObjectType.
        /// </summary>
        Type IElrivioLinkedObject.LinkedObjectType
        {
            get { return GetLinkedObjectType(); }
        }

        /// <summary>
        /// The Guid is boxed into an object here, so callers receive a non-null boxed Guid even
        /// when only OwnerId is set.
        /// </summary>
        object IElrivioLinkedObject.LinkedObjectId
        {
            get { return GetLinkedObjectId(); }
        }

        /*  ELRIVIO Custom - end  */

        public const string ApplicationNamePropertyName = "ApplicationName";
        public const int ApplicationNamePropertySize = 50;
        /// <summary>
        /// Strings default to empty rather than null, so a record that has never been assigned
        /// values renders as blank instead of null.
        /// </summary>
        string applicationName = string.Empty;
        [Size(ApplicationNamePropertySize)]
        public string ApplicationName
        {
            get { return applicationName; }
            set { applicationName = value; }
        }



        public const string AuditRecordTypePropertyName = "AuditRecordType";
        AuditRecordType auditRecordType;
        [ImmediatePostData]
        [Indexed(Unique = false)]
        public AuditRecordType AuditRecordType {
            get { return auditRecordType; }
            set { auditRecordType = value; }
        }

        public const string ChangeIndexPropertyName = "ChangeIndex";
        long changeIndex;
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public long ChangeIndex {
            get { return changeIndex; }
            set { changeIndex = value; }
        }

        public const string DateCommitedPropertyName = "DateCommited";
        DateTime dateCommited;
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DateCommited {
            get { return dateCommited; }
            set { dateCommited = value; }
        }
        
        public const string IdPropertyName = "Id";
        long id;
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        public long Id {
            get { return id; }
            set { id = value; }
        }

        public const string IsMainPropertyName = "IsMain";
        bool isMain;
        [ModelDefault("AllowEdit", "False")]
        [MemberDesignTimeVisibility(false)]
        [ImmediatePostData]
        public bool IsMain {
            get { return isMain; }
            set { isMain = value; }
        }
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 2000;
        string name = string.Empty;
        [Size(NamePropertySize)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public const string NewValuePropertyName = "NewValue";
        public const int NewValuePropertySize = 2000;
        string newValue = string.Empty;
        [MemberDesignTimeVisibility(false)]
        [Size(NewValuePropertySize)]
        public string NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }
        public const string OldValuePropertyName = "OldValue";
        public const int OldValuePropertySize = 2000;
        string oldValue = string.Empty;
        [MemberDesignTimeVisibility(false)]
        [Size(OldValuePropertySize)]
        public string OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }
        public const string OwnerIdPropertyName = "OwnerId";
        Guid ownerId;
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [Indexed(Unique = false)]
        public Guid OwnerId
        {
            get { return ownerId; }
            set { ownerId = value; }
        }
        public const string OwnerNamePropertyName = "OwnerName";
        public const int OwnerNamePropertySize = 500;
        string ownerName = string.Empty;
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [Size(OwnerNamePropertySize)]
        public string OwnerName
        {
            get { return ownerName; }
            set { ownerName = value; }
        }
        
        public const string OwnerTypePropertyName = "OwnerType";
        BusinessModelType ownerType;
        [Indexed(Unique = false)]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType OwnerType {
            get { return ownerType; }
            set { ownerType = value; }
        }
        public const string PropertyNamePropertyName = "PropertyName";
        public const int PropertyNamePropertySize = 255;
        string propertyName = string.Empty;
        [Size(PropertyNamePropertySize)]
        [MemberDesignTimeVisibility(false)]
        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }
        public const string TargetObjectIdPropertyName = "TargetObjectId";
        Guid? targetObjectId;
        [MemberDesignTimeVisibility(false)]
        public Guid? TargetObjectId
        {
            get { return targetObjectId; }
            set { targetObjectId = value; }
        }
        public const string TargetObjectTypePropertyName = "TargetObjectType";
        BusinessModelType targetObjectType;
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType TargetObjectType {
            get { return targetObjectType; }
            set { targetObjectType = value; }
        }
        public const string UserIdPropertyName = "UserId";
        int? userId;
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [Indexed(Unique = false)]
        public int? UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        public const string UserNamePropertyName = "UserName";
        public const int UserNamePropertySize = 100;
        string userName = string.Empty;
        [ModelDefault("AllowEdit", "False")]
        [Size(UserNamePropertySize)]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public const string OwnerTypeFullNamePropertyName = "OwnerTypeFullName";
        // ELRIVIO Custom - Changed Expression ot Alias
        public const string OwnerTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
        public const string OwnerTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
        [Browsable(false)]
        [PersistentAlias(OwnerTypeFullNameAliasExpression)]
        public string OwnerTypeFullName
        {
            get
            {
                BusinessModelType ownerType = this.OwnerType;
                if (ownerType is null)
                {
                    return null;
                }
                
                return ownerType.GetFullName();
            }
        }
        public const string TargetObjectTypeFullNamePropertyName = "TargetObjectTypeFullName";
        /// <summary>
        /// This mirrors the OwnerTypeFullName expressions, applied to TargetObjectType.
        /// </summary>
        public const string TargetObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.TargetObjectType]].Single([FullName])";
        public const string TargetObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.TargetObjectType]].Single([FullName])";
        [Browsable(false)]
        [PersistentAlias(TargetObjectTypeFullNameAliasExpression)]
        public string TargetObjectTypeFullName
        {
            get
            {
                BusinessModelType targetObjectType = this.TargetObjectType;
                if (targetObjectType is null)
                {
                    return null;
                }
                
                return targetObjectType.GetFullName();
            }
        }

        /// <summary>
        /// This is internal; instances outside the assembly are created through the constructor
        /// delegate registered in RegisterEntity.
        /// </summary>
        internal AuditRecord(Session session) : base(session) { }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        protected override void OnLoading () {
            base.OnLoading ();
        }
        protected override void OnLoaded () {
            base.OnLoaded ();
        }


        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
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

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Registers the persistent and calculated members in code. Sizes and converters here
        /// should stay in step with the attributes on the properties above, otherwise the code
        /// model and the attribute metadata disagree. Every member is excluded from auditing and
        /// notification, so writing an audit record does not itself produce audit records.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<AuditRecord>()
                            .MapInheritance(MapInheritanceType.ParentTable)
                            .DeferredDeletion(false)
                            .OptimisticLocking(false)
                            .IsAuditable(false)
                            .IsNotifiable(false)
                            .TypeId(new Guid("4c40ec35-4825-4e34-b594-293acd3c9439"))
                            ;
        
            entityBuilder.Constructor(x => new AuditRecord(x.Session));

            entityBuilder.ModelSource(XpoModelSource.Code);
        
            entityBuilder.Property<String>(ApplicationNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ApplicationName)
                .Setter((obj, value) => obj.ApplicationName = value)
                .Size(ApplicationNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<long>(ChangeIndexPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ChangeIndex)
                .Setter((obj, value) => obj.ChangeIndex = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<DateTime>(DateCommitedPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateCommited)
                .Setter((obj, value) => obj.DateCommited = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<long>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<bool>(IsMainPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsMain)
                .Setter((obj, value) => obj.IsMain = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(NamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(NewValuePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NewValue)
                .Setter((obj, value) => obj.NewValue = value)
                .Size(NewValuePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(OldValuePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OldValue)
                .Setter((obj, value) => obj.OldValue = value)
                .Size(OldValuePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<Guid>(OwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerId)
                .Setter((obj, value) => obj.OwnerId = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(OwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerName)
                .Setter((obj, value) => obj.OwnerName = value)
                .Size(OwnerNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<Enterprise.Xpo.BusinessModelType>(OwnerTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerType)
                .Setter((obj, value) => obj.OwnerType = value)
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            // This is registered as calculated, with no setter, so its value comes only from the
            // alias expression or the getter.
            entityBuilder.Property<String>(OwnerTypeFullNamePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.OwnerTypeFullName)
                .PersistentAlias(OwnerTypeFullNameAliasExpression, OwnerTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(PropertyNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.PropertyName)
                .Setter((obj, value) => obj.PropertyName = value)
                .Size(PropertyNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<Guid?>(TargetObjectIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.TargetObjectId)
                .Setter((obj, value) => obj.TargetObjectId = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<Enterprise.Xpo.BusinessModelType>(TargetObjectTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.TargetObjectType)
                .Setter((obj, value) => obj.TargetObjectType = value)
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(TargetObjectTypeFullNamePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.TargetObjectTypeFullName)
                .PersistentAlias(TargetObjectTypeFullNameAliasExpression, TargetObjectTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<int?>(UserIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.UserId)
                .Setter((obj, value) => obj.UserId = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            entityBuilder.Property<String>(UserNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.UserName)
                .Setter((obj, value) => obj.UserName = value)
                .Size(UserNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        
        
            // AuditRecordType is registered last, after the alphabetical run of the other members;
            // the attributed property itself sits near the top of the class.
            entityBuilder.Property<AuditRecordType>(AuditRecordTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.AuditRecordType)
                .Setter((obj, value) => obj.AuditRecordType = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
        }
    }
}
