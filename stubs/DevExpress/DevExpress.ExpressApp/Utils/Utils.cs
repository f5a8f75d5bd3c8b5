// Stands in for DevExpress.ExpressApp.Utils (Guard, CaptionHelper, LightDictionary's duplicate key exception,
// SettingsStorage), written from this project's callers. Captions are not localized: a member's caption is its
// display name or its name split at the capitals; a localized text is its default text.
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp.Utils
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string argumentName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }

    public static partial class CaptionHelper
    {
        public static string GetMemberCaption(IMemberInfo memberInfo)
        {
            if (memberInfo == null)
            {
                return null;
            }

            var displayName = memberInfo.FindAttribute<DisplayNameAttribute>()?.DisplayName;
            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            var name = memberInfo.Name ?? string.Empty;
            return string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + c : c.ToString()));
        }

        /// <summary>The caption of the class of the full type name: its model caption, else its name spaced out.</summary>
        public static string GetClassCaption(string classFullName)
        {
            var typeInfo = XafTypesInfo.Instance.FindTypeInfo(classFullName);
            var name = typeInfo?.Name ?? classFullName?.Substring(classFullName.LastIndexOf('.') + 1) ?? string.Empty;
            return typeInfo?.FindAttribute<DisplayNameAttribute>()?.DisplayName
                ?? string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + c : c.ToString()));
        }

        /// <summary>The text of the group and name in the current language: the default text.</summary>
        public static string GetLocalizedText(string groupPath, string itemName, string defaultText) => defaultText;
    }

    /// <summary>A dictionary of few entries; the stand-in gives only its exception for a key added twice.</summary>
    public class LightDictionary<TKey, TValue>
    {
        public class DuplicatedKeyException : Exception
        {
            public DuplicatedKeyException(TKey key, TValue existingValue, TValue newValue)
                : base($"The key '{key}' is already present (with the value '{existingValue}'); the value '{newValue}' cannot be added.")
            {
                Key = key;
            }

            public TKey Key { get; }
        }
    }

    /// <summary>Keeps the options of the application (the last user name, say) by path and name.</summary>
    public abstract class SettingsStorage
    {
        public abstract string LoadOption(string optionPath, string optionName);

        public abstract void SaveOption(string optionPath, string optionName, string optionValue);

        /// <summary>The option as a number; the default when it is missing or not a number.</summary>
        public int LoadIntOption(string optionPath, string optionName, int defaultValue) => int.TryParse(LoadOption(optionPath, optionName), out var v) ? v : defaultValue;
    }
}
