/*
 * Presents one shared ITypesInfo whose persistent list and lookups return ElrivioTypeInfo objects
 * taken from XpoCache, while registration, generation and refresh calls go to
 * XafTypesInfo.Instance. The persistent list is built on first read and kept until Reset drops it
 * together with the XpoCache type info cache.
 */
#nullable enable
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Singleton facade over the XAF types info: persistent types and lookups come back as
    /// ElrivioTypeInfo from XpoCache, and every other ITypesInfo member is handed straight to
    /// XafTypesInfo.Instance.
    /// </summary>
    public class ElrivioTypesInfo : ITypesInfo
    {
        /// <summary>
        /// Created once when the class is first used; Reset clears its list but keeps the instance.
        /// </summary>
        public static ElrivioTypesInfo Instance { get; } = new ElrivioTypesInfo();

        /// <summary>
        /// Null until PersistentTypes is first read, and again after Reset.
        /// </summary>
        private IReadOnlyList<ElrivioTypeInfo>? persistentTypes;

        public IReadOnlyList<ElrivioTypeInfo> PersistentTypes
        {
            get
            {
                // Built once, mapping each XAF persistent type through XpoCache in XAF's order;
                // later XAF registrations are not seen until Reset.
                if (persistentTypes == null)
                {
                    var list = new List<ElrivioTypeInfo>();
                    foreach (var ti in XafTypesInfo.Instance.PersistentTypes)
                    {
                        var elrivioTi = FindTypeInfo(ti.Type);
                        list.Add(elrivioTi);
                    }
                    persistentTypes = list;
                }
                return persistentTypes;
            }
        }

        public ElrivioTypeInfo FindTypeInfo(Type type)
        {
            return XpoCache.FindTypeInfo(type);
        }

        public ElrivioTypeInfo FindTypeInfo<T>()
        {
            return XpoCache.FindTypeInfo<T>();
        }

        /// <summary>
        /// Unlike the Type overloads this one is nullable and may return null.
        /// </summary>
        public ElrivioTypeInfo? FindTypeInfo(string typeName)
        {
            return XpoCache.FindTypeInfo(typeName, true);
        }

        #region ITypesInfo

        /// <summary>
        /// Explicit implementation so callers of ITypesInfo see the cached ElrivioTypeInfo list rather
        /// than the XAF one.
        /// </summary>
        IEnumerable<ITypeInfo> ITypesInfo.PersistentTypes => PersistentTypes;

        bool ITypesInfo.CanInstantiate(System.Type type)
        {
            return XafTypesInfo.Instance.CanInstantiate(type);
        }

        IMemberInfo ITypesInfo.CreatePath(IMemberInfo first, IMemberInfo second)
        {
            return XafTypesInfo.Instance.CreatePath(first, second);
        }

        IAssemblyInfo ITypesInfo.FindAssemblyInfo(Type ofType)
        {
            return XafTypesInfo.Instance.FindAssemblyInfo(ofType);
        }

        IAssemblyInfo ITypesInfo.FindAssemblyInfo(System.Reflection.Assembly assembly)
        {
            return XafTypesInfo.Instance.FindAssemblyInfo(assembly);
        }

        ITypeInfo? ITypesInfo.FindTypeInfo(Type type)
        {
            // Routes through the public overload so ITypesInfo callers get the same
            // ElrivioTypeInfo objects as direct callers.
            return FindTypeInfo(type);
        }

        ITypeInfo? ITypesInfo.FindTypeInfo(string typeName)
        {
            return FindTypeInfo(typeName);
        }

        void ITypesInfo.GenerateEntities()
        {
            XafTypesInfo.Instance.GenerateEntities();
        }

        void ITypesInfo.GenerateEntities(string generatedAssemblyFile)
        {
            XafTypesInfo.Instance.GenerateEntities(generatedAssemblyFile);
        }

        void ITypesInfo.LoadTypes(System.Reflection.Assembly assembly)
        {
            XafTypesInfo.Instance.LoadTypes(assembly);
        }

        void ITypesInfo.RefreshInfo(ITypeInfo info)
        {
            // Refreshes only the XAF info; the cached PersistentTypes list is not touched.
            XafTypesInfo.Instance.RefreshInfo(info);
        }

        void ITypesInfo.RefreshInfo(Type type)
        {
            XafTypesInfo.Instance.RefreshInfo(type);
        }

        void ITypesInfo.RegisterDomainLogic(Type interfaceType, Type logicType)
        {
            XafTypesInfo.Instance.RegisterDomainLogic(interfaceType, logicType);
        }

        void ITypesInfo.RegisterEntity(string name, Type interfaceType)
        {
            XafTypesInfo.Instance.RegisterEntity(name, interfaceType);
        }

        void ITypesInfo.RegisterEntity(string name, Type interfaceType, Type baseClass)
        {
            XafTypesInfo.Instance.RegisterEntity(name, interfaceType, baseClass);
        }

        void ITypesInfo.RegisterEntity(Type entityType)
        {
            XafTypesInfo.Instance.RegisterEntity(entityType);
        }

        void ITypesInfo.RegisterSharedPart(Type interfaceType)
        {
            XafTypesInfo.Instance.RegisterSharedPart(interfaceType);
        }

        void ITypesInfo.UnregisterDomainLogic(Type interfaceType, Type logicType)
        {
            XafTypesInfo.Instance.UnregisterDomainLogic(interfaceType, logicType);
        }

        #endregion ITypesInfo

        /// <summary>
        /// Clears both the XpoCache type infos and this cached list; clearing only one would leave
        /// the list holding ElrivioTypeInfo objects that XpoCache no longer returns.
        /// </summary>
        public static void Reset()
        {
            // The cache is reset first, so the next PersistentTypes read rebuilds the list from
            // fresh type infos.
            XpoCache.ResetTypeInfoCache();
            Instance.persistentTypes = null;
        }
    }
}
