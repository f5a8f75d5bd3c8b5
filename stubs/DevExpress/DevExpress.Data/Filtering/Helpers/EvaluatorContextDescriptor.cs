// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (evaluator context descriptors), written from this project's callers only.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Tells the <see cref="ExpressionEvaluator"/> how to read properties and collections of the objects it evaluates.
    /// One descriptor serves every object of a tree: the source object is passed in on each call.
    /// </summary>
    public abstract class EvaluatorContextDescriptor
    {
        /// <summary>Value of the (possibly dotted) property path on the source object.</summary>
        public abstract object GetPropertyValue(object source, string propertyPath);

        /// <summary>The collection at the (possibly dotted) path on the source object; null when it is null.</summary>
        public abstract IEnumerable GetCollection(object source, string collectionPath);

        /// <summary>
        /// All objects of the type named in a free join <c>[&lt;Type&gt;][...]</c> (short or full name), as seen from the
        /// source object (for example the objects of the source's session). The default knows no store and throws.
        /// </summary>
        public virtual IEnumerable GetJoinedObjects(object source, string joinTypeName)
        {
            throw new NotSupportedException("The free join [<" + joinTypeName + ">] needs an evaluator context that knows the objects of that type; " + GetType().FullName + " does not.");
        }
    }

    /// <summary>
    /// Reads public properties (and public fields) by reflection on the runtime type of each object. Paths may be dotted
    /// (a null on the way gives null), <c>This</c> is the object itself and <c>&lt;Type&gt;</c> up-cast prefixes of
    /// segments are skipped. An unknown member throws <see cref="InvalidPropertyPathException"/>.
    /// </summary>
    public class EvaluatorContextDescriptorDefault : EvaluatorContextDescriptor
    {
        static readonly ConcurrentDictionary<(Type, string), MemberInfo> members = new ConcurrentDictionary<(Type, string), MemberInfo>();

        public EvaluatorContextDescriptorDefault(Type type)
        {
            ObjectType = type;
        }

        /// <summary>The type of the root objects the evaluator is built for.</summary>
        public Type ObjectType { get; }

        public override object GetPropertyValue(object source, string propertyPath)
        {
            if (string.IsNullOrEmpty(propertyPath))
                return source;
            object current = source;
            foreach (var rawSegment in propertyPath.Split('.'))
            {
                if (current == null)
                    return null;
                string segment = StripUpCast(rawSegment);
                if (segment.Length == 0 || string.Equals(segment, "This", StringComparison.Ordinal))
                    continue;
                current = ReadMember(current, segment);
                if (current is DBNull)
                    current = null;
            }
            return current;
        }

        public override IEnumerable GetCollection(object source, string collectionPath)
        {
            object value = GetPropertyValue(source, collectionPath);
            if (value == null)
                return null;
            if (value is string || value is not IEnumerable enumerable)
                throw new InvalidPropertyPathException("The property '" + collectionPath + "' of " + source.GetType().FullName + " is not a collection.");
            return enumerable;
        }

        /// <summary>Removes a leading &lt;Type&gt; up-cast from a path segment.</summary>
        protected static string StripUpCast(string segment)
        {
            segment = segment.Trim();
            if (segment.StartsWith("<", StringComparison.Ordinal))
            {
                int close = segment.IndexOf('>');
                if (close > 0)
                    segment = segment.Substring(close + 1);
            }
            return segment;
        }

        /// <summary>Reads one public property or field; exact name first, then ignoring case.</summary>
        protected static object ReadMember(object source, string name)
        {
            var type = source.GetType();
            var member = members.GetOrAdd((type, name), key => FindMember(key.Item1, key.Item2));
            switch (member)
            {
                case PropertyInfo property:
                    return property.GetValue(source, null);
                case FieldInfo field:
                    return field.GetValue(source);
                default:
                    throw new InvalidPropertyPathException("The type " + type.FullName + " has no property '" + name + "'.");
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            foreach (var flags in new[] { BindingFlags.Public | BindingFlags.Instance, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase })
            {
                // Walks from the most derived type, so a property hidden with "new" resolves to the derived one.
                for (var t = type; t != null; t = t.BaseType)
                {
                    var property = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                    if (property != null && property.GetIndexParameters().Length == 0 && property.CanRead)
                        return property;
                    var field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                    if (field != null)
                        return field;
                }
            }
            return null;
        }
    }
}
