/*
 * Expands %name% placeholders in strings. GetString does the scanning and hands each name to a
 * callback. GetInterpolatedConfigurationString supplies a callback that resolves a few built-in
 * system names and otherwise walks a dotted path through the application configuration. If the
 * value it finds also contains '%', that value is expanded again. The application directory is
 * computed once and kept in a static field.
 */
using System.Text;
using Microsoft.Extensions.Configuration;

namespace VELTETOR.Utils.Configuration;

public static class VariableStringBuilder
{
    /// <summary>
    /// Filled on the first call to GetFullDirectoryPath and reused after that.
    /// </summary>
    private static string? _fullDirectoryPath;

    internal static string GetFullDirectoryPath()
    {
        if (_fullDirectoryPath is not null)
        {
            return _fullDirectoryPath;
        }

        _fullDirectoryPath = StringUtils.TrimEnd(AppContext.BaseDirectory, "\\");

        return _fullDirectoryPath;
    }

    public static string? GetInterpolatedConfigurationString(string? source)
    {
        return GetString(source, (variable) =>
        {
            if (variable == null) return null;

            if (variable == "system|LocalAppData")
            {
                return AppConfigManager.GetLocalAppDataPath();
            }

            if (variable == "system|ApplicationName")
            {
                return AppConfigManager.GetApplicationName();
            }

            if (variable == "system|ApplicationDir")
            {
                return GetFullDirectoryPath();
            }

            if (variable == "system|ApplicationDirName")
            {
                return new DirectoryInfo(GetFullDirectoryPath()).Name;
            }

            // A dotted path is walked one section at a time, e.g. Logging.Path reads the section
            // Logging and then its child Path; a missing segment throws.
            string[] splittedConfigurationPath = variable.Split('.');
            IConfigurationSection configurationSection = null!;

            for (int i = 0; i < splittedConfigurationPath.Length; i++)
            {
                string value = splittedConfigurationPath[i];
                if (configurationSection is null)
                {
                    configurationSection = AppConfigManager.FindConfigurationSection(value);
                }
                else
                {
                    configurationSection = configurationSection.GetSection(value);
                }

                if (configurationSection is null || !configurationSection.Exists())
                {
                    throw new InvalidOperationException($"Configuration path '{variable}' was not found in the appsettings!");
                }
            }

            // A found value that holds '%' is expanded again, so a setting may refer to another
            // setting or to a system name.
            if (configurationSection is not null && configurationSection.Value is not null && configurationSection.Value.Contains('%'))
            {
                return GetInterpolatedConfigurationString(configurationSection.Value);
            }

            return configurationSection?.Value;
        });
    }

    /// <summary>
    /// Replaces all variables in source string with value given by replaceFunc.
    /// Note: Variables must start and end with '%' symbol! Example: %LocalAppData%
    /// </summary>
    /// <param name="source"></param>
    /// <param name="replaceFunc"></param>
    /// <returns></returns>
    public static string GetString(string? source, Func<string, string?> replaceFunc)
    {
        // A null source comes back as null.
        if (source is null) return source!;
        if (!source.Contains('%')) return source;

        var stringBuilder = new StringBuilder();
        StringBuilder variableBuilder = null!;

        foreach (var character in source)
        {
            if (character == '%')
            {
                // An opening '%' starts collecting a name and the next '%' closes it, so '%%'
                // passes an empty name to replaceFunc.
                if (variableBuilder is null)
                {
                    variableBuilder = new();
                    continue;
                }

                string variable = variableBuilder.ToString();
                variable = replaceFunc(variable);
                // A null result appends nothing. Text after an unmatched final '%' is never
                // appended, e.g. 'a%b' gives 'a'.
                stringBuilder.Append(variable);
                variableBuilder = null!;
                continue;
            }

            if (variableBuilder is null)
            {
                stringBuilder.Append(character);
            }
            else
            {
                variableBuilder.Append(character);
            }
        }

        return stringBuilder.ToString();
    }
}
