// Stands in for DevExpress.Persistent.Base.BusinessClassTypeConverter<T>, written from this project's callers: converts
// a Type property of a module to and from the full name of a loaded class that implements or derives from T.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace DevExpress.Persistent.Base
{
    public class BusinessClassTypeConverter<T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is not string name)
                return base.ConvertFrom(context, culture, value);
            if (string.IsNullOrWhiteSpace(name))
                return null;
            var type = Type.GetType(name, false) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
            return type != null && typeof(T).IsAssignableFrom(type) ? type : throw new ArgumentException($"'{name}' is not a class that implements {typeof(T).FullName}.");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) ? (value as Type)?.FullName ?? string.Empty : base.ConvertTo(context, culture, value, destinationType);
    }
}
