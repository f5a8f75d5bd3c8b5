using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Utils;

public static class TypeUtils
{
    /// <summary>
    /// Uses the static type T, not the runtime type of obj, so a null argument is fine.
    /// </summary>
    public static bool IsNullable<T>(this T obj) => IsNullable(typeof(T));

    /// <summary>
    /// Every reference type counts as nullable, but a value type counts only when it is
    /// Nullable&lt;T&gt;.
    /// </summary>
    public static bool IsNullable(this Type type)
    {
        if (!type.IsValueType)
        {
            return true; // ref-type
        }

        if (!type.IsGenericType)
        {
            return false;
        }

        return type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    public static bool IsNumericType(this Type type)
    {
        if (type == null)
        {
            return false;
        }

        // Enums report the type code of their underlying integer, so enum types also count as
        // numeric. Char and Boolean do not.
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
            case TypeCode.Decimal:
            case TypeCode.Double:
            case TypeCode.Single:
                return true;
            case TypeCode.Object:
                // A Nullable<T> reports TypeCode.Object, so its underlying type is checked
                // instead.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    return IsNumericType(Nullable.GetUnderlyingType(type) ?? type);
                }

                return false;
        }

        return false;
    }

    public static Type GetSimpleType(this Type type)
    {
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
            // A Nullable<T> always has an underlying type, so the fallback to type is never used.
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        return type;
    }

    /// <summary>
    /// Gets underlying type T for Nullable<T>. For non nullable type returns the type itself.
    ///
    /// Reflection type better suited for some scenarios (like CreateInstance or some other reflection operations).
    /// Use simple type when you want it in next generic form:
    ///     where T : struct
    /// </summary>
    /// <param name="type">Type</param>
    /// <returns>Underlying type for given generic type or the type itself for non generic types.</returns>
    public static Type GetUnderlyingType(this Type type)
    {
        // Returns null unchanged, and passes reference types and non-generic value types straight
        // through.
        if (type == null || !type.IsValueType || !type.IsGenericType)
        {
            return type;
        }

        if (type.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
            return Nullable.GetUnderlyingType(type);
        }

        return type;
    }

    /// <summary>
    /// Gets simplified assembly qualified name: the full name of the type followed by the simple name of its assembly,
    /// without version, culture and public key token of the assembly.
    /// </summary>
    /// <param name="type">Type</param>
    /// <returns>Simple assembly qualified name</returns>
    public static string GetSimplifiedAssemblyQualifiedName(this Type type)
    {
        // FullName is null for open generic parameters, which leaves only the assembly part.
        return type.FullName + ", " + type.Assembly.GetName().Name;
    }

    public static bool IsFloatingNumber(this Type type)
    {
        if (type == null)
        {
            return false;
        }

        // Unwraps Nullable<T>, so that for example double? also counts as a floating number.
        Type underlyingType = Nullable.GetUnderlyingType(type) ?? type;

        if (underlyingType == typeof(float) ||
            underlyingType == typeof(double) ||
            underlyingType == typeof(decimal))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Use it to parse simplified assembly qualified name.
    /// </summary>
    /// <param name="simplifiedAssemblyQualifiedName">Simple assembly qualified name</param>
    /// <returns>Type of given simplified assembly qualified name</returns>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static Type GetTypeBySimplifiedAssemblyQualifiedName(this string simplifiedAssemblyQualifiedName)
    {
        // Type.GetType alone finds only types in mscorlib or the calling assembly, so if it fails
        // every loaded assembly is searched in load order and the first match wins.
        int separatorIndex = simplifiedAssemblyQualifiedName.LastIndexOf(',');
        string typeName = separatorIndex > simplifiedAssemblyQualifiedName.LastIndexOf(']')
            ? simplifiedAssemblyQualifiedName.Substring(0, separatorIndex).Trim()
            : simplifiedAssemblyQualifiedName;
        return Type.GetType(simplifiedAssemblyQualifiedName) ??
               AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static List<PropertyInfo> GetPropertiesByAttribute<T>(this Type type, bool includingInheritedAttributes)
    {
        // GetProperties without flags returns only public members, static and instance alike,
        // including inherited ones.
        if (includingInheritedAttributes)
        {
            return type.GetProperties().Where(i => i.GetCustomAttributes(typeof(T), includingInheritedAttributes).Length > 0).ToList();
        }

        // DeclaredOnly limits the search to properties declared directly on the type.
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly).Where(i => i.GetCustomAttributes(typeof(T), includingInheritedAttributes).Length > 0).ToList();
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static Type GetObjectType(string assemblyFullName)
    {
        return Type.GetType(assemblyFullName);
    }

    /// <summary>
    /// It is impossible to get default value  of generic type. You cannot use 'default' keyword, because it would
    /// set same default value for value types. If you use the 'Object' for generic type, then all optimalizations
    /// are abandoned, code goes slow and unsafe. This extended method is good for generating default values.
    /// </summary>
    /// <param name="type">Type</param>
    /// <returns>Default value</returns>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static object GetDefaultValue(this Type type)
    {
        // Reference types and Nullable<T> default to null. Other value types get a fresh zeroed
        // instance.
        return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
    }

    /// <summary>
    /// Gets all properties of interface by reflection. Standard GetProperties method do not returns all properties.
    /// </summary>
    /// <param name="type">Type</param>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static IEnumerable<PropertyInfo> GetAllInterfacePropertiesByReflection(this Type type)
    {
        // GetProperties on an interface leaves out the properties of its base interfaces, so those
        // are gathered from GetInterfaces. Union removes the PropertyInfo duplicates.
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).
                Union(type.GetInterfaces().Distinct().
                SelectMany(i => i.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy)));
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static IEnumerable<PropertyInfo> GetPropertiesByAttribute<T>(this Type type)
    {
        return GetPropertiesByAttribute<T>(type, true);
    }
}
