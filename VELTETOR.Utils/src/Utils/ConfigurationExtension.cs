using System;
using System.Globalization;
using System.Linq;
using System.Text;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Converters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;


namespace VELTETOR.Utils
{
    /// <summary>
    /// Extension class for <see cref="IConfiguration"/> and <see cref="IConfigurationSection"/> types.
    /// </summary>
    public static class ConfigurationExtension
    {
        /// <summary>
        /// Gives application's app settings' section opf <see cref="IConfiguration"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="throwExceptionIfNotFound">Throws <see cref="InvalidOperationException"/> </param>
        /// <returns></returns>
        public static IConfigurationSection GetAppSettings(this IConfiguration configuration, bool throwExceptionIfNotFound = true)
        {
            // GetRequiredSection throws InvalidOperationException when "appSettings" has neither a
            // value nor children. The configuration library matches keys case-insensitively.
            if (throwExceptionIfNotFound)
            {
                return configuration.GetRequiredSection("appSettings");
            }

            return configuration.GetSection("appSettings");
        }

        /// <summary>
        /// Sets base path of given <paramref name="builder"/> to application's application directory.
        /// </summary>
        /// <param name="builder"></param>
        public static void SetExecutingAssemblyAsBasePath(this IConfigurationBuilder builder)
        {
            // Relative file paths added to the builder afterwards resolve against this directory.
            string appDirectory = AppConfigManager.GetApplicationDirectory();
            builder.SetBasePath(appDirectory);
        }

        /// <summary>
        /// Adds given <paramref name="configuration"/> to <paramref name="services"/> as singleton.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="configuration"></param>
        public static void AddConfiguration(this IServiceCollection services, IConfiguration configuration)
        {
            // The service is registered as IConfiguration, the parameter's type, not the runtime
            // type of the instance.
            services.AddSingleton(configuration);
        }

        /// <summary>
        /// Gets getting a <see cref="string"/> and converting it to <see cref="bool"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public static bool GetBoolean(this IConfiguration configuration, string key, bool defaultValue)
        {
            // As with the other typed getters, a null configuration and a missing or blank value
            // both return defaultValue. A present but unparsable value is not swallowed.
            if (configuration == null)
            {
                return defaultValue;
            }

            return Get(configuration, key, defaultValue);
        }

        /// <summary>
        /// Gets getting a <see cref="string"/> and converting it to <see cref="DateTime"/> according to current culture settings.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public static DateTime GetDateTime(this IConfiguration configuration, string key, DateTime defaultValue)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            return Get(configuration, key, defaultValue);
        }

        /// <summary>
        /// Gets getting a <see cref="string"/> and converting it to <see cref="DateTime"/> according to given <paramref name="dateTimeFormatInConfigurationFile"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <param name="dateTimeFormatInConfigurationFile"></param>
        public static DateTime GetDateTime(this IConfiguration configuration, string key, DateTime defaultValue, string dateTimeFormatInConfigurationFile)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            var strValue = configuration[key];

            if (String.IsNullOrWhiteSpace(strValue))
            {
                return defaultValue;
            }

            // Parsed with the invariant culture and the exact format, so "yyyy-MM-dd" rejects a
            // value that also has a time part. Unlike the other getters, a failure here throws
            // InvalidOperationException.
            if (DateTime.TryParseExact(strValue, dateTimeFormatInConfigurationFile, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value))
            {
                return value;
            }

            throw new InvalidOperationException($"Failed to parse date time in configuration! Value: {strValue}");
        }

        /// <summary>
        /// Gets configuration value of given <paramref name="key"/>, and cast it to given <typeparamref name="T"/> type and returns it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue">Default value.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public static T GetEnum<T>(this IConfiguration configuration, string key, T defaultValue)
            where T : struct, Enum
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            // A missing key becomes an empty string. That fails TryParse and falls through to the
            // blank check below.
            string strValue = configuration.GetString(key, string.Empty);

            // Case-sensitive here, unlike TryGetEnum. Numeric text such as "5" parses even when no
            // member has that value.
            if (Enum.TryParse(strValue, out T value))
            {
                return value;
            }
            else if (string.IsNullOrWhiteSpace(strValue))
            {
                return defaultValue;
            }

            throw new InvalidOperationException($"Value '{strValue}' in the configuration is not valid for the enum of type '{typeof(T).FullName}'. Configuration key: {key}");
        }

        /// <summary>
        /// Gets configuration value of given <paramref name="key"/>, and cast it to given <typeparamref name="T"/> type and returns it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        public static bool TryGetEnum<T>(this IConfiguration configuration, string key, out T value)
            where T : struct, Enum
        {
            // A null configuration or a missing key yields false, with value set to default.
            // Parsing ignores case here.
            string? strValue = configuration?.GetString(key, string.Empty);

            if (strValue != null && Enum.TryParse(strValue, true, out T parsedValue))
            {
                value = parsedValue;
                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Gets getting a <see cref="string"/> and converting it to <see cref="int"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public static int GetInt32(this IConfiguration configuration, string key, int defaultValue)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            return Get(configuration, key, defaultValue);
        }

        /// <summary>
        /// Gets value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming <see cref="string"/> type.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        public static string GetString(this IConfiguration configuration, string key, string defaultValue)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            return Get(configuration, key, defaultValue);
        }

        public static string GetInterpolatedString(this IConfiguration configuration, string key, string defaultValue)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            var value = Get(configuration, key, defaultValue);

            // A null configuration returns defaultValue without interpolation. Otherwise
            // defaultValue is interpolated too when the key is missing or blank.
            value = VariableStringBuilder.GetInterpolatedConfigurationString(value);

            return value;
        }

        /// <summary>
        /// Gets value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming <see cref="string"/> type.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key">Key must be defined in the configuration.</param>
        public static string GetString(this IConfigurationSection configuration, string key)
        {
            ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));

            // The placeholder tells a missing key apart from a real value. A blank value also
            // comes back as the placeholder and is reported as missing, and so is a value that
            // literally equals the placeholder.
            string emptyValue = "__EmptyKey_AppConfig_Value_PlaceHolder__";
            var value = Get(configuration, key, emptyValue);

            if (value == emptyValue)
            {
                ThrowExceptionKeyWasNotFound(configuration, key);
            }

            return value;
        }

        /// <summary>
        /// Gets value of given <paramref name="key"/> in given <paramref name="configuration"/> converted to <see cref="int"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key">Key must be defined in the configuration.</param>
        /// <exception cref="FormatException"></exception>
        public static int GetInt32(this IConfigurationSection configuration, string key)
        {
            return GetValue<int>(GetString(configuration, key));
        }

        /// <summary>
        /// Gets value of given <paramref name="key"/> in given <paramref name="configuration"/> converted to <see cref="bool"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key">Key must be defined in the configuration.</param>
        /// <exception cref="FormatException"></exception>
        public static bool GetBoolean(this IConfigurationSection configuration, string key)
        {
            return GetValue<bool>(GetString(configuration, key));
        }

        private static void ThrowExceptionKeyWasNotFound(IConfigurationSection section, string key)
        {
            string message = null;

            // The root section has an empty Key, hence the separate wording.
            if (string.IsNullOrWhiteSpace(section.Key))
            {
                message = $"Root configuration does not have a '{key}' key!";
            }
            else
            {
                message = $"Configuration section '{section.Key}' does not have a '{key}' key!";
            }

            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// Gets string array instance with value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming
        /// that <see cref="string"/> at hand
        /// holds elements were separated by a comma (,).
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        public static string[] GetStringArray(
            this IConfiguration configuration,
            string key,
            string[] defaultValue)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            // Uses "," and trims each item, so " a, b ,c" becomes ["a", "b", "c"].
            return GetStringArray(
                configuration,
                key,
                defaultValue,
                VELTETOR.Utils.CollectionUtils.DEFAULT_MERGE_SEPARATOR);
        }

        /// <summary>
        /// Gets string array instance with value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming
        /// that <see cref="string"/> at hand
        /// holds elements were separated by <paramref name="separators"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <param name="separators"></param>
        public static string[] GetStringArray(
            this IConfiguration configuration,
            string key,
            string[] defaultValue,
            char[] separators)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            return GetStringArray(
                configuration,
                key,
                defaultValue,
                separators,
                true);
        }

        /// <summary>
        /// Gets string array instance with value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming
        /// that <see cref="string"/> at hand
        /// holds elements were separated by <paramref name="separator"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <param name="separator"></param>
        public static string[] GetStringArray(
            this IConfiguration configuration,
            string key,
            string[] defaultValue,
            string separator)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            return GetStringArray(
                configuration,
                key,
                defaultValue,
                separator,
                true);
        }

        /// <summary>
        /// Gets string array instance with value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming
        /// that <see cref="string"/> at hand
        /// holds elements were separated by <paramref name="separator"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <param name="separator"></param>
        /// <param name="trimEachItem"></param>
        public static string[] GetStringArray(
            this IConfiguration configuration,
            string key,
            string[] defaultValue,
            string separator,
            bool trimEachItem)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            // Each character of separator splits on its own, so ";," splits on either character,
            // not on the two-character sequence.
            return GetStringArray(
                configuration,
                key,
                defaultValue,
                separator.ToCharArray(),
                trimEachItem);
        }

        /// <summary>
        /// Gets string array instance with value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming
        /// that <see cref="string"/> at hand
        /// holds elements were separated by <paramref name="separators"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <param name="separators"></param>
        /// <param name="trimEachItem"></param>
        public static string[] GetStringArray(
            this IConfiguration configuration,
            string key,
            string[] defaultValue,
            char[] separators,
            bool trimEachItem)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            string strValue = configuration[key];

            if (String.IsNullOrWhiteSpace(strValue))
            {
                return defaultValue;
            }

            // Empty items are kept, so "a,,b" becomes ["a", "", "b"].
            var values = strValue.Split(separators);

            if (trimEachItem)
            {
                return values.Select(x => x.Trim()).ToArray();
            }

            return values;
        }

        /// <summary>
        /// Gets <see cref="string"/> value of given <paramref name="key"/> in <paramref name="configuration"/> and
        /// converts it to the <see cref="Type"/> of <typeparamref name="T"/>.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <exception cref="FormatException"></exception>
        public static T? Get<T>(this IConfiguration configuration, string key, T? defaultValue)
        {
            if (configuration == null)
            {
                return defaultValue;
            }

            var strValue = configuration[key];

            // Whitespace-only values count as missing and return defaultValue.
            if (string.IsNullOrWhiteSpace(strValue))
            {
                return defaultValue!;
            }

            return GetValue<T>(strValue);
        }

        /// <summary>
        /// Gets the value in custom format.
        /// </summary>
        private static T GetValue<T>(string value)
        {
            // For decimal configurations which is used in PCs with different decimal separator.
            if (TypeUtils.IsNumericType(typeof(T)))
            {
                value = StringUtils.CorrectNumberDecimalSeparator(value);
            }

            return DefaultConverter.ConvertToTypeFromNotNull<T>(value);
        }

        /// <summary>
        /// Sets value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming <see cref="DateTime"/> type.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="dateTimeFormat">Format of given <paramref name="value"/> to be saved in configuration.</param>
        public static void SetDateTime(this IConfiguration configuration, string key, DateTime value,
                                       string dateTimeFormat)
        {
            ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));

            // Formatted with the invariant culture, matching the format-based GetDateTime, which
            // parses with the invariant culture.
            var strValue = value.ToString(dateTimeFormat, CultureInfo.InvariantCulture);
            configuration.Set(key, strValue);
        }

        /// <summary>
        /// Sets value of given <paramref name="key"/> in given <paramref name="configuration"/> assuming <paramref name="value"/> is
        /// any type.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void Set<T>(this IConfiguration configuration, string key, T value)
        {
            ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));
            // Null is stored as an empty string, which the getters then treat as missing and
            // answer with their default.
            var strValue = value?.ToString() ?? String.Empty;
            // A key containing ':' addresses a nested section path.
            configuration.GetSection(key).Value = strValue;
        }
    }
}
