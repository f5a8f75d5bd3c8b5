// Stands in for DevExpress.ExpressApp.ObjectHandleHelper, written from this project's callers (027's report storage
// extension names reports by object handles): a handle is "Full.Type.Name(key)".
using System;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp
{
    public static class ObjectHandleHelper
    {
        /// <summary>The handle "Full.Type.Name(key)" of the object of the type with the key.</summary>
        public static string CreateObjectHandle(ITypesInfo typesInfo, Type objectType, string objectKey) =>
            (typesInfo?.FindTypeInfo(objectType)?.FullName ?? objectType.FullName) + "(" + objectKey + ")";

        /// <summary>Splits a handle into the type it names (null when the types info knows none) and the key.</summary>
        public static bool TryParseObjectHandle(ITypesInfo typesInfo, string handle, out Type objectType, out string objectKey)
        {
            objectType = null;
            objectKey = null;
            var open = handle?.IndexOf('(') ?? -1;
            if (open <= 0 || !handle.EndsWith(")", StringComparison.Ordinal))
            {
                return false;
            }

            objectType = typesInfo?.FindTypeInfo(handle.Substring(0, open))?.Type;
            objectKey = handle.Substring(open + 1, handle.Length - open - 2);
            return objectType != null;
        }
    }
}
