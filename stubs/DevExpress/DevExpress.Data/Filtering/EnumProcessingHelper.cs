// Stands in for DevExpress.Data.Filtering.EnumProcessingHelper (enum types registered by name, so that criteria text
// carries their values as ##Enum#Name,Value# and reads them back as enum values), written from this project's callers.
using System;
using System.Collections.Concurrent;

namespace DevExpress.Data.Filtering
{
    public static class EnumProcessingHelper
    {
        private const string Tag = "Enum";
        private static readonly ConcurrentDictionary<string, Type> typesByName = new ConcurrentDictionary<string, Type>();
        private static readonly ConcurrentDictionary<Type, string> namesByType = new ConcurrentDictionary<Type, string>();
        private static readonly object sync = new object();
        private static bool subscribed;

        /// <summary>Registers the enum type under the name (a later registration of the name replaces the type).</summary>
        public static void RegisterEnum(Type enumType, string name)
        {
            if (enumType == null || !enumType.IsEnum)
            {
                throw new ArgumentException("An enum type is expected.", nameof(enumType));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The name of the enum is empty.", nameof(name));
            }

            typesByName[name] = enumType;
            namesByType[enumType] = name;
            lock (sync)
            {
                if (!subscribed)
                {
                    CriteriaOperator.UserValueParse += OnUserValueParse;
                    CriteriaOperator.UserValueToString += OnUserValueToString;
                    subscribed = true;
                }
            }
        }

        private static void OnUserValueParse(object sender, UserValueProcessingEventArgs e)
        {
            if (e.Handled || e.Tag != Tag || string.IsNullOrEmpty(e.Data))
            {
                return;
            }

            var comma = e.Data.IndexOf(',');
            if (comma > 0 && typesByName.TryGetValue(e.Data.Substring(0, comma), out var type))
            {
                e.Value = Enum.Parse(type, e.Data.Substring(comma + 1).Trim());
                e.Handled = true;
            }
        }

        private static void OnUserValueToString(object sender, UserValueProcessingEventArgs e)
        {
            if (!e.Handled && e.Value is Enum value && namesByType.TryGetValue(value.GetType(), out var name))
            {
                e.Tag = Tag;
                e.Data = name + "," + value;
                e.Handled = true;
            }
        }
    }
}
