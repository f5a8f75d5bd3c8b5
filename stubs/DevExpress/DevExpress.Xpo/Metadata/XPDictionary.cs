// Stands in for DevExpress.Xpo.Metadata (XPDictionary, ReflectionDictionary), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo.Metadata
{
    /// <summary>The set of class metadata a data layer and its sessions work with; class infos are created on first request.</summary>
    public abstract class XPDictionary : IXPDictionaryProvider
    {
        private readonly object sync = new object();
        private readonly Dictionary<Type, XPClassInfo> classes = new Dictionary<Type, XPClassInfo>();
        private readonly List<XPClassInfo> ordered = new List<XPClassInfo>();
        private int version;

        XPDictionary IXPDictionaryProvider.Dictionary => this;

        /// <summary>Grows whenever classes or members are added, so cached metadata is rebuilt.</summary>
        internal int Version => Volatile.Read(ref version);

        internal void IncrementVersion() => Interlocked.Increment(ref version);

        public ICollection Classes
        {
            get
            {
                lock (sync)
                {
                    return ordered.ToArray();
                }
            }
        }

        /// <summary>Registers a class info; called by class info constructors.</summary>
        public void AddClassInfo(XPClassInfo classInfo)
        {
            lock (sync)
            {
                if (!classes.ContainsKey(classInfo.ClassType))
                {
                    classes[classInfo.ClassType] = classInfo;
                    ordered.Add(classInfo);
                }
            }

            IncrementVersion();
        }

        /// <summary>Types XPO can describe: persistent objects and the interfaces they implement.</summary>
        internal static bool CanHaveClassInfo(Type type)
        {
            if (type == null || type.IsGenericTypeDefinition)
            {
                return false;
            }

            return typeof(PersistentBase).IsAssignableFrom(type) || (type.IsClass && typeof(IXPSimpleObject).IsAssignableFrom(type));
        }

        /// <summary>The framework's own base classes, whose properties are not members of user classes.</summary>
        internal static bool IsFrameworkBaseClass(Type type)
        {
            return type == typeof(PersistentBase) || type == typeof(XPBaseObject) || type == typeof(XPCustomObject) || type == typeof(XPLiteObject);
        }

        protected virtual XPClassInfo CreateClassInfo(Type classType)
        {
            return new ReflectionClassInfo(classType, this);
        }

        /// <summary>The class info of the type, created when the type can be described; null otherwise.</summary>
        public XPClassInfo QueryClassInfo(Type classType)
        {
            if (classType == null)
            {
                return null;
            }

            lock (sync)
            {
                if (classes.TryGetValue(classType, out var existing))
                {
                    return existing;
                }
            }

            if (!CanHaveClassInfo(classType))
            {
                return null;
            }

            lock (sync)
            {
                if (classes.TryGetValue(classType, out var existing))
                {
                    return existing;
                }

                var created = CreateClassInfo(classType);
                if (!classes.ContainsKey(classType))
                {
                    classes[classType] = created;
                    ordered.Add(created);
                    IncrementVersion();
                }

                return classes[classType];
            }
        }

        public XPClassInfo QueryClassInfo(object theObject)
        {
            if (theObject is IXPClassInfoProvider provider && provider.ClassInfo != null)
            {
                return provider.ClassInfo;
            }

            return theObject == null ? null : QueryClassInfo(theObject.GetType());
        }

        /// <summary>The class info by assembly and full class name, among classes already known or types loaded in the process.</summary>
        public XPClassInfo QueryClassInfo(string assemblyName, string className)
        {
            lock (sync)
            {
                var known = ordered.FirstOrDefault(c => c.FullName == className && (string.IsNullOrEmpty(assemblyName) || c.AssemblyName == assemblyName))
                    ?? ordered.FirstOrDefault(c => c.FullName == className);
                if (known != null)
                {
                    return known;
                }
            }

            var type = FindType(assemblyName, className);
            return type == null ? null : QueryClassInfo(type);
        }

        internal static Type FindType(string assemblyName, string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                return null;
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!string.IsNullOrEmpty(assemblyName) && assembly.GetName().Name != assemblyName)
                {
                    continue;
                }

                var type = assembly.GetType(className, false);
                if (type != null)
                {
                    return type;
                }
            }

            if (!string.IsNullOrEmpty(assemblyName))
            {
                return FindType(null, className);
            }

            return null;
        }

        public XPClassInfo GetClassInfo(Type classType)
        {
            return QueryClassInfo(classType) ?? throw new Exceptions.CannotResolveClassInfoException(classType?.AssemblyQualifiedName ?? "<null>");
        }

        public XPClassInfo GetClassInfo(object theObject)
        {
            if (theObject is Type type)
            {
                return GetClassInfo(type);
            }

            return QueryClassInfo(theObject) ?? throw new Exceptions.CannotResolveClassInfoException(theObject?.GetType().FullName ?? "<null>");
        }

        public XPClassInfo GetClassInfo(string assemblyName, string className)
        {
            return QueryClassInfo(assemblyName, className) ?? throw new Exceptions.CannotResolveClassInfoException(className);
        }

        /// <summary>Registers the class infos of the given types (and of their base classes).</summary>
        public void CollectClassInfos(params Type[] types)
        {
            foreach (var type in types)
            {
                QueryClassInfo(type);
            }
        }

        public XPClassInfo[] CollectClassInfos(IEnumerable<System.Reflection.Assembly> assemblies)
        {
            var result = new List<XPClassInfo>();
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types)
                {
                    var classInfo = QueryClassInfo(type);
                    if (classInfo != null)
                    {
                        result.Add(classInfo);
                    }
                }
            }

            return result.ToArray();
        }
    }

    /// <summary>A dictionary whose class infos are read from CLR types by reflection.</summary>
    public class ReflectionDictionary : XPDictionary
    {
        public ReflectionDictionary()
        {
        }
    }
}
