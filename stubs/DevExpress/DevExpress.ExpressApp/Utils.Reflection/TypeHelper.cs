// Stands in for DevExpress.ExpressApp.Utils.Reflection.TypeHelper (creates objects by type), written from this
// project's callers.
using System;

namespace DevExpress.ExpressApp.Utils.Reflection
{
    public static class TypeHelper
    {
        /// <summary>An object of the type, made by the constructor that takes the given arguments.</summary>
        public static object CreateInstance(Type type, params object[] args)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            return args == null || args.Length == 0 ? Activator.CreateInstance(type) : Activator.CreateInstance(type, args);
        }
    }
}
