// Stands in for DevExpress.Persistent.Base.ObjectFormatter (a format whose {Member} placeholders are filled from an
// object), written from this project's callers.
using System.Text.RegularExpressions;
using DevExpress.ExpressApp;

namespace DevExpress.Persistent.Base
{
    public static class ObjectFormatter
    {
        private static readonly Regex Placeholder = new Regex(@"\{(?<member>[^{}:]+)(:(?<format>[^{}]*))?\}");

        /// <summary>
        /// The format with each {Member} or {Member.Path:format} placeholder replaced by the member's value of the object
        /// (its display text; empty when the member is missing or null).
        /// </summary>
        public static string Format(string format, object obj)
        {
            if (string.IsNullOrEmpty(format) || obj == null)
            {
                return format;
            }

            var typeInfo = XafTypesInfo.Instance.FindTypeInfo(obj.GetType());
            return Placeholder.Replace(format, match =>
            {
                var member = typeInfo?.FindMember(match.Groups["member"].Value.Trim());
                var value = member?.GetValue(obj);
                if (value == null)
                {
                    return string.Empty;
                }

                var memberFormat = match.Groups["format"].Value;
                return string.IsNullOrEmpty(memberFormat) ? ReflectionHelper.GetObjectDisplayText(value) : string.Format("{0:" + memberFormat + "}", value);
            });
        }
    }
}
