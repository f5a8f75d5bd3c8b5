// Stands in for DevExpress.ExpressApp.Xpo (XpoTypeInfoSource, XpoTypesInfoHelper: the XPO side of the XAF types info),
// written from this project's callers. The project swaps the dictionary of an XpoTypeInfoSource by reflection
// (private fields "entityDictionary" and "dcEntityStoreImpl", whose object has a public Reset(XPDictionary)), so those
// fields are kept under these names.
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.Xpo
{
    /// <summary>The entity store of the XPO classes: its dictionary holds their class infos.</summary>
    public class XpoTypeInfoSource : IEntityStore
    {
        private XPDictionary entityDictionary;
        private readonly EntityStoreImpl dcEntityStoreImpl;

        public XpoTypeInfoSource(TypesInfo typesInfo)
        {
            TypesInfo = typesInfo ?? throw new ArgumentNullException(nameof(typesInfo));
            entityDictionary = new DC.Xpo.XafReflectionDictionary();
            dcEntityStoreImpl = new EntityStoreImpl(this);
        }

        public TypesInfo TypesInfo { get; }

        /// <summary>The XPO dictionary of the application's classes.</summary>
        public XPDictionary XPDictionary => entityDictionary;

        /// <summary>XPO classes: persistent objects and other XPO simple objects.</summary>
        public bool CanRegister(Type type)
        {
            return type != null && type.IsClass && !type.IsGenericTypeDefinition
                && (typeof(PersistentBase).IsAssignableFrom(type) || typeof(IXPSimpleObject).IsAssignableFrom(type));
        }

        /// <summary>Creates the class info of the type in the dictionary and remembers the type.</summary>
        public void RegisterEntity(Type type)
        {
            dcEntityStoreImpl.Register(type);
        }

        public IEnumerable<Type> RegisteredEntities => dcEntityStoreImpl.Entities;

        /// <summary>Keeps the registered entities and puts them into whatever dictionary the source has.</summary>
        private sealed class EntityStoreImpl
        {
            private readonly object sync = new object();
            private readonly XpoTypeInfoSource owner;
            private readonly List<Type> entities = new List<Type>();

            public EntityStoreImpl(XpoTypeInfoSource owner)
            {
                this.owner = owner;
            }

            public IEnumerable<Type> Entities
            {
                get
                {
                    lock (sync)
                    {
                        return entities.ToArray();
                    }
                }
            }

            public void Register(Type type)
            {
                lock (sync)
                {
                    if (!entities.Contains(type))
                    {
                        entities.Add(type);
                    }
                }

                owner.XPDictionary?.QueryClassInfo(type);
            }

            /// <summary>Moves the store onto another dictionary: the registered entities get their class infos there.</summary>
            public void Reset(XPDictionary dictionary)
            {
                if (dictionary == null)
                {
                    throw new ArgumentNullException(nameof(dictionary));
                }

                owner.entityDictionary = dictionary;
                foreach (var type in Entities)
                {
                    dictionary.QueryClassInfo(type);
                }

                foreach (var type in Entities)
                {
                    owner.TypesInfo.RefreshInfo(type);
                }
            }
        }
    }

    /// <summary>Gives the XPO type info source of the application's types info (<see cref="XafTypesInfo.Instance"/>).</summary>
    public static class XpoTypesInfoHelper
    {
        private static readonly object sync = new object();
        private static XpoTypeInfoSource xpoTypeInfoSource;

        /// <summary>The source, created and added to <see cref="XafTypesInfo.Instance"/> on first use.</summary>
        public static XpoTypeInfoSource GetXpoTypeInfoSource()
        {
            if (xpoTypeInfoSource == null)
            {
                lock (sync)
                {
                    if (xpoTypeInfoSource == null)
                    {
                        var typesInfo = (TypesInfo)XafTypesInfo.Instance;
                        var source = typesInfo.FindEntityStore(typeof(XpoTypeInfoSource)) as XpoTypeInfoSource;
                        if (source == null)
                        {
                            source = new XpoTypeInfoSource(typesInfo);
                            typesInfo.AddEntityStore(source);
                        }

                        xpoTypeInfoSource = source;
                    }
                }
            }

            return xpoTypeInfoSource;
        }

        /// <summary>The application's types info, with the XPO type info source added.</summary>
        public static ITypesInfo GetTypesInfo()
        {
            GetXpoTypeInfoSource();
            return XafTypesInfo.Instance;
        }
    }
}
