// Stands in for DevExpress.Xpo (the evaluator context XPO uses to compute criteria over persistent objects), written from this project's callers.
using System;
using System.Collections;
using System.Linq;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>
    /// Reads persistent objects for the criteria evaluator through their class metadata, so dynamic and service
    /// members (GCRecord, ObjectType, ...) are readable too; other objects are read by reflection. Free joins
    /// (<c>[&lt;Type&gt;][...]</c>) see the objects of the session.
    /// </summary>
    public class XpoEvaluatorContextDescriptor : EvaluatorContextDescriptor
    {
        private readonly Session session;
        private readonly EvaluatorContextDescriptorDefault reflection = new EvaluatorContextDescriptorDefault(typeof(object));

        public XpoEvaluatorContextDescriptor(Session session)
        {
            this.session = session;
        }

        public override object GetPropertyValue(object source, string propertyPath)
        {
            if (string.IsNullOrEmpty(propertyPath))
            {
                return source;
            }

            var current = source;
            foreach (var raw in propertyPath.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                var segment = StripUpCast(raw);
                if (segment.Length == 0 || segment == "This")
                {
                    continue;
                }

                if (current is PersistentBase persistent)
                {
                    var member = persistent.ClassInfo.FindMember(segment);
                    if (member != null)
                    {
                        current = member.GetValue(persistent);
                        continue;
                    }
                }

                current = reflection.GetPropertyValue(current, segment);
                if (current is DBNull)
                {
                    current = null;
                }
            }

            return current;
        }

        public override IEnumerable GetCollection(object source, string collectionPath)
        {
            var value = GetPropertyValue(source, collectionPath);
            if (value == null)
            {
                return null;
            }

            if (value is string || !(value is IEnumerable enumerable))
            {
                throw new InvalidOperationException($"The member '{collectionPath}' of {source?.GetType().FullName} is not a collection.");
            }

            return enumerable;
        }

        public override IEnumerable GetJoinedObjects(object source, string joinTypeName)
        {
            var currentSession = (source as PersistentBase)?.Session ?? session;
            if (currentSession == null)
            {
                return base.GetJoinedObjects(source, joinTypeName);
            }

            var name = StripUpCast(joinTypeName ?? string.Empty).Trim('<', '>');
            var classInfo = currentSession.Dictionary.Classes.OfType<XPClassInfo>().FirstOrDefault(c => c.FullName == name)
                ?? currentSession.Dictionary.Classes.OfType<XPClassInfo>().FirstOrDefault(c => c.ClassType.Name == name)
                ?? currentSession.Dictionary.QueryClassInfo(null, name);
            if (classInfo == null)
            {
                throw new InvalidOperationException($"The joined type '{joinTypeName}' is not a persistent class.");
            }

            return currentSession.QueryObjects(classInfo, null, null, 0, 0, false, false, true, null);
        }

        private static string StripUpCast(string segment)
        {
            segment = segment.Trim();
            if (segment.StartsWith("<", StringComparison.Ordinal))
            {
                var close = segment.IndexOf('>');
                if (close > 0 && close < segment.Length - 1)
                {
                    segment = segment.Substring(close + 1);
                }
            }

            return segment;
        }
    }
}
