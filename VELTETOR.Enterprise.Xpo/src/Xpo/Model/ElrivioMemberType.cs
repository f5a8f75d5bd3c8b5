namespace VELTETOR.Enterprise.Xpo.Model
{
    /// <summary>
    /// Supported member types.
    /// </summary>
    public enum ElrivioMemberType : byte
    {
        /// <summary>
        /// Normal property.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Read-only property.
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        /// Persistent alias.
        /// </summary>
        PersistentAlias = 2,

        /// <summary>
        /// Calculated property.
        /// </summary>
        Calculated = 3,

        /// <summary>
        /// Non persistent property.
        /// </summary>
        NonPersistent = 4,

        /// <summary>
        /// Other names of a normal (stored, writable) property.
        /// </summary>
        Persistent = Normal,
        Regular = Normal,
        Simple = Normal,
        Default = Normal,
        Property = Normal,
        ValueType = Normal,
        ElrivioStandardProperty = Normal,
        Attribute = Normal,
        General = Normal,
        DataMember = Normal,
        RegularMember = Normal,
        Field = Normal,
        Origin = Normal,
        RegularProperty = Normal,
        PersistentProperty = Normal,
        PersistentNonCollection = Normal,
        DefaultProperty = Normal,
        Member = Normal,
        StoredProperty = Normal,
        StoredPersistent = Normal,
        None = Normal,
        DataStorageAccessor = Normal,
        Xpo = Normal,
        PersistentStoredProperty = Normal,
        Aggregated = Normal,
        MetadataProperty = Normal,
        DirectAccess = Normal,
        Common = Normal,
        DefaultMemberType = Normal,
        Association = Normal,
        RealDbmsColumn = Normal,
        Value = Normal,
        Merged = Normal,
        Constant = Normal,
        BackingField = Normal,
        FixedAssociation = Normal,
        DerivedPersistentProperty = Normal,

        /// <summary>
        /// Other names of a read-only property stored through its backing field.
        /// </summary>
        ReadOnlyPersistent = ReadOnly,
        ReadOnlyProperty = ReadOnly,
        ReadOnlyDataMember = ReadOnly,
        PersistentReadonly = ReadOnly,
        ReadOnlyPersistentProperty = ReadOnly,
        DBCalculated = ReadOnly,

        /// <summary>
        /// Other names of a persistent alias.
        /// </summary>
        Alias = PersistentAlias,
        ElrivioPersistentAlias = PersistentAlias,
        PersistentAliasNonCached = PersistentAlias,
        BusinessPropertyAlias = PersistentAlias,
        AttributePersistentAlias = PersistentAlias,
        Aliased = PersistentAlias,
        Expression = PersistentAlias,
        CalculatedProperty = PersistentAlias,
        PersistentCalculation = PersistentAlias,
        BusinessModelComputedPersistent = PersistentAlias,

        /// <summary>
        /// Other names of a calculated property stored through its backing field.
        /// </summary>
        PersistentCalculated = Calculated,
        CalculatedPersistent = Calculated,
        DynamicCalculatedPersistent = Calculated,
        CalculatedField = Calculated,
        PersistentCalculatedProperty = Calculated,
        CalculatedPersistentProperty = Calculated,
        ReadOnlyCalculatedPersistent = Calculated,
        AggregateProperty = Calculated,
        ViewOnlyCalculated = Calculated,
        Custom = Calculated,
        ExpressionTransformation = Calculated,

        /// <summary>
        /// Other names of a non persistent property.
        /// </summary>
        Volatile = NonPersistent,
        Transient = NonPersistent,
        NonPersistentPropertyAndIgnoreXpoAttributes = NonPersistent,

    }
}
