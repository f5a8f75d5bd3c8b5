// Stands in for DevExpress.Xpo.Metadata (XPClassInfo, ReflectionClassInfo), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo.Metadata
{
    /// <summary>
    /// Metadata of one class: its members, key, base class and how its objects are stored (tables, service members).
    /// </summary>
    public abstract class XPClassInfo : XPTypeInfo, IXPClassInfoProvider
    {
        private readonly List<XPMemberInfo> ownMembers = new List<XPMemberInfo>();
        private readonly Dictionary<string, XPMemberInfo> ownMembersByName = new Dictionary<string, XPMemberInfo>(StringComparer.Ordinal);
        private XPMemberInfo[] membersCache;
        private int membersCacheVersion = -1;
        private DBTable tableCache;
        private int tableCacheVersion = -1;
        private Tuple<(object, int, object, int, int), bool> isPersistentCache;

        protected XPClassInfo(XPDictionary dictionary)
        {
            Dictionary = dictionary ?? throw new ArgumentNullException(nameof(dictionary));
        }

        public XPDictionary Dictionary { get; }

        public abstract Type ClassType { get; }

        public abstract XPClassInfo BaseClass { get; }

        public virtual string FullName => ClassType.FullName;

        public string AssemblyName => ClassType.Assembly.GetName().Name;

        public bool IsAbstract => ClassType.IsAbstract;

        public bool IsInterface => ClassType.IsInterface;

        /// <summary>True when objects of the class are stored (the class is not marked [NonPersistent]).</summary>
        public virtual bool IsPersistent
        {
            get
            {
                if (ClassType.IsInterface)
                {
                    return false;
                }

                // read again only when the class's attributes have changed
                var state = AttributeState;
                var cached = isPersistentCache;
                if (cached != null && cached.Item1.Equals(state))
                {
                    return cached.Item2;
                }

                var result = FindAttributeInfo(typeof(NonPersistentAttribute)) == null && !ClassType.GetCustomAttributes(typeof(NonPersistentAttribute), false).Any();
                isPersistentCache = Tuple.Create(state, result);
                return result;
            }
        }

        /// <summary>The nearest persistent ancestor, or null for the root of a persistent hierarchy.</summary>
        public XPClassInfo PersistentBaseClass
        {
            get
            {
                for (var c = BaseClass; c != null; c = c.BaseClass)
                {
                    if (c.IsPersistent)
                    {
                        return c;
                    }
                }

                return null;
            }
        }

        /// <summary>The root persistent class of the hierarchy, whose table holds the key and the service members.</summary>
        public XPClassInfo IdClass
        {
            get
            {
                XPClassInfo result = IsPersistent ? this : null;
                for (var c = PersistentBaseClass; c != null; c = c.PersistentBaseClass)
                {
                    result = c;
                }

                return result;
            }
        }

        public MapInheritanceType TableMapType
        {
            get
            {
                if (PersistentBaseClass == null)
                {
                    return MapInheritanceType.OwnTable;
                }

                var attribute = FindAttributeInfo(typeof(MapInheritanceAttribute)) as MapInheritanceAttribute
                    ?? ClassType.GetCustomAttributes(typeof(MapInheritanceAttribute), false).OfType<MapInheritanceAttribute>().FirstOrDefault();
                return attribute?.MapType ?? MapInheritanceType.OwnTable;
            }
        }

        /// <summary>The class whose table stores this class's own members (itself, or an ancestor for ParentTable mapping).</summary>
        public XPClassInfo TableOwner
        {
            get
            {
                if (!IsPersistent)
                {
                    return null;
                }

                var c = this;
                while (c.TableMapType == MapInheritanceType.ParentTable)
                {
                    c = c.PersistentBaseClass;
                }

                return c;
            }
        }

        public bool IsAssignableTo(XPClassInfo other) => other != null && other.ClassType.IsAssignableFrom(ClassType);

        protected virtual XPMemberInfo QueryOwnMember(string memberName)
        {
            return ownMembersByName.TryGetValue(memberName, out var member) ? member : null;
        }

        /// <summary>Adds a member declared by this class.</summary>
        public virtual void AddMember(XPMemberInfo newMember)
        {
            if (newMember == null)
            {
                throw new ArgumentNullException(nameof(newMember));
            }

            if (ownMembersByName.TryGetValue(newMember.Name, out var existing))
            {
                ownMembers.Remove(existing);
            }

            ownMembers.Add(newMember);
            ownMembersByName[newMember.Name] = newMember;
            Dictionary.IncrementVersion();
        }

        /// <summary>The members declared by this class itself.</summary>
        public ICollection<XPMemberInfo> OwnMembers => ownMembers.ToArray();

        XPClassInfo IXPClassInfoProvider.ClassInfo => this;

        /// <summary>All members, those of base classes first.</summary>
        public XPMemberInfo[] Members
        {
            get
            {
                if (membersCache == null || membersCacheVersion != Dictionary.Version)
                {
                    var result = new List<XPMemberInfo>();
                    var names = new HashSet<string>(StringComparer.Ordinal);
                    var chain = new List<XPClassInfo>();
                    for (var c = this; c != null; c = c.BaseClass)
                    {
                        chain.Insert(0, c);
                    }

                    foreach (var c in chain)
                    {
                        foreach (var m in c.ownMembers)
                        {
                            if (names.Add(m.Name))
                            {
                                result.Add(m);
                            }
                            else
                            {
                                // a redeclared member replaces the base member of the same name
                                result[result.FindIndex(x => x.Name == m.Name)] = m;
                            }
                        }
                    }

                    membersCache = result.ToArray();
                    membersCacheVersion = Dictionary.Version;
                }

                return membersCache;
            }
        }

        public ICollection PersistentProperties => Members.Where(m => m.IsPersistent).ToArray();

        public ICollection ObjectProperties => Members.Where(m => m.IsPersistent && m.ReferenceType != null && !m.IsKey).ToArray();

        /// <summary>The member with the given name, declared here or in a base class; null if there is none.</summary>
        public XPMemberInfo FindMember(string memberName)
        {
            if (string.IsNullOrEmpty(memberName))
            {
                return null;
            }

            for (var c = this; c != null; c = c.BaseClass)
            {
                var member = c.QueryOwnMember(memberName);
                if (member != null)
                {
                    return member;
                }
            }

            return null;
        }

        public XPMemberInfo GetMember(string memberName)
        {
            return FindMember(memberName) ?? throw new Exceptions.PropertyMissingException(FullName, memberName);
        }

        /// <summary>Adds a member with no property behind it; its value is kept with each object.</summary>
        public XPMemberInfo CreateMember(string propertyName, Type propertyType, params Attribute[] attributes)
        {
            var member = new XPCustomMemberInfo(this, propertyName, propertyType, null, false, false, attributes);
            AddMember(member);
            return member;
        }

        public XPMemberInfo CreateMember(string propertyName, XPClassInfo referenceType, params Attribute[] attributes)
        {
            var member = new XPCustomMemberInfo(this, propertyName, referenceType.ClassType, referenceType, false, false, attributes);
            AddMember(member);
            return member;
        }

        /// <summary>The key member of the class (declared by the root of its hierarchy); null for classes without one.</summary>
        public XPMemberInfo KeyProperty
        {
            get
            {
                foreach (var member in Members)
                {
                    if (member.IsKey)
                    {
                        return member;
                    }
                }

                return null;
            }
        }

        public object GetId(object theObject) => theObject == null ? null : KeyProperty?.GetValue(theObject);

        /// <summary>Locking mode from [OptimisticLocking] (inherited); locking is on unless switched off.</summary>
        public OptimisticLockingBehavior OptimisticLockingBehavior
        {
            get
            {
                var attribute = FindAttributeInfo(typeof(OptimisticLockingAttribute)) as OptimisticLockingAttribute
                    ?? ClassType.GetCustomAttributes(typeof(OptimisticLockingAttribute), true).OfType<OptimisticLockingAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    return attribute.LockingKind;
                }

                return DefaultOptimisticLocking ? OptimisticLockingBehavior.ConsiderOptimisticLockingField : OptimisticLockingBehavior.NoLocking;
            }
        }

        /// <summary>True when deletion marks the record (GCRecord) instead of removing it.</summary>
        public bool IsGCRecordObject
        {
            get
            {
                var attribute = FindAttributeInfo(typeof(DeferredDeletionAttribute)) as DeferredDeletionAttribute
                    ?? ClassType.GetCustomAttributes(typeof(DeferredDeletionAttribute), true).OfType<DeferredDeletionAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    return attribute.Enabled;
                }

                return DefaultDeferredDeletion;
            }
        }

        private bool DefaultOptimisticLocking => !typeof(XPLiteObject).IsAssignableFrom(ClassType) && typeof(PersistentBase).IsAssignableFrom(ClassType);

        private bool DefaultDeferredDeletion => typeof(XPCustomObject).IsAssignableFrom(ClassType);

        public XPMemberInfo OptimisticLockField => IdClass?.QueryOwnMember(OptimisticLockingField.StaticName);

        public XPMemberInfo GCRecordMember => IdClass?.QueryOwnMember(GCRecordField.StaticName);

        public XPMemberInfo ObjectTypeMember => IdClass?.QueryOwnMember(ObjectTypeField.StaticName) as ObjectTypeField; // not a class's own member of that name

        /// <summary>Adds the service members the root of a persistent hierarchy carries.</summary>
        protected void AddServiceMembers()
        {
            if (!IsPersistent || PersistentBaseClass != null)
            {
                return;
            }

            if (!ClassType.IsSealed && ClassType != typeof(XPObjectType) && QueryOwnMember(ObjectTypeField.StaticName) == null)
            {
                AddMember(new ObjectTypeField(this));
            }

            if (OptimisticLockingBehavior != OptimisticLockingBehavior.NoLocking && QueryOwnMember(OptimisticLockingField.StaticName) == null)
            {
                AddMember(new OptimisticLockingField(this));
            }

            if (IsGCRecordObject && QueryOwnMember(GCRecordField.StaticName) == null)
            {
                AddMember(new GCRecordField(this));
            }
        }

        /// <summary>
        /// Persistent members whose values this class stores in its table: those declared by the class and by the
        /// non-persistent classes between it and its persistent base class. The key is excluded.
        /// </summary>
        internal IList<XPMemberInfo> StoredOwnMembers
        {
            get
            {
                var result = new List<XPMemberInfo>();
                var stop = PersistentBaseClass;
                for (var c = this; c != null && !ReferenceEquals(c, stop); c = c.BaseClass)
                {
                    foreach (var m in c.ownMembers)
                    {
                        if (m.IsPersistent && !m.IsKey && FindMember(m.Name) == m)
                        {
                            result.Add(m);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>The persistent classes from this class up to the root of its hierarchy.</summary>
        internal IList<XPClassInfo> PersistentChain
        {
            get
            {
                var result = new List<XPClassInfo>();
                for (var c = IsPersistent ? this : PersistentBaseClass; c != null; c = c.PersistentBaseClass)
                {
                    result.Add(c);
                }

                return result;
            }
        }

        /// <summary>The name of the table that stores this class's own members.</summary>
        public string TableName
        {
            get
            {
                var owner = TableOwner;
                if (owner == null)
                {
                    return null;
                }

                var attribute = owner.ClassType.GetCustomAttributes(typeof(PersistentAttribute), false).OfType<PersistentAttribute>().FirstOrDefault();
                return string.IsNullOrEmpty(attribute?.MapTo) ? owner.ClassType.Name : attribute.MapTo;
            }
        }

        /// <summary>
        /// The table storing this class's own members, with every column the classes mapped to it need:
        /// the key, the stored members of each such class and, for the root, the service members (the deletion mark
        /// also in the tables below it).
        /// </summary>
        public DBTable Table
        {
            get
            {
                var owner = TableOwner;
                if (owner == null)
                {
                    return null;
                }

                if (!ReferenceEquals(owner, this))
                {
                    return owner.Table;
                }

                if (tableCache == null || tableCacheVersion != Dictionary.Version)
                {
                    tableCache = BuildTable();
                    tableCacheVersion = Dictionary.Version;
                }

                return tableCache;
            }
        }

        private DBTable BuildTable()
        {
            var table = new DBTable(TableName);
            var key = IdClass?.KeyProperty;
            if (key != null)
            {
                var keyColumn = new DBColumn(key.MappingField, true, key.MappingFieldDBTypeName, key.MappingFieldSize, DBColumn.GetColumnType(key.StorageType));
                keyColumn.IsIdentity = PersistentBaseClass == null && key.IsAutoGenerate && DBColumn.IsIdentityType(key.StorageType);
                table.AddColumn(keyColumn);
            }

            // a table below the root of a hierarchy with deferred deletion carries the deletion mark too, so that
            // SQL over the table alone sees which of its records are deleted
            var gcRecord = PersistentBaseClass == null ? null : GCRecordMember;
            if (gcRecord != null)
            {
                table.AddColumn(new DBColumn(gcRecord.MappingField, false, gcRecord.MappingFieldDBTypeName, gcRecord.MappingFieldSize, DBColumn.GetColumnType(gcRecord.StorageType)));
            }

            foreach (var classInfo in Dictionary.Classes.OfType<XPClassInfo>().Where(c => ReferenceEquals(c.TableOwner, this)).OrderBy(c => ReferenceEquals(c, this) ? 0 : 1))
            {
                foreach (var member in classInfo.StoredOwnMembers)
                {
                    if (table.GetColumn(member.MappingField) != null)
                    {
                        continue;
                    }

                    table.AddColumn(new DBColumn(member.MappingField, false, member.MappingFieldDBTypeName, member.MappingFieldSize, DBColumn.GetColumnType(member.StorageType)));
                    if (member.FindAttributeInfo(typeof(IndexedAttribute)) is IndexedAttribute indexed)
                    {
                        var columns = new List<string> { member.MappingField };
                        foreach (var extra in indexed.AdditionalFields)
                        {
                            columns.Add(classInfo.FindMember(extra)?.MappingField ?? extra);
                        }

                        table.Indexes.Add(new DBIndex(indexed.Name, columns, indexed.Unique));
                    }
                }
            }

            return table;
        }

        /// <summary>Creates an object of the class in the session, as code does with <c>new T(session)</c>.</summary>
        public object CreateNewObject(Session session)
        {
            return CreateObjectInstance(session);
        }

        /// <summary>Creates an instance through the class's constructor taking a session.</summary>
        internal object CreateObjectInstance(Session session)
        {
            if (ClassType.IsAbstract)
            {
                throw new InvalidOperationException($"Cannot create an object of the abstract class '{FullName}'.");
            }

            var constructor = ClassType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Session) }, null)
                ?? ClassType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(session.GetType()));
            if (constructor != null)
            {
                try
                {
                    return constructor.Invoke(new object[] { session });
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }

            var parameterless = ClassType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (parameterless != null)
            {
                return parameterless.Invoke(null);
            }

            throw new InvalidOperationException($"The class '{FullName}' has no constructor taking a Session.");
        }

        public override string ToString() => FullName;
    }

    /// <summary>Class metadata read from a CLR type by reflection: public instance properties and [Persistent] fields become members.</summary>
    public class ReflectionClassInfo : XPClassInfo
    {
        private readonly Type classType;
        private readonly XPClassInfo baseClass;

        public ReflectionClassInfo(Type classType, XPDictionary dictionary) : base(dictionary)
        {
            this.classType = classType ?? throw new ArgumentNullException(nameof(classType));
            var baseType = classType.BaseType;
            if (baseType != null && XPDictionary.CanHaveClassInfo(baseType))
            {
                baseClass = dictionary.QueryClassInfo(baseType);
            }

            InitAttributes(classType.GetCustomAttributes(true).OfType<Attribute>());
            dictionary.AddClassInfo(this);

            if (!XPDictionary.IsFrameworkBaseClass(classType))
            {
                foreach (var property in classType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null)
                    {
                        continue;
                    }

                    AddMember(new ReflectionMemberInfo(this, property));
                }

                // Fields marked [Persistent] are stored members of their own, named as the field.
                foreach (var field in classType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(PersistentAttribute), true) && FindMember(field.Name) == null)
                    {
                        AddMember(new ReflectionFieldMemberInfo(this, field));
                    }
                }
            }

            AddServiceMembers();
        }

        public override Type ClassType => classType;

        public override XPClassInfo BaseClass => baseClass;
    }
}
