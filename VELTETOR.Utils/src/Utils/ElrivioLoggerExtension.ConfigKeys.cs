namespace VELTETOR.Utils;

public static partial class ElrivioLoggerExtension
{
    /// <summary>
    /// Names of the configuration sections read by <see cref="LoadFromAppSettings"/>, used in its error messages.
    /// </summary>
    private const string ElrivioLoggerConfigSectionName = "ElrivioLogger";
    private const string ElrivioLoggerSinkConfigSectionName = "Sinks";
    private const string ElrivioLoggerModuleConfigSectionName = "Modules";
}
