using System;

namespace VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy
{
    /// <summary>
    /// Marks a proxy class with the interface it stands for and the persistent types it maps to.
    /// Read through ProxyObjectTypeExtension.GetProxyObjectMappingAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ProxyObjectMappingAttribute : Attribute
    {
        /// <summary>
        /// The interface of the proxy object.
        /// </summary>
        public Type ProxyInterfaceType { get; }

        /// <summary>
        /// Full names of the persistent types the proxy maps to by default.
        /// </summary>
        public string[] DefaultPersistentTypeFullNames { get; }

        public ProxyObjectMappingAttribute(Type proxyInterfaceType, params string[] defaultPersistentTypeFullNames)
        {
            ProxyInterfaceType = proxyInterfaceType;
            DefaultPersistentTypeFullNames = defaultPersistentTypeFullNames ?? Array.Empty<string>();
        }
    }
}
