/*
 * Abstract command that recreates the database and loads initial data through the builder returned
 * by GetDataBuilder, without logging in the system user. Language and regional format come from
 * the options; when they are absent, the global values in XpoCache.Localization are used.
 * ExecuteAsync first copies StartupConfigurationComplete onto the builder, then recreates the
 * database in the chosen Mode, and then imports initial data. The sysadmin user is created during
 * that import unless nsa is given.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System.Globalization;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Database;

public abstract class BaseRecreateDatabaseCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Recreates database with initial data.";
    public string Language { get; set; }
    public ElrivioRegionalFormat? RegionalFormat { get; set; }
    /// <summary>
    /// When m is not given, Mode keeps the enum's default value.
    /// </summary>
    public RecreateDatabaseMode Mode { get; set; }
    public bool NoSysAdmin { get; set; }
    public bool StartupConfigurationComplete { get; set; }

    #endregion Public Properties

    #region Public Constructors

    public BaseRecreateDatabaseCommand()
    {
        // Overrides the true set by the DataLayerCommand constructor, which has already run.
        LoginSystemUserBeforeExecution = false;

        AddOption<RecreateDatabaseMode>("m|Mode", "Recraete database mode (DropDatabase, DropSchema)", x => Mode = x);
        AddOption("l|Language", "Language of the application", x => Language = x);
        AddOption<ElrivioRegionalFormat>("rf|RegionalFormat", "Region of the application (numbers and date times formatting)", x => RegionalFormat = x);
        AddFlag("nsa|NoSysAdmin", "Will not create the sysadmin user", nameof(NoSysAdmin));
        AddFlag("sc|StartupConfigurationComplete", "Startup configuration will be marked as executed", nameof(StartupConfigurationComplete));
    }

    #endregion Public Constructors

    #region Protected Abstract Methods

    protected abstract DatabaseBuilder.Impl.ElrivioDataBuilder GetDataBuilder();

    #endregion Protected Abstract Methods

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = GetDataBuilder();
        ElrivioInvalidOperationException.ThrowIfNull(dataBuilder);

        // When no rf option was given, the global format is written back into the RegionalFormat
        // property itself, so RegionalFormat.Value can be read safely further down.
        ElrivioRegionalFormat regionalFormat = RegionalFormat ?? (RegionalFormat = XpoCache.Localization.GlobalRegionalFormat).Value;
        ElrivioLanguage language = default;

        // An empty or whitespace-only Language falls back to the global language. Otherwise a
        // culture name such as "de-DE" goes through CultureInfo.GetCultureInfo, which throws
        // CultureNotFoundException for a name it does not know.
        if (string.IsNullOrWhiteSpace(Language))
        {
            language = XpoCache.Localization.GlobalLanguage;
        }
        else
        {
            language = CultureInfo.GetCultureInfo(Language).ToElrivioLanguage();
        }
        dataBuilder.StartupConfigurationComplete = StartupConfigurationComplete;
        dataBuilder.RecreateDatabase(Mode);
        // The negation makes creating the sysadmin user the default; only the nsa flag turns it
        // off.
        dataBuilder.ImportInitialData(language, RegionalFormat.Value, !NoSysAdmin);

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
