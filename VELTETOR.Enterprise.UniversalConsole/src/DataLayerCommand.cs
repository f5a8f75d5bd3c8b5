/*
 * Base class for console commands that need the data layer. It forces data layer initialization
 * and exposes the unit-of-work factory stored in the static ConsoleDataLayer. By default its
 * BeforeExecuteAsync hook logs in the system user. Derived commands switch that login off by
 * setting LoginSystemUserBeforeExecution to false in their own constructors, and the ldu or ls
 * option can set it again from the command line. ConvertParameterToSystemObjectMode turns a
 * one-letter option value into an import mode.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.UniversalConsole;
using VELTETOR.Utils;
using System.ComponentModel;

namespace VELTETOR.Enterprise.UniversalConsole.Commands;

public abstract class DataLayerCommand : ConsoleCommand
{
    /// <summary>
    /// The attribute is only metadata and assigns nothing; the constructor sets the real starting
    /// value.
    /// </summary>
    [DefaultValue(true)]
    public bool LoginSystemUserBeforeExecution { get; protected set; }

    [DefaultValue(true)]
    public override bool RequiresDataLayerInitialization => true;
    /// <summary>
    /// Reads the static factory that ElrivioConsoleDataLayerInitializer.InitDataLayerAsync stores;
    /// it is null until that method has run.
    /// </summary>
    public IUnitOfWorkFactory UnitOfWorkFactory => ConsoleDataLayer.UnitOfWorkFactory;

    protected DataLayerCommand()
    {
        // This runs before any derived constructor, so a subclass that writes false afterwards
        // wins over this default.
        LoginSystemUserBeforeExecution = true;

        // Both option names write the same property, so ldu and ls are aliases of each other.
        AddOption<bool>("ldu|LoginDatabaseUpdater", "Login system user", x => LoginSystemUserBeforeExecution = x);
        AddOption<bool>("ls|LoginSystem", "Login system user", x => LoginSystemUserBeforeExecution = x);

        // Assigns the static ValueManagerType, so the setting is shared by the whole process and
        // is written again each time a data layer command is constructed.
        DevExpress.Persistent.Base.ValueManager.ValueManagerType = typeof(DevExpress.Persistent.Base.SimpleValueManager<>).GetGenericTypeDefinition();
    }

    protected override Task BeforeExecuteAsync(CancellationToken cancellationToken = default)
    {
        if (LoginSystemUserBeforeExecution)
        {
            LoginSystemUser();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Public, so a command that turned off the automatic login can call it itself; the
    /// confirmation is written only after the factory call returns.
    /// </summary>
    public void LoginSystemUser()
    {
        UnitOfWorkFactory.LoginSystemUser(DifferentUserLoggedAction.DoNothing);
        Application.WriteInfoLine("System user was successfully logged in.");
    }

    /// <summary>
    /// The match is case-sensitive after TrimToNull: "a" gives ALL, "s" gives SYSTEM_OBJECTS and
    /// "u" gives USER_OBJECTS. An empty or whitespace-only value returns defaultValue. Any other
    /// value, "A" included, throws with a message listing the allowed letters.
    /// </summary>
    protected DatabaseBuilder.Impl.DataImport.Parameters.SystemObjectImportMode ConvertParameterToSystemObjectMode(string parameterValue, DatabaseBuilder.Impl.DataImport.Parameters.SystemObjectImportMode defaultValue = DatabaseBuilder.Impl.DataImport.Parameters.SystemObjectImportMode.SYSTEM_OBJECTS)
    {
        string? value = parameterValue.TrimToNull();

        if (value == null)
        {
            return defaultValue;
        }

        return value switch
        {
            "a" => DatabaseBuilder.Impl.DataImport.Parameters.SystemObjectImportMode.ALL,
            "s" => DatabaseBuilder.Impl.DataImport.Parameters.SystemObjectImportMode.SYSTEM_OBJECTS,
            "u" => DatabaseBuilder.Impl.DataImport.Parameters.SystemObjectImportMode.USER_OBJECTS,
            _ => throw new InvalidOperationException($"SystemObjectMode parameter value was not recognized! Allowed values:{Environment.NewLine}'a' - All objects{Environment.NewLine}'s' - System objects{Environment.NewLine}'u' - User objects{Environment.NewLine}Current parameter value: '{value}'"),
        };
    }

}
