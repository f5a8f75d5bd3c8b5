/*
 * Base class for console commands, holding each command's option set, exit-code table, logger and
 * the application it belongs to. The public constructor registers five built-in switches, each
 * wired through an executor to a property of the command, and lets subclasses add their own exit
 * codes. InitCommand attaches the owning application and renames the command through its naming
 * policy. CheckRequiredArguments validates the parsed option values and throws a ConsoleException
 * with a readable report when they are incomplete. ExecuteCommandAsync then runs the fixed
 * pipeline of connection-string switch, data-layer setup, optional header, hooks, timing, footer
 * and waits, and turns any exception into an exit code through the application.
 */
using VELTETOR.UniversalConsole.Exceptions;
using VELTETOR.UniversalConsole.Options;
using VELTETOR.UniversalConsole.Reflection.Options;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;


namespace VELTETOR.UniversalConsole;

/// <summary>
/// Represents the base class for all commands in a console application.
/// </summary>
public abstract class ConsoleCommand
{
    /// <summary>
    /// Represents the magic number for a successful exit of a process.
    /// </summary>
    public const int SUCCESSFULL_EXIT_CODE = 0;

    /// <summary>
    /// Shared placeholder built through the protected constructor, so it has an empty name and
    /// description, no built-in options and no custom exit codes.
    /// </summary>
    internal static ConsoleCommand Empty { get; } = new EmptyCommand();

    #region Exit codes

    /// <summary>
    /// Fixed exit codes; custom codes from RegisterCustomExitCode must be at least
    /// MIN_CUSTOM_EXIT_CODE, which keeps them clear of the built-in table below.
    /// </summary>
    public const int EC_UNKNOWN_EXCEPTION_OCCURRED = 999;
    public const int EC_EXIT_CODE_OPTION_ONLY      = 995;
    public const int MIN_CUSTOM_EXIT_CODE          = 1000;

    /// <summary>
    /// Provides access to dictionary of exit codes with their descriptions.
    /// </summary>
    private SortedDictionary<int, string> ExitCodes { get; } = new SortedDictionary<int, string>
    {
        {  1,                                           "Super chyba." },
        {  EC_EXIT_CODE_OPTION_ONLY,                    "Option ec (exit-codes) can not be combined with other options or parameters." },
        {  996 ,                                        "Custom exit code is already registered." },
        {  997 ,                                        "Custom exit code is already registered." },
        {  998 ,                                        $"Custom exit code must be greater or equal than {MIN_CUSTOM_EXIT_CODE}." },
        {  EC_UNKNOWN_EXCEPTION_OCCURRED,                           "Unknown exception occurred." }
    };

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ConsoleCommand"/> class.
    /// </summary>
    public ConsoleCommand()
    {
        // The option set must exist before any AddFlag or AddOption call below, since each of them
        // adds to it.
        OptionSet  = OptionSet.Create(this);
        // Provisional name taken from the type name; InitCommand replaces it with the value from
        // the application's naming policy.
        Name       = GetType().Name.TrimEnd("Command");
        Logger     = ElrivioLogger.Get(this);

        // Virtual call made from the base constructor, so an override runs before the derived
        // class's constructor body. The ExitCodes initializer has already run at this point, so
        // overrides can add to the table.
        RegisterCustomExitCodes();

        // Setting PrintAvailableExitCodes makes CheckRequiredArgumentsInternal reject other option
        // values and makes ExecuteCommandAsync return success without running the command.
        AddFlag("ec|exit-codes", "Prints available exit codes.", () => PrintAvailableExitCodes = true);

        AddFlag("woe|WaitOnEnd", "Wait on user interaction after command was executed", () => WaitOnEnd = true);
        AddFlag("wos|WaitOnStart", "Wait on user interaction before command execution", () => WaitOnStart = true);
        AddFlag("sed|ShowExecutionDetails",
            "When provided, command includes detailed information before (header) and after (footer) command specific output.",
            () => ShowExecutionDetails = true);
        // A non-blank value here is applied by BeforeDataLayerInitializationAsync before any
        // data-layer setup.
        AddOption<string>("csn|ConnectionStringName", "Change default main connection string name", x => ConnectionStringName = x);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConsoleCommand"/> class.
    /// </summary>
    /// <param name="c">boolean</param>
    protected ConsoleCommand(bool c)
    {
        // Used only by EmptyCommand: it registers no built-in flags and does not call
        // RegisterCustomExitCodes.
        OptionSet  = OptionSet.Create(this);
        Name       = "empty";
        Logger     = ElrivioLogger.Get(this);
    }


    #endregion

    /// <summary>
    /// Starts as an empty application so members that write output or build exceptions have an
    /// instance to use before InitCommand runs.
    /// </summary>
    public ConsoleApplication Application { get; private set; } = ConsoleApplication.CreateEmpty();


    internal void InitCommand(ConsoleApplication application)
    {
        Application = application;
        // The naming policy's name overrides the one derived in the constructor; Initialized runs
        // afterwards, so overrides can read both Application and the final Name.
        Name        = application.NamingPolicy.GetCommandName(GetType());

        Initialized();
    }

    /// <summary>
    /// Called after the <see cref="ConsoleCommand"/> is initialized.
    /// </summary>
    protected virtual void Initialized()
    {
    }

    /// <summary>
    /// Gets the parameter name.
    /// </summary>
    /// <value>
    /// The parameter name.
    /// </value>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the command description.
    /// </summary>
    public abstract string Description { get; }

    /// <summary>
    /// Provides exit code to description map.
    /// </summary>
    /// <remarks>
    /// Override this method to register exit codes. Use <see cref="RegisterCustomExitCode"/> method to
    /// add new exit code.
    ///
    /// Note:
    /// Majority of the exit codes is taken - override <see cref="RegisterCustomExitCodes"/> method to
    /// register your own.
    /// </remarks>
    protected virtual void RegisterCustomExitCodes()
    {
    }

    /// <summary>
    /// Gets a value indicating whether execution details should be shown.
    /// </summary>
    /// <value>
    ///   <c>true</c> if the execution details should be shown; otherwise, <c>false</c>.
    /// </value>
    public bool                                    ShowExecutionDetails { get; private set; }
    public bool                                    WaitOnStart          { get; private set; }
    public bool                                    WaitOnEnd            { get; private set; }
    /// <summary>
    /// Unlike the other switches this one has a public setter, so code outside the class can set it
    /// as well as the ec flag.
    /// </summary>
    public bool                                    PrintAvailableExitCodes { get; set; }
    internal OptionSet OptionSet { get; }
    /// <summary>
    /// Defaults to RequiresDataLayerInitialization, which is false in this class, so the header
    /// shows the connection string only when a subclass opts in.
    /// </summary>
    public virtual bool UsesConnectionString => RequiresDataLayerInitialization;
    public string? ConnectionStringName { get; set; }

    protected ILogger Logger { get; set; }

    #region Add

    public ConsoleOption AddOption(string parameter, string description, Action<string> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        return AddOptionInternal(parameter, description, action, false);
    }

    public ConsoleOption AddOption<T>(string parameter, string description, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        return AddOptionInternal(parameter, description, action, false);
    }


    /// <summary>
    /// Flags take no value; the executor wraps a parameterless callback.
    /// </summary>
    public ConsoleOption AddFlag(string parameter, string description, Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        // The executor is created first because OptionSet.Add needs it, and the returned option is
        // then stored back on the executor so it can reach its own option; the same two-step link
        // is used by every Add method here.
        var executor = new FlagOptionExecutor(action);
        var option = OptionSet.Add(parameter, description, executor, false);
        executor.Option = option;
        return option;
    }

    public ConsoleOption AddRequiredOption(string parameter, string description, Action<string> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        return AddOptionInternal(parameter, description, action, true);
    }

    public ConsoleOption AddRequiredOption<T>(string parameter, string description, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        return AddOptionInternal(parameter, description, action, true);
    }

    /// <summary>
    /// Shared by the string and generic overloads; the string overloads bind T to string, so both
    /// end in a GenericOptionExecutor.
    /// </summary>
    private ConsoleOption AddOptionInternal<T>(string parameter, string description, Action<T> action, bool isRequred)
    {
        var executor = new GenericOptionExecutor<T>(action);
        var option = OptionSet.Add(parameter, description, executor, isRequred);
        executor.Option = option;
        return option;
    }



    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public ConsoleOption AddFlag(string parameter, string description, string propertyName)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            throw new ArgumentException($"Argument '{nameof(propertyName)}' cannot be null!");
        }

        // Only public instance properties are found; a missing or non-public property raises
        // InvalidOperationException when the flag is registered.
        var property = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
        if (property == null)
        {
            throw new InvalidOperationException($"The type '{GetType().FullName}' doesn't have the property '{propertyName}'.");
        }

        var executor = new ReflectionFlagOptionExecutor(property);
        var option = OptionSet.Add(parameter, description, executor, false);
        executor.Option = option;
        return option;
    }
    
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public ConsoleOption AddOption<T>(string parameter, string description, string propertyName)
    {
        // Blank property names are rejected here, before any reflection is done.
        ArgumentException.ThrowIfNullOrWhiteSpace(propertyName);
        return AddOptionInternal<T>(parameter, description, false, propertyName);
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public ConsoleOption AddRequiredOption<T>(string parameter, string description, string propertyName)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(propertyName);
        return AddOptionInternal<T>(parameter, description, true, propertyName);
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    private ConsoleOption AddOptionInternal<T>(string parameter, string description, bool isRequred, string propertyName)
    {
        var property = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
        if (property == null)
        {
            throw new InvalidOperationException($"The type '{GetType().FullName}' doesn't have the property '{propertyName}'.");
        }
        // A nullable option type may only target a nullable property.
        if(typeof(T).IsNullable() && !property.PropertyType.IsNullable())
        {
            throw new InvalidOperationException(
                $"Parameter '{parameter}' is nullable, but property '{GetType().FullName}.{propertyName}' is not.");
        }
        // Passes only when typeof(T)'s underlying type IsAssignableFrom the property's underlying
        // type; a null from GetUnderlyingType also fails, since null != true.
        if (typeof(T).GetUnderlyingType()
            ?.IsAssignableFrom(property.PropertyType.GetUnderlyingType()) != true)
        {
            throw new InvalidOperationException(
                $"Property '{GetType().FullName}.{propertyName}' is not assignable from '{typeof(T)}'.");
        }

        // All checks above run when the option is registered, so a bad binding fails at
        // construction and not while arguments are applied.
        var executor = new ReflectionGenericOptionExecutor<T>(property);
        var option = OptionSet.Add(parameter, description, executor, isRequred);
        executor.Option = option;
        return option;
    }

    #endregion

    /// <summary>
    /// Non-virtual entry point that forwards to the overridable check.
    /// </summary>
    internal void CheckRequiredArguments()
    {
        CheckRequiredArgumentsInternal();
    }

    protected virtual void CheckRequiredArgumentsInternal()
    {
        // The exit-codes flag stands alone: no other option may be given a value, and required
        // options are not asked for. A flag given without a value keeps Value null.
        if (PrintAvailableExitCodes)
        {
            // Any option holding a value other than the ec option itself raises
            // EC_EXIT_CODE_OPTION_ONLY; when none does, the required-option check is skipped.
            if (OptionSet.GetOptions().Any(x => x.Value != null && !x.Names.Contains("ec"))) ThrowException(EC_EXIT_CODE_OPTION_ONLY);
            return;
        }

        // Materialized once so the count and index access below do not enumerate the options
        // again.
        var missing = GetMissingParameters().ToArray();
        if (missing.Any())
        {
            StringBuilder stringBuilder = new();
            // The two branches give messages such as "Required parameter 'a' is missing!" or, for
            // two options, "Required parameters 'a', 'b' are missing!".
            if (missing.Length == 1)
            {
                stringBuilder.AppendLine($"Required parameter '{missing[0].Original}' is missing!");
            }
            else
            {
                stringBuilder.Append("Required parameters ");
                for (int i = 0; i < missing.Length; i++)
                {
                    if (i > 0) stringBuilder.Append(", ");
                    stringBuilder.Append($"'{missing[i].Original}'");
                }

                stringBuilder.AppendLine(" are missing!");
            }

            stringBuilder.AppendLine();

            stringBuilder.AppendLine();
            // The message then lists every required and optional parameter by name.
            ConsoleUtils.WriteParameters(this, stringBuilder);

            //check escape characters
            var escaped = GetOptions().Where(x => x.Type == ConsoleOptionType.Option && x.Value != null && x.Value.Value!=null &&  x.Value.Value.Contains('"')).ToArray();
            // Only options of type Option whose value contains a double-quote character get the
            // extra warning; flags are never reported here.
            if (escaped.Length > 0)
            {
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.Append("!!! Attention: ");
                if (escaped.Length == 1)
                {
                    stringBuilder.Append($"parameter '{escaped[0].Original}' has");
                }
                else
                {
                    stringBuilder.Append("parameters ");
                    for (int i = 0; i < escaped.Length; i++)
                    {
                        if (i > 0) stringBuilder.Append(", ");
                        stringBuilder.Append($"'{escaped[i].Original}'");
                    }

                    stringBuilder.Append(" have ");
                }

                stringBuilder.Append(
                    " a \\\" character in the value. This could be a potential problem.");

                stringBuilder.AppendLine();
            }

            // HasEscapeCharacterInParameterValue lets the handler of this exception tell a
            // quote-related failure from a plain missing parameter.
            throw new ConsoleException(Application, this, stringBuilder.ToString())
            {
                HasEscapeCharacterInParameterValue = escaped.Length>0
            };
        }
    }

    /// <summary>
    /// Lazily yields required options whose Value is still null, in option-set order.
    /// </summary>
    private IEnumerable<ConsoleOption> GetMissingParameters()
    {
        foreach (var p in OptionSet.GetOptions())
        {
            if (p.IsRequired && p.Value == null)
            {
                yield return p;
            }
        }
    }

    /// <summary>
    /// Gets an enumeration of the command's options.
    /// </summary>
    /// <returns>An enumeration of options.</returns>
    public IEnumerable<ConsoleOption> GetOptions()
    {
        return OptionSet.GetOptions();
    }

    #region Execution

    /// <summary>
    /// Executes the command.
    /// </summary>
    protected abstract Task ExecuteAsync(CancellationToken cancellationToken = default);


    protected virtual Task BeforeExecuteAsync(CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// This method is invoked prior to the initialization of the data layer.
    /// </summary>
    /// <param name="cancellationToken">(optional) The cancellation token.</param>
    /// <returns>A completed task.</returns>
    protected virtual Task BeforeDataLayerInitializationAsync(CancellationToken cancellationToken = default)
    {
        // Blank or null names leave the configured main connection string name unchanged.
        if (!string.IsNullOrWhiteSpace(ConnectionStringName))
        {
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("Changing current connection string name to " + ConnectionStringName + ". Old value: "                            +
                                AppConfigManager.GetMainDatabaseConnectionStringName());
            }
            // Runs before InitializeDataLayerAsync in ExecuteCommandAsync, so data-layer setup
            // sees the changed name; overrides that skip the base call lose the csn option.
            AppConfigManager.ChangeMainConnectionStringName(ConnectionStringName);
        }

        return Task.CompletedTask;
    }


    /// <summary>
    /// Executes a callback function after the execution of the corresponding command.
    /// </summary>
    /// <remarks>
    /// This method is called after the command has been successfully executed. Override this method to implement additional actions after the command execution.
    /// </remarks>
    protected virtual Task AfterExecuteAsync(CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    protected void WriteConnectionString()
    {
        //first line
        Application.Write("ConnectionString Name: ", ConsoleColor.Gray);
        // Output is read from AppConfigManager, so it reflects any change made by the csn option.
        string connectionStringName = AppConfigManager.GetMainDatabaseConnectionStringName();
        Application.WriteLine(connectionStringName, ConsoleColor.DarkYellow);
        Application.Write("ConnectionString: ", ConsoleColor.Gray);
        //next line
        var builder = ConnectionStringParser.Create(AppConfigManager.GetMainDatabaseConnectionString().Value);

        //change password
        if (builder.HasPart("Password"))
            builder.SetPart("Password", "*****", true);

        // The Password part is replaced with "*****" before writing, so the secret never reaches
        // the console.
        Application.WriteLine(builder.GetConnectionString(), ConsoleColor.DarkYellow);
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <returns></returns>
    public async Task<int> ExecuteCommandAsync(CancellationToken cancellationToken = default)
    {
        // Any exception from setup, the hooks or ExecuteAsync is caught below and mapped to an
        // exit code, so this method returns a code and does not throw.
        try
        {
            if (Logger.IsEnabled(LogLevel.Debug)) Logger.LogDebug("Executing Command " + Name + ".");

            //print only exit codes
            if (PrintAvailableExitCodes)
            {
                // Returns success straight away when exit codes are requested: no data-layer
                // setup, hooks, timing or waits take place.
                return SUCCESSFULL_EXIT_CODE;
            }

            //prepare data layer
            await BeforeDataLayerInitializationAsync(cancellationToken);
            // Data-layer setup comes before the header because WriteInfoBeforeExecuteAsync may
            // read the main connection string.
            if (RequiresDataLayerInitialization) 
                await InitializeDataLayerAsync(cancellationToken);

            if (ShowExecutionDetails)
            {
                await WriteInfoBeforeExecuteAsync(cancellationToken);
            }

            #region WaitOnStart

            if (WaitOnStart)
            {
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("Waiting on start for the user input.");
                Application.WriteEmptyLine();
                Application.WriteLine("Wait On Start | Press any key to continue...", ConsoleColor.DarkYellow);
                Application.WriteEmptyLine();
                Console.ReadKey();
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("User input - done");
            }

            #endregion


            //stopwatch
            var stopWatch = new Stopwatch();
            // The stopwatch measures only BeforeExecuteAsync, ExecuteAsync and AfterExecuteAsync;
            // setup, the header and the start wait are excluded.
            stopWatch.Start();
            await BeforeExecuteAsync(cancellationToken);

            if (Logger.IsEnabled(LogLevel.Debug))
                Logger.LogDebug("Calling the 'Execute' method");

            // If ExecuteAsync throws, AfterExecuteAsync, the footer and the end wait are all
            // skipped and control goes to the catch block.
            await ExecuteAsync(cancellationToken);

            await AfterExecuteAsync(cancellationToken);


            stopWatch.Stop();

            if (ShowExecutionDetails)
            {
                await WriteInfoAfterExecuteAsync(stopWatch.Elapsed, cancellationToken);
            }

            // "0s" is passed as the value for an empty time expression, matching the fallback used
            // by the footer.
            var timeStr = stopWatch.Elapsed.ToTimeSpanExpression(24, "0s");

            if (Logger.IsEnabled(LogLevel.Debug))
                Logger.LogDebug("Command executed. Time: " + timeStr);

            #region WaitOnEnd

            // The end wait comes after the footer and the debug log, so the user sees the whole
            // output before pressing a key.
            if (WaitOnEnd)
            {
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("Waiting on end for the user input.");
                Application.WriteEmptyLine();
                Application.WriteLine("Wait On End | Press any key to continue...", ConsoleColor.DarkYellow);
                Application.WriteEmptyLine();
                Console.ReadKey();
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("User input - done");
            }

            #endregion

        }
        catch (Exception ex)
        {
            // The exit code returned is whatever the application's handler chooses for this
            // exception.
            return await Application.HandleExceptionAsync(ex, cancellationToken);
        }

        // Reached only after the whole pipeline completes without an exception.
        return SUCCESSFULL_EXIT_CODE;
    }

    public async Task InitializeDataLayerAsync(CancellationToken cancellationToken = default)
    {
        // A command that needs a data layer fails here when the application has no initializer
        // registered.
        if (Application.DataLayerInitializer == null)
            throw new InvalidOperationException("Application doesn't have registered DataLayerInitializer! Please call 'RegisterDataLayerInitializer()' method! Command: " + Name);

        // Initialization happens at most once per initializer; later calls only log that it is
        // already done.
        if (!Application.DataLayerInitializer.IsDataLayerInitialized)
        {
            if (Logger.IsEnabled(LogLevel.Debug))
                Logger.LogDebug("Initializing DataLayer...");

            await Application.DataLayerInitializer.InitDataLayerAsync(Application, this, cancellationToken);

            // The initializer must report itself initialized after InitDataLayerAsync; otherwise
            // the command stops with an InvalidOperationException.
            if (!Application.DataLayerInitializer.IsDataLayerInitialized)
                throw new InvalidOperationException("Application has DataLayerInitializer but Application.DataLayerInitializer.IsDatalayerInitialized = false after calling InitDataLayer method! Command: " + Name);
        }
        else
        {
            if (Logger.IsEnabled(LogLevel.Debug))
                Logger.LogDebug("DataLayer already initialized");
        }
    }

    /// <summary>
    /// Writes the information before execute.
    /// </summary>
    protected virtual Task WriteInfoBeforeExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Header layout: separator, START line with name and local time, separator, the parsed
        // command, separator, then the connection string block when UsesConnectionString is true.
        WriteSeparator(false, false);
        Application.WriteInfoLine($"START | {Name} | {DateTime.Now:G}");
        WriteSeparator(false);
        Application.ShowParseCommand(this);

        WriteSeparator();

        if (UsesConnectionString)
        {
            WriteConnectionString();
            WriteSeparator();
        }

        return Task.CompletedTask;
    }

    protected void WriteSeparator(bool emptyLineBefore = true, bool emptyLineAfter = true)
    {
        Application.WriteSeparator(emptyLineBefore, emptyLineAfter);
    }

    /// <summary>
    /// Writes the information after execute.
    /// </summary>
    /// <param name="executionTime">The execution time.</param>
    protected virtual Task WriteInfoAfterExecuteAsync(TimeSpan executionTime, CancellationToken cancellationToken = default)
    {
        // An empty time expression is replaced with "0s" so the END line always shows a duration.
        string executionTimeString = executionTime.ToTimeSpanExpression(24, "");
        if (string.IsNullOrEmpty(executionTimeString)) executionTimeString = "0s";
        Application.WriteInfoLine("---------------------------------------------");
        Application.WriteInfoLine($"END | {Name} | {DateTime.Now:G} | {executionTimeString}");
        Application.WriteInfoLine("---------------------------------------------");
        Application.WriteEmptyLine();

        return Task.CompletedTask;
    }

    #endregion

    /// <summary>
    /// Always throws; subclasses can change the exception by overriding CreateException.
    /// </summary>
    protected virtual void ThrowException(int exitCode, string? detail = null)
    {
        throw CreateException(exitCode, detail);
    }


    /// <summary>
    /// Creates the exception.
    /// </summary>
    /// <param name="exitCode">The exit code.</param>
    /// <returns></returns>
    protected virtual ConsoleException CreateException(int exitCode, string? detail = null)
    {
        // The message is "Exit code N", plus " - description" when N is in the table, for example
        // "Exit code 995 - Option ec (exit-codes) can not be combined with other options or
        // parameters.".
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append($"Exit code {exitCode}");
        if (ExitCodes.TryGetValue(exitCode, out string? message))
        {
            stringBuilder.Append($" - {message}");
        }

        // Whitespace-only detail is omitted; otherwise it is framed between two dashed lines.
        if (!string.IsNullOrWhiteSpace(detail))
        {
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("Detail:  ------------------");
            stringBuilder.AppendLine(detail);
            stringBuilder.AppendLine("---------------------------");
        }
        return new ConsoleException(Application, this, stringBuilder.ToString());
    }
    /// <summary>
    /// Registers the custom exit code.
    /// </summary>
    /// <param name="exitCode">The exit code.</param>
    /// <param name="message">The details.</param>
    protected void RegisterCustomExitCode(int exitCode, string message)
    {
        // Codes below MIN_CUSTOM_EXIT_CODE and codes already in the table are rejected by throwing
        // through ThrowException, so registration never overwrites an entry.
        if (exitCode < MIN_CUSTOM_EXIT_CODE)
            ThrowException(EC_UNKNOWN_EXCEPTION_OCCURRED);

        if (ExitCodes.ContainsKey(exitCode))
            ThrowException(998);

        ExitCodes[exitCode] = message;
    }

    /// <summary>
    /// Subclasses override this to make ExecuteCommandAsync call InitializeDataLayerAsync; it also
    /// drives UsesConnectionString by default.
    /// </summary>
    public virtual bool RequiresDataLayerInitialization => false;

    /// <summary>
    /// Returns the command name.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Minimal concrete command backing ConsoleCommand.Empty; ExecuteAsync does nothing.
    /// </summary>
    private class EmptyCommand : ConsoleCommand
    {
        /// <summary>
        /// Chains to the protected constructor so the placeholder gets no built-in options and no
        /// exit-code registration.
        /// </summary>
        public EmptyCommand():base(true)
        {
        }

        public override string Description => string.Empty;

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
