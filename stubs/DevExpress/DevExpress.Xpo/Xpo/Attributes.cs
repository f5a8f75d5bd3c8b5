// Stands in for DevExpress.Xpo (the mapping attributes of DevExpress XPO), written from this project's callers.
using System;

namespace DevExpress.Xpo
{
    /// <summary>How the members of a persistent class are stored relative to its persistent base class.</summary>
    public enum MapInheritanceType
    {
        /// <summary>The class has a table of its own, joined to its base class's table by key.</summary>
        OwnTable,
        /// <summary>The class's members are stored in the table of its persistent base class.</summary>
        ParentTable
    }

    /// <summary>How concurrent changes of one record are detected.</summary>
    public enum OptimisticLockingBehavior
    {
        NoLocking,
        ConsiderOptimisticLockingField,
        LockModified,
        LockAll
    }

    /// <summary>Marks a class or member as stored; with a name, maps it to that table or column.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute() { }

        public PersistentAttribute(string mapTo)
        {
            MapTo = mapTo;
        }

        public string MapTo { get; }
    }

    /// <summary>Excludes a class or member from storage. Not inherited: a subclass of a non-persistent base is persistent.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public class NonPersistentAttribute : Attribute
    {
    }

    /// <summary>Marks the key member; with autoGenerate the key is assigned when the object is first saved.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute() { }

        public KeyAttribute(bool autoGenerate)
        {
            AutoGenerate = autoGenerate;
        }

        public bool AutoGenerate { get; set; }
    }

    /// <summary>Links a reference member and a collection member (or two collections) into one relation.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AssociationAttribute : Attribute
    {
        public AssociationAttribute() { }

        public AssociationAttribute(string name)
        {
            Name = name;
        }

        public AssociationAttribute(string name, Type elementType)
        {
            Name = name;
            ElementType = elementType;
        }

        public AssociationAttribute(Type elementType)
        {
            ElementType = elementType;
        }

        public string Name { get; set; }
        public Type ElementType { get; set; }
    }

    /// <summary>Marks the objects of a reference or collection as parts of the owner: they are deleted with it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AggregatedAttribute : Attribute
    {
    }

    /// <summary>Column size of a string member; <see cref="Unlimited"/> for unbounded text.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SizeAttribute : Attribute
    {
        public const int Unlimited = -1;
        public const int DefaultStringMappingFieldSize = 100;

        public SizeAttribute(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }

    /// <summary>The name a member is shown with.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }

    /// <summary>The value of the member that is stored as a database null (and read back from one).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NullValueAttribute : Attribute
    {
        public NullValueAttribute(string value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>Asks for an index on the member, optionally with further columns and as unique.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IndexedAttribute : Attribute
    {
        public IndexedAttribute() { }

        public IndexedAttribute(params string[] additionalFields)
        {
            AdditionalFields = additionalFields ?? Array.Empty<string>();
        }

        public string[] AdditionalFields { get; } = Array.Empty<string>();
        public bool Unique { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Database column type of a member, as the provider should create it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DbTypeAttribute : Attribute
    {
        public DbTypeAttribute(string dbColumnTypeName)
        {
            DbColumnTypeName = dbColumnTypeName;
        }

        public string DbColumnTypeName { get; }
    }

    /// <summary>Converts a member's value to the value stored (and back) with a <see cref="Metadata.ValueConverter"/>.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValueConverterAttribute : Attribute
    {
        private Metadata.ValueConverter converter;

        public ValueConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; }

        public Metadata.ValueConverter Converter => converter ??= (Metadata.ValueConverter)Activator.CreateInstance(ConverterType);
    }

    /// <summary>Chooses how the class's members are stored relative to its persistent base class.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MapInheritanceAttribute : Attribute
    {
        public MapInheritanceAttribute(MapInheritanceType mapType)
        {
            MapType = mapType;
        }

        public MapInheritanceType MapType { get; }
    }

    /// <summary>Turns optimistic locking of the class's records on or off.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class OptimisticLockingAttribute : Attribute
    {
        public OptimisticLockingAttribute() : this(true) { }

        public OptimisticLockingAttribute(bool enabled)
        {
            Enabled = enabled;
            LockingKind = enabled ? OptimisticLockingBehavior.ConsiderOptimisticLockingField : OptimisticLockingBehavior.NoLocking;
        }

        public OptimisticLockingAttribute(OptimisticLockingBehavior lockingKind)
        {
            LockingKind = lockingKind;
            Enabled = lockingKind != OptimisticLockingBehavior.NoLocking;
        }

        public bool Enabled { get; }
        public OptimisticLockingBehavior LockingKind { get; }
        public string FieldName { get; set; }
    }

    /// <summary>With deletion deferred, a deleted record stays in its table, marked by the GCRecord column.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DeferredDeletionAttribute : Attribute
    {
        public DeferredDeletionAttribute() : this(true) { }

        public DeferredDeletionAttribute(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }

    /// <summary>Makes a read-only member an alias of an expression over the object's members.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PersistentAliasAttribute : Attribute
    {
        public PersistentAliasAttribute(string aliasExpression)
        {
            AliasExpression = aliasExpression;
        }

        public string AliasExpression { get; }
    }

    /// <summary>Whether a member is offered in designers; no effect on storage.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class MemberDesignTimeVisibilityAttribute : Attribute
    {
        public MemberDesignTimeVisibilityAttribute() : this(true) { }

        public MemberDesignTimeVisibilityAttribute(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; }
    }

    /// <summary>Names the one-to-many collection and the intermediate reference behind a many-to-many alias collection.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ManyToManyAliasAttribute : Attribute
    {
        public ManyToManyAliasAttribute(string oneToManyCollectionName, string referenceInTheIntermediateTableName)
        {
            OneToManyCollectionName = oneToManyCollectionName;
            ReferenceInTheIntermediateTableName = referenceInTheIntermediateTableName;
        }

        public string OneToManyCollectionName { get; }
        public string ReferenceInTheIntermediateTableName { get; }
    }

    /// <summary>Loads referenced objects of a member ahead; no effect in memory.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ExplicitLoadingAttribute : Attribute
    {
        public ExplicitLoadingAttribute() : this(1) { }

        public ExplicitLoadingAttribute(int depth)
        {
            Depth = depth;
        }

        public int Depth { get; }
    }

    /// <summary>Loads a member's value only when first read; values are held in memory here, so it only marks the member.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DelayedAttribute : Attribute
    {
        public DelayedAttribute() { }

        public DelayedAttribute(bool updateModifiedOnly)
        {
            UpdateModifiedOnly = updateModifiedOnly;
        }

        public DelayedAttribute(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
        public bool UpdateModifiedOnly { get; }
    }

    /// <summary>A named value attached to a class or member.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class CustomAttribute : Attribute
    {
        public CustomAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }
}
