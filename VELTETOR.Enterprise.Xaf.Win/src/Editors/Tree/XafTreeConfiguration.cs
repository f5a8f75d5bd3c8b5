using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public class XafTreeConfiguration
    {
        private readonly Dictionary<Type, XafTreeTypeConfiguration> _typeConfigurations = new Dictionary<Type, XafTreeTypeConfiguration>(10);

        /// <summary>
        /// Keyed by the exact type T, so a second call for the same type returns the same instance
        /// and earlier settings on it are kept.
        /// </summary>
        public XafTreeTypeConfiguration FindOrCreateTypeConfiguration<T>() where T : IHierarchySupported
        {
            if (!_typeConfigurations.TryGetValue(typeof(T), out XafTreeTypeConfiguration result))
            {
                result = new XafTreeTypeConfiguration(typeof(T));
                _typeConfigurations[typeof(T)] = result;
            }

            return result;
        }

        public XafTreeTypeConfiguration FindTypeConfiguration(Type type)
        {
            ElrivioTypeInfo xpoTypeInfo = XpoCache.FindTypeInfo(type);
            // Walks up the persistent base types so a subtype without its own entry falls back to
            // the nearest configured ancestor; the walk stops before the ElrivioBaseObject root and at
            // any non-ElrivioBaseObject parent.
            do
            {
                if (_typeConfigurations.TryGetValue(xpoTypeInfo.Type, out XafTreeTypeConfiguration result))
                {
                    return result;
                }

                if (xpoTypeInfo.Parent == null
                    || !xpoTypeInfo.Parent.IsElrivioBaseObject
                    || xpoTypeInfo.Parent.Type == typeof(ElrivioBaseObject))
                {
                    xpoTypeInfo = null;
                }
                else
                {
                    xpoTypeInfo = xpoTypeInfo.Parent;
                }
            }
            while (xpoTypeInfo != null);

            // Null means neither the type nor any ancestor below ElrivioBaseObject was registered.
            return null;
        }
    }
}
