/*
 * Reads a file sink's settings from a configuration section and returns a FileLogSink, or null
 * when the section is disabled. Path is required and is checked both before and after
 * VariableStringBuilder interpolation. MaxFileSize is a number with a KB, MB or B suffix in
 * decimal units and defaults to 10000 bytes when absent; malformed values throw
 * InvalidOperationException naming the section and key.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Utils.File
{
    public class FileLogSinkFactory : ElrivioLogSinkFactory
    {
        public override string AppConfigKey => "FileLogSinkFactory";
        public const string DEFAULT_CONFIG_KEY = "FileSink";

        public const string APPLICATION_NAME_KEY = "ApplicationName";

        public override ILogSink? CreateSink(IConfigurationSection section)
        {
            if (IsEnabled(section))
            {
                var level = ReadLevelFromAppConfig(section, "Level");

                //−−− − parsing path
                var path = section.GetString("Path");

                // A missing or blank Path fails at creation rather than yielding a sink with
                // nowhere to write.
                if (string.IsNullOrWhiteSpace(path))
                    throw new InvalidOperationException($"Key 'Path' was not found in the '{section.Key}' configuration section");

                path = VariableStringBuilder.GetInterpolatedConfigurationString(path);

                if (string.IsNullOrWhiteSpace(path))
                    throw new InvalidOperationException($"Key 'Path' has invalid value '{path}'");

                // A MaxRollingFiles of zero or less later makes rollover empty the live file
                // instead of keeping numbered copies.
                var rollingFilesCount = section.GetInt32("MaxRollingFiles");

                var maxFileSizeString = section.GetString("MaxFileSize");

                // An absent ExclusiveLock means true, which selects the exclusive logger.
                var exclusiveLock = section.GetBoolean("ExclusiveLock", true);

                long maxFileSize = 10000; //10 KB


                //−−− − parsing max file size
                if (!string.IsNullOrWhiteSpace(maxFileSizeString))
                {
                    // KB and MB are tested before the bare B because both also end in 'B';
                    // matching is case-sensitive, so '5kb' reaches the final throw.
                    if (maxFileSizeString.EndsWith("KB"))
                    {
                        var sizeStr = maxFileSizeString.TrimEnd("KB").TrimToNull()!;
                        if (string.IsNullOrWhiteSpace(sizeStr) || !long.TryParse(sizeStr, out long size))
                            throw new InvalidOperationException($"Value '{maxFileSizeString}' was not recognized as a valid file size! Configuration Section: {section.Key}, Key: MaxFileSize");
                        // Decimal multiplier: '5KB' gives 5000 bytes.
                        maxFileSize = size * 1000;
                    }
                    else if (maxFileSizeString.EndsWith("MB"))
                    {
                        var sizeStr = maxFileSizeString.TrimEnd("MB").TrimToNull()!;
                        if (string.IsNullOrWhiteSpace(sizeStr) || !long.TryParse(sizeStr, out long size))
                            throw new InvalidOperationException($"Value '{maxFileSizeString}' was not recognized as a valid file size! Configuration Section: {section.Key}, Key: MaxFileSize");
                        // '2MB' gives 2000000 bytes.
                        maxFileSize = size * 1000000;
                    }
                    else if (maxFileSizeString.EndsWith('B'))
                    {
                        var sizeStr = maxFileSizeString.TrimEnd("B").TrimToNull()!;
                        if (string.IsNullOrWhiteSpace(sizeStr) || !long.TryParse(sizeStr, out long size))
                            throw new InvalidOperationException($"Value '{maxFileSizeString}' was not recognized as a valid file size! Configuration Section: {section.Key}, Key: MaxFileSize");
                        maxFileSize = size;
                    }
                    else
                    {
                        // A value without a unit, such as '1024', is rejected rather than read as
                        // bytes.
                        throw new InvalidOperationException($"Value '{maxFileSizeString}' was not recognized as a valid file size! Configuration Section: {section.Key}, Key: MaxFileSize");
                    }
                }

                var isReporterSource = section.GetBoolean("ExceptionReporterSource");

                return new FileLogSink(new FileLoggerOptions(level, path, rollingFilesCount, maxFileSize, isReporterSource, exclusiveLock));
            }

            return null;
        }
    }
}
