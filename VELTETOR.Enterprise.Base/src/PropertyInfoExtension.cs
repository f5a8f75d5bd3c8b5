using System;
using System.Reflection;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Clase de extencion propiedad-informacion
    /// </summary>
    public static class PropertyInfoExtension
    {
        /// <summary>
        /// Realiza el mapeo de propiedad de informacion, entre una propiedad de una interfaz y la propiedad de informacion
        /// de una instancia que implementa dicha interfaz
        /// </summary>
        /// <param name="interfacePropertyInfo">
        /// Instancia de tipo System.Reflection.PropertyInfo de una propiedad publica de una interfaz(motivo por el cual el nombre del parametro es
        /// interfacePropertyInfo) 
        /// </param>
        /// <param name="implementingType">
        /// Tipo que implementa la interfaz de la instancia interfacePropertyInfo
        /// </param>
        /// <returns>
        /// Instancia de tipo System.Reflection.PropertyInfo que refiere a la implementacion de la propiedad en la instancia de tipo implementingType
        /// </returns>
        public static PropertyInfo GetInterfacePropertyImplementation(this PropertyInfo interfacePropertyInfo, Type implementingType)
        {
            // Only interface properties are accepted, because GetInterfaceMap needs an interface
            // type. A property declared on a class throws here.
            if (interfacePropertyInfo.DeclaringType.IsInterface == false)
                throw new InvalidOperationException(VELTETOR.Enterprise.Localization.LocalizationResource.VELTETOR_ELRIVIO_PropertyInfoExtension_GetInterfacePropertyImplementation_ExceptionMessage);

            PropertyInfo propertyInfo_Result = null;

            //obtener el mapeo de la interfaz y la clase
            InterfaceMapping interfaceMapping = implementingType.GetInterfaceMap(interfacePropertyInfo.DeclaringType);
            // -1 means no accessor of the interface property was found in the map, and the result
            // then stays null.
            int intIndexMethod = -1;

            //obtener el indice en el mapeo, del metodo que declara la propiedad en la interfaz
            for (int i = 0; i < interfaceMapping.InterfaceMethods.Length; i++)
            {
                // InterfaceMethods and TargetMethods are parallel arrays, so the index found here
                // selects the implementing method below. The first matching accessor wins, whether
                // it is the getter or the setter.
                if (interfaceMapping.InterfaceMethods[i].GetParentProperty() == interfacePropertyInfo)
                {
                    intIndexMethod = i;
                    break;
                }
            }

            //si el indice es mayor que -1, entonces..
            if (intIndexMethod > -1)
            {
                //obtener la informacion de la propiedad del TargetMethod de la propiedad
                propertyInfo_Result = interfaceMapping.TargetMethods[intIndexMethod].GetParentProperty();
                // When the target method cannot be matched to a property of its declaring type,
                // the interface property itself is returned instead. The caller then still gets a
                // usable PropertyInfo.
                if (propertyInfo_Result == null)
                {
                    //si no se obtuvo el PropertyInfo de la propiedad en base al TargetMethod
                    //entonces obtener la propiedad en base al metodo de interfaz
                    propertyInfo_Result = interfaceMapping.InterfaceMethods[intIndexMethod].GetParentProperty();
                }
            }

            // This is null when no accessor of the interface property appears in the map.
            return propertyInfo_Result;
        }
    }
}
