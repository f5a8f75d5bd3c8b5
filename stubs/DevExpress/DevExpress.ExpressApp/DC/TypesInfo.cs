// Stands in for DevExpress.ExpressApp.DC.TypesInfo (the XAF registry of type infos and its entity stores),
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.DC
{
    /// <summary>
    /// Hands out one <see cref="TypeInfo"/> per CLR type. Entity stores say which types are entities; the XPO store
    /// (<see cref="XpoTypeInfoSource"/>) gives persistence through its XPO dictionary.
    /// </summary>
    public class TypesInfo : ITypesInfo
    {
        private readonly object sync = new object();
        private readonly Dictionary<Type, TypeInfo> typeInfos = new Dictionary<Type, TypeInfo>();
        private readonly Dictionary<Assembly, AssemblyInfo> assemblyInfos = new Dictionary<Assembly, AssemblyInfo>();
        private readonly List<IEntityStore> entityStores = new List<IEntityStore>();
        private readonly HashSet<Type> registeredEntities = new HashSet<Type>();
        private readonly Dictionary<Type, List<Type>> domainLogics = new Dictionary<Type, List<Type>>();
        private readonly HashSet<Type> sharedParts = new HashSet<Type>();

        public TypesInfo()
        {
        }

        /// <summary>Adds a store; later lookups consult it.</summary>
        public void AddEntityStore(IEntityStore entityStore)
        {
            if (entityStore == null)
            {
                throw new ArgumentNullException(nameof(entityStore));
            }

            lock (sync)
            {
                if (!entityStores.Contains(entityStore))
                {
                    entityStores.Add(entityStore);
                }
            }
        }

        /// <summary>The registered store of the given store type (or a subclass of it); null when there is none.</summary>
        public IEntityStore FindEntityStore(Type entityStoreType)
        {
            lock (sync)
            {
                return entityStores.FirstOrDefault(entityStoreType.IsInstanceOfType);
            }
        }

        internal XPClassInfo FindClassInfo(Type type)
        {
            if (type == null || type.IsInterface)
            {
                return null;
            }

            XpoTypeInfoSource xpoSource;
            lock (sync)
            {
                xpoSource = entityStores.OfType<XpoTypeInfoSource>().FirstOrDefault();
            }

            return xpoSource?.XPDictionary?.QueryClassInfo(type);
        }

        internal bool IsRegisteredEntity(Type type)
        {
            lock (sync)
            {
                return registeredEntities.Contains(type);
            }
        }

        /// <summary>The type infos created so far, those of registered entities and those of the XPO dictionary's classes.</summary>
        internal IEnumerable<TypeInfo> KnownTypeInfos()
        {
            List<Type> types;
            lock (sync)
            {
                types = typeInfos.Keys.Concat(registeredEntities).ToList();
                foreach (var xpoSource in entityStores.OfType<XpoTypeInfoSource>())
                {
                    var dictionary = xpoSource.XPDictionary;
                    if (dictionary != null)
                    {
                        types.AddRange(dictionary.Classes.OfType<XPClassInfo>().Select(c => c.ClassType));
                    }
                }
            }

            return types.Distinct().Select(t => (TypeInfo)FindTypeInfo(t)).ToArray();
        }

        /// <summary>The type infos of the persistent classes: the XPO dictionary's classes and the registered entities.</summary>
        public IEnumerable<ITypeInfo> PersistentTypes => KnownTypeInfos().Where(t => t.IsPersistent).ToArray();

        public ITypeInfo FindTypeInfo(Type type)
        {
            if (type == null)
            {
                return null;
            }

            lock (sync)
            {
                if (!typeInfos.TryGetValue(type, out var typeInfo))
                {
                    typeInfo = new TypeInfo(type, this);
                    typeInfos[type] = typeInfo;
                }

                return typeInfo;
            }
        }

        /// <summary>A type info by the type's full name (or assembly-qualified name); null when no loaded type has it.</summary>
        public ITypeInfo FindTypeInfo(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
            {
                return null;
            }

            var known = KnownTypeInfos().FirstOrDefault(t => t.FullName == typeName);
            if (known != null)
            {
                return known;
            }

            var type = Type.GetType(typeName, false);
            if (type == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }

                    try
                    {
                        type = assembly.GetType(typeName, false);
                    }
                    catch (Exception)
                    {
                        type = null;
                    }

                    if (type != null)
                    {
                        break;
                    }
                }
            }

            return type == null ? null : FindTypeInfo(type);
        }

        /// <summary>Whether objects of the type can be created: a known class that is neither abstract nor without a public constructor.</summary>
        public bool CanInstantiate(Type type)
        {
            var typeInfo = FindTypeInfo(type);
            return typeInfo != null && !typeInfo.IsInterface && !typeInfo.IsAbstract && typeInfo.HasPublicConstructor;
        }

        public IMemberInfo CreatePath(IMemberInfo first, IMemberInfo second)
        {
            if (first == null)
            {
                throw new ArgumentNullException(nameof(first));
            }

            if (second == null)
            {
                throw new ArgumentNullException(nameof(second));
            }

            return new MemberPathInfo(first.Owner, new[] { first, second });
        }

        public IAssemblyInfo FindAssemblyInfo(Type ofType) => ofType == null ? null : FindAssemblyInfo(ofType.Assembly);

        public IAssemblyInfo FindAssemblyInfo(Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            lock (sync)
            {
                if (!assemblyInfos.TryGetValue(assembly, out var assemblyInfo))
                {
                    assemblyInfo = new AssemblyInfo(assembly);
                    assemblyInfos[assembly] = assemblyInfo;
                }

                return assemblyInfo;
            }
        }

        /// <summary>Nothing to generate: the stand-in registers classes only, never domain component interfaces.</summary>
        public void GenerateEntities()
        {
        }

        /// <summary>
        /// The file name is ignored and the body is empty in this stub, whereas XAF generates the
        /// classes for the registered domain component interfaces and saves them to that assembly
        /// file.
        /// </summary>
        public void GenerateEntities(string generatedAssemblyFile)
        {
        }

        /// <summary>Creates the type infos of the assembly's public classes and interfaces.</summary>
        public void LoadTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            foreach (var type in types.Where(t => t.IsClass || t.IsInterface))
            {
                FindTypeInfo(type);
            }
        }

        public void RefreshInfo(ITypeInfo info)
        {
            if (info is TypeInfo typeInfo)
            {
                typeInfo.Refresh();
            }
            else if (info != null)
            {
                RefreshInfo(info.Type);
            }
        }

        public void RefreshInfo(Type type)
        {
            if (type != null && FindTypeInfo(type) is TypeInfo typeInfo)
            {
                typeInfo.Refresh();
            }
        }

        public void RegisterDomainLogic(Type interfaceType, Type logicType)
        {
            lock (sync)
            {
                if (!domainLogics.TryGetValue(interfaceType, out var logics))
                {
                    logics = new List<Type>();
                    domainLogics[interfaceType] = logics;
                }

                if (!logics.Contains(logicType))
                {
                    logics.Add(logicType);
                }
            }
        }

        public void UnregisterDomainLogic(Type interfaceType, Type logicType)
        {
            lock (sync)
            {
                if (domainLogics.TryGetValue(interfaceType, out var logics))
                {
                    logics.Remove(logicType);
                }
            }
        }

        public void RegisterSharedPart(Type interfaceType)
        {
            lock (sync)
            {
                sharedParts.Add(interfaceType);
            }
        }

        /// <summary>Domain component interfaces need generated classes, which the stand-in does not make.</summary>
        public void RegisterEntity(string name, Type interfaceType)
        {
            throw new NotSupportedException($"Registering the domain component interface '{interfaceType?.FullName}' as entity '{name}' needs generated classes, which this stand-in does not make; register a class instead.");
        }

        /// <summary>
        /// This overload always throws in this stub, whereas XAF registers the domain component
        /// interface under the given name and uses the given base class for the class it generates.
        /// </summary>
        public void RegisterEntity(string name, Type interfaceType, Type baseClass)
        {
            throw new NotSupportedException($"Registering the domain component interface '{interfaceType?.FullName}' as entity '{name}' needs generated classes, which this stand-in does not make; register a class instead.");
        }

        /// <summary>Registers a class as an entity with the first store that can describe it.</summary>
        public void RegisterEntity(Type entityType)
        {
            if (entityType == null)
            {
                throw new ArgumentNullException(nameof(entityType));
            }

            List<IEntityStore> stores;
            lock (sync)
            {
                registeredEntities.Add(entityType);
                stores = entityStores.ToList();
            }

            var store = stores.OfType<XpoTypeInfoSource>().FirstOrDefault(s => s.CanRegister(entityType))
                ?? stores.FirstOrDefault(s => s.CanRegister(entityType));
            store?.RegisterEntity(entityType);
            RefreshInfo(entityType);
        }
    }

    /// <summary>An assembly the types info has seen.</summary>
    public class AssemblyInfo : IAssemblyInfo
    {
        public AssemblyInfo(Assembly assembly)
        {
            Assembly = assembly;
        }

        public Assembly Assembly { get; }

        public override string ToString() => Assembly.FullName;
    }

    /// <summary>The store of the entities that are not persistent: plain classes XAF shows but nothing stores.</summary>
    public class NonPersistentTypeInfoSource : IEntityStore
    {
        private readonly object sync = new object();
        private readonly List<Type> entities = new List<Type>();

        public NonPersistentTypeInfoSource(TypesInfo typesInfo)
        {
            TypesInfo = typesInfo;
        }

        public TypesInfo TypesInfo { get; }

        /// <summary>Classes XPO does not store.</summary>
        public bool CanRegister(Type type) => type != null && type.IsClass && TypesInfo.FindClassInfo(type) == null;

        public void RegisterEntity(Type type)
        {
            lock (sync)
            {
                if (!entities.Contains(type))
                {
                    entities.Add(type);
                }
            }
        }

        public IEnumerable<Type> RegisteredEntities
        {
            get
            {
                lock (sync)
                {
                    return entities.ToArray();
                }
            }
        }
    }
}
