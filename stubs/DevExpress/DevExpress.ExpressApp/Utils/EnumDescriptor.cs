// Stands in for DevExpress.ExpressApp.Utils.EnumDescriptor, written from this project's callers: the values of an enum
// type and their captions (a value's DisplayName, Description or XafDisplayName-style attribute, else its name spaced out).
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DevExpress.ExpressApp.Utils
{
    public class EnumDescriptor
    {
        public EnumDescriptor(Type enumType)
        {
            EnumType = Nullable.GetUnderlyingType(enumType) ?? enumType;
        }

        public Type EnumType { get; }

        public Array Values => Enum.GetValues(EnumType);

        public string GetCaption(object value)
        {
            if (value == null)
                return string.Empty;
            var name = Enum.GetName(EnumType, value);
            if (name == null)
                return value.ToString();
            var field = EnumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            foreach (var attribute in field.GetCustomAttributes(true))
            {
                var text = attribute switch
                {
                    DisplayNameAttribute a => a.DisplayName,
                    DescriptionAttribute a => a.Description,
                    _ => attribute.GetType().GetProperty("DisplayName")?.GetValue(attribute) as string,
                };
                if (!string.IsNullOrEmpty(text))
                    return text;
            }
            return string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + c : c.ToString()));
        }
    }
}
