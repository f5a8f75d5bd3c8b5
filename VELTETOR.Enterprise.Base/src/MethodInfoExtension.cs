using System;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Clase de extencion methodo-informacion
    /// </summary>
    public static class MethodInfoExtension
    {
        /// <summary>
        /// Obtener la referencia Instancia TFramework.PropertyInfo de Propiedad de un Instancia TFramework.MethodInfo
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static PropertyInfo GetParentProperty(this MethodInfo method)
        {
            //restriccion de seguridad y logica
            ArgumentNullException.ThrowIfNull(method, nameof(method));

            // One parameter marks a setter candidate and a non-void return marks a getter
            // candidate. A method with neither cannot be a property accessor, so null is returned.
            bool boolMethodGetSet = method.GetParameters().Length == 1;
            bool boolMethodGet = method.ReturnType != typeof(void);

            if (boolMethodGetSet || boolMethodGet)
            {
                // Only a one-parameter void method is compared against setters. Anything that
                // returns a value is compared against getters, including a one-parameter indexer
                // getter.
                if (boolMethodGetSet && !boolMethodGet)
                    return method.DeclaringType.GetProperties().FirstOrDefault((PropertyInfo prop) => { return prop.GetSetMethod() == method; });
                else
                    return method.DeclaringType.GetProperties().FirstOrDefault((PropertyInfo prop) => { return prop.GetGetMethod() == method; });
            }
            else
                return null;
        }
    }
}
