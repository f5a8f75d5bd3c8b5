/*
 * Decides which persistent type a JSON payload should be materialized as: the declared CLR type,
 * or a derived persistent type named by the payload's @odata.type. Lookups by annotation are
 * stored in a process-wide concurrent dictionary keyed by declared type and raw annotation text.
 * When the annotation names the declared type itself, the lookup yields null and the declared
 * type's info is returned.
 */
using System.Linq;
using System.Text.Json;
using System.Collections.Concurrent;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using VELTETOR.Enterprise.WebAPI.OData;

namespace VELTETOR.Enterprise.WebAPI.OData
{
    internal static class ElrivioTypeInfoCache
    {
        static readonly ConcurrentDictionary<string, ElrivioTypeInfo> _cache = new ConcurrentDictionary<string, ElrivioTypeInfo>();

        public static ElrivioTypeInfo SelectPersistentType(System.Type originalType, JsonElement jElement)
        {
            ElrivioTypeInfo typeInfoOverTypeProperty = null;

            // When the annotation is absent, FirstOrDefault yields a default JsonProperty whose
            // value kind is Undefined. EnumerateObject requires jElement to be a JSON object.
            JsonProperty odataTypeProperty = jElement.EnumerateObject().FirstOrDefault(i => i.Name == "@odata.type");

            ElrivioTypeInfo typeInfoOverOriginalType = XpoCache.FindTypeInfo(targetType: originalType);

            if (odataTypeProperty.Value.ValueKind == JsonValueKind.Undefined)
            {
                typeInfoOverTypeProperty = typeInfoOverOriginalType;
            }

            // Example: declared type Order with annotation "#NS.SpecialOrder" gives the key
            // Order's assembly-qualified name, then "|", then "#NS.SpecialOrder". Two declared
            // types with the same annotation therefore get separate entries.
            string cacheKey = originalType.AssemblyQualifiedName + "|" + odataTypeProperty.Value.ToString();

            // A cached null leaves the variable null, so the search below runs again and stores
            // null again for that key.
            if (typeInfoOverTypeProperty == null && _cache.ContainsKey(cacheKey))
            {
                typeInfoOverTypeProperty = _cache[cacheKey];
            }

            if (typeInfoOverTypeProperty == null)
            {
                typeInfoOverTypeProperty = FindElrivioTypeInfoByODataTypeProperty(originalType: originalType, odataTypeProperty: odataTypeProperty);
                _cache[cacheKey] = typeInfoOverTypeProperty;
            }

            // Falls back to the declared type's info whenever no derived type was chosen.
            return typeInfoOverTypeProperty != null ? typeInfoOverTypeProperty : typeInfoOverOriginalType;
        }

        private static ElrivioTypeInfo FindElrivioTypeInfoByODataTypeProperty(System.Type originalType, JsonProperty odataTypeProperty)
        {
            ElrivioTypeInfo typeInfoOverTypeProperty = null;

            if (odataTypeProperty.Value.ValueKind != JsonValueKind.Undefined)
            {
                // Always assume string value!
                string typeName = odataTypeProperty.Value.ToString().Split(".").LastOrDefault();
                // Only the text after the last dot is compared; for example "#NS.SpecialOrder"
                // gives "SpecialOrder". Namespaces are ignored, so the first persistent type with
                // that simple name that is assignable to the declared type is chosen.
                if (originalType.Name != typeName)
                {
                    var inheritedTypeInfo = XpoCache.GetPersistentTypes().FirstOrDefault(
                            i => i.Type.Name == typeName && originalType.IsAssignableFrom(i.Type));
                    if (inheritedTypeInfo == null)
                    {
                        // An unknown name, or a type that does not derive from the declared type,
                        // throws before anything is cached for the key.
                        throw new System.ArgumentException("Invalid @odata.type! The type does not inherit from " + originalType.FullName + ".");
                    }

                    typeInfoOverTypeProperty = inheritedTypeInfo;
                }
            }

            return typeInfoOverTypeProperty;
        }
    }
}
