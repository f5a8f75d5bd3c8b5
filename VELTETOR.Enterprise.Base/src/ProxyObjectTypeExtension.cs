using System;
using System.Linq;
using VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy;
using VELTETOR.Enterprise.Localization;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// clase de extencion para <see cref="Type"/>
    /// </summary>
    public static class ProxyObjectTypeExtension
    {
        /// <summary>
        /// Obtiene la instancia del atributo <see cref="ProxyObjectMappingAttribute"/> de una clase que representa una proxy.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy.ProxyObjectMappingAttribute GetProxyObjectMappingAttribute(this Type type)
        {
            // Only attributes declared directly on the type are read, because inherit is false. If
            // several are present, the first one returned is used.
            VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy.ProxyObjectMappingAttribute proxyObjectMappingAttribute = type.GetCustomAttributes(typeof(VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy.ProxyObjectMappingAttribute), false).FirstOrDefault() as VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy.ProxyObjectMappingAttribute;

            // A missing attribute throws instead of returning null, so the helpers below can use
            // the result without a null check.
            if (proxyObjectMappingAttribute == null)
                throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_ProxyObjectTypeExtension_GetProxyObjectMappingAttribute_ExceptionMessage, type.FullName, typeof(ProxyObjectMappingAttribute).FullName)); ;

            return proxyObjectMappingAttribute;
        }

        /// <summary>
        /// Obtiene el tipo de la interfaz del objeto de proxy
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type GetProxyInterfaceType(this Type type)
        {
            // This throws InvalidOperationException through the lookup when the type carries no
            // mapping attribute.
            return type.GetProxyObjectMappingAttribute().ProxyInterfaceType;
        }

        /// <summary>
        /// Obtiene una arreglo de los nombres de tipo asociados al proxy
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string[] GetPersistentTypeFullNames(this Type type)
        {
            // The array comes straight from the attribute, and the same exception applies when the
            // attribute is missing.
            return type.GetProxyObjectMappingAttribute().DefaultPersistentTypeFullNames;
        }
    }
}
