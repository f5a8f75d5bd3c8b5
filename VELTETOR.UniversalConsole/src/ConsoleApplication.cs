/*
 * Runs a command-line program: commands are registered under names produced by NamingPolicy, each
 * stored as a factory that builds a new instance. StartAsync runs the registered start actions
 * first and then resolves the first argument to a command. It parses the remaining arguments into
 * that command, checks required ones, executes it and returns its exit code. Every console write
 * goes through Write, WriteLine or WriteEmptyLine, and these do nothing while IsOutputMuted is
 * set. HandleExceptionAsync turns a failure into colored output and an exit code.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using VELTETOR.UniversalConsole.Commands;
using VELTETOR.UniversalConsole.Exceptions;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.UniversalConsole;

public class ConsoleApplication : IConsoleCommandRegister, IDataLayerConsole, ISilencedStandardOutput, IStandardOutput
{
	/// <summary>
	/// Maps a command name to its factory; every lookup builds a new command rather than reusing
	/// one.
	/// </summary>
	private readonly Dictionary<string, Func<ConsoleCommand>> _commands;
	private readonly List<Action<ConsoleApplication>> _startActions;

	public ICommandNamingPolicy NamingPolicy { get; set; } = new DefaultNamingPolicy();
	public bool ThrowExceptionOutside { get; set; }
	public bool IsOutputMuted { get; set; }

	public IReadOnlyDictionary<string, Func<ConsoleCommand>> RegisteredCommands => _commands;

	internal IConsoleDataLayerInitializer? DataLayerInitializer { get; private set; }
	public ConsoleCommand? LastExecutedCommand { get; private set; }

	protected ILogger Logger { get; set; }

	public ConsoleApplication()
	{
		// This changes the encoding for the whole process, not just this instance; the private
		// constructor leaves it unchanged.
		Console.OutputEncoding = Encoding.UTF8;

		Logger = ElrivioLogger.Get(this);
		_commands = new Dictionary<string, Func<ConsoleCommand>>(50);
		_startActions = new List<Action<ConsoleApplication>>(20);
	}

	// ReSharper disable once UnusedParameter.Local
	private ConsoleApplication(bool c)
	{
		Logger = ElrivioLogger.Get(this);
		_commands = new Dictionary<string, Func<ConsoleCommand>>();
		_startActions = new List<Action<ConsoleApplication>>();
	}

	public async Task<int> StartAsync(string[] arguments, CancellationToken cancellationToken = default)
	{
		if (Logger.IsEnabled(LogLevel.Debug))
			Logger.LogDebug("Console application starting");

		if (_startActions.Count != 0)
		{
			// Start actions run in the order they were registered, on every call, before any
			// argument is inspected.
			foreach (var action in _startActions)
			{
				action(this);
			}
		}

		// Help is shown for no arguments, or for a single argument that equals "help" once
		// lowercased and stripped of leading dashes. For example, "--Help" becomes "--help" and
		// then "help".
		if (arguments == null || arguments.Length == 0 || (arguments?.Length == 1 && arguments[0]?.ToLowerInvariant().TrimToNull()?.TrimStart('-').TrimToNull() == "help"))
		{
			ShowSummaryOfCommands();
			return ConsoleCommand.SUCCESSFULL_EXIT_CODE;
		}

		var commandName = arguments[0];

		// The lookup uses the dictionary's default comparer, so the name must match the registered
		// name exactly, including case.
		if (_commands.TryGetValue(commandName, out var createCommand))
		{
			var command = CreateCommand(createCommand);

			var commandArguments = arguments.Skip(1).ToArray();
			// Command help is shown only when "help" is the sole argument after the command name;
			// otherwise "help" is passed to the option parser like any other value.
			if (commandArguments.Length == 1 && commandArguments[0]?.ToLowerInvariant().TrimToNull()?.TrimStart('-').TrimToNull() == "help")
			{
				ShowCommandHelp(command);
				return ConsoleCommand.SUCCESSFULL_EXIT_CODE;
			}

			command.OptionSet.ParseAndExecute(arguments.Skip(1));

			command.CheckRequiredArguments();

			int exitCode = await command.ExecuteCommandAsync(cancellationToken);

			// This is set only after execution returns; if parsing, the required-argument check or
			// execution throws, it keeps the previous command.
			LastExecutedCommand = command;

			return exitCode;
		}
		else
		{
			// This is thrown to the caller; StartAsync does not route it through
			// HandleExceptionAsync.
			throw new InvalidOperationException($"Command with name '{commandName}' doesn't exist!");
		}
	}

	public void ShowParseCommand(ConsoleCommand command) => ConsoleUtils.ShowParsedCommand(this, command);

	public void ShowSummaryOfCommands()
	{
		var commands = new List<ConsoleCommand>(_commands.Count);
		foreach (var value in _commands.Values)
		{
			// Builds and initialises one instance per registered command just to list them, so
			// every factory runs.
			commands.Add(CreateCommand(value));
		}

		ConsoleUtils.ShowSummaryOfCommands(this, commands);
	}

	public ConsoleCommand CreateCommand(Type commandType)
	{
		// The name is computed again from the current NamingPolicy. If the policy changed after
		// registration, this lookup can miss.
		string commandName = NamingPolicy.GetCommandName(commandType);

		return CreateCommand(commandName);
	}

	public ConsoleCommand CreateCommand(string commandName)
	{
		if(_commands.TryGetValue(commandName, out var createCommand))
		{
			return CreateCommand(createCommand);
		}

		throw new InvalidOperationException($"Command with the name '{commandName}' is not registerd!");
	}

	private ConsoleCommand CreateCommand(Func<ConsoleCommand> func)
	{
		ConsoleCommand command = func.Invoke();
		// Every creation path goes through here, so every command is initialised against this
		// application before use.
		command.InitCommand(this);
		return command;
	}

	public void ShowCommandHelp(ConsoleCommand command) => ConsoleUtils.ShowCommandHelp(this, command);

	public void RegisterCommand<T>(bool throwExceptionIfAlreadyRegistered = true)
		where T : ConsoleCommand, new()
	{
		Type commandType = typeof(T);

		RegisterCommand(commandType, () => new T(), throwExceptionIfAlreadyRegistered);
	}

	/// <summary>
	/// The factory is not checked against commandType; only the type decides the name under which
	/// the factory is stored.
	/// </summary>
	public void RegisterCommand(Type commandType, Func<ConsoleCommand> createCommand, bool throwExceptionIfAlreadyRegistered = true)
	{
		if (!typeof(ConsoleCommand).IsAssignableFrom(commandType))
		{
			throw new InvalidOperationException($"Command '{commandType}' is not assignable from {nameof(ConsoleCommand)}!");
		}

		if (commandType.IsAbstract)
		{
			throw new InvalidOperationException($"Command '{commandType}' is abstract class!");
		}

		string commandName = NamingPolicy.GetCommandName(commandType);

		// When a name is already taken, the first registration is kept, and a later one either
		// throws or is silently ignored.
		if (_commands.ContainsKey(commandName))
		{
			if (throwExceptionIfAlreadyRegistered)
				throw new InvalidOperationException($"Command '{commandName}' is already registered!");

			return;
		}
		else
		{
			_commands[commandName] = createCommand;
		}
	}

	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	public void RegisterCommands(Assembly assembly)
	{
		// Types are sorted by full name, so when two types produce the same name, the same one
		// always wins. Because the default duplicate setting is used, such a clash throws.
		var commandTypes = assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(ConsoleCommand)))
			.Where(t => !t.IsAbstract)
			.OrderBy(x => x.FullName);

		foreach (var commandType in commandTypes)
		{
			// Activator.CreateInstance needs a public parameterless constructor; a type without
			// one fails only when its command is created.
			RegisterCommand(commandType, () => ElrivioArgumentException.ThrowIfNotType<ConsoleCommand>(Activator.CreateInstance(commandType), "Activator.CreateInstance(commandType)"));
		}
	}

	public void UnregisterCommand<T>()
	{
		UnregisterCommand(typeof(T));
	}

	public void UnregisterCommand(Type commandType)
	{
		string commandName = NamingPolicy.GetCommandName(commandType);

		// Removing a name that is not registered does nothing.
		_commands.Remove(commandName);
	}

	public void RegisterStartAction(Action<ConsoleApplication> startAction)
	{
		ArgumentNullException.ThrowIfNull(startAction);
		_startActions.Add(startAction);
	}

	public void RegisterStartAction(Action startAction)
	{
		ArgumentNullException.ThrowIfNull(startAction);
		// Wraps the parameterless action so it fits the list's signature; the application argument
		// is ignored.
		_startActions.Add(x => startAction());
	}

	public void RegisterDataLayerInitializer(IConsoleDataLayerInitializer dataLayerInitialier, bool throwExceptionIfAlreadyRegistered = true)
	{
		ArgumentNullException.ThrowIfNull(dataLayerInitialier);

		// With throwExceptionIfAlreadyRegistered false, a second initializer replaces the first.
		if (DataLayerInitializer is not null && throwExceptionIfAlreadyRegistered)
			throw new InvalidOperationException($"{nameof(DataLayerInitializer)} is already registered!");

		DataLayerInitializer = dataLayerInitialier;
	}

	public void WriteSeparator(bool emptyLineBefore = true, bool emptyLineAfter = true)
	{
		if (emptyLineBefore) WriteEmptyLine();
		WriteInfoLine("---------------------------------------------");
		if (emptyLineAfter) WriteEmptyLine();
	}

	protected virtual ConsoleColor GetDebugColor() => ConsoleColor.DarkGray;

	protected virtual ConsoleColor GetInfoColor() => ConsoleColor.DarkGreen;

	protected virtual ConsoleColor GetWarningColor() => ConsoleColor.DarkYellow;

	protected virtual ConsoleColor GetErrorColor() => ConsoleColor.Red;

	public virtual Task<int> HandleExceptionAsync(Exception ex, CancellationToken cancellationToken = default)
	{
		const int EXIT_CODE_UNKNOWN = -1;

		// The exception is logged even when console output is muted.
		Logger.LogError(ex);
		WriteEmptyLine();

		int exitCode = EXIT_CODE_UNKNOWN;

		// This type is tested before ConsoleException, so an exception matching both gets only its
		// short message.
		if(ex is UserFriendlyConsoleException ufcEx)
		{
			exitCode = ufcEx.ExitCode;

			WriteErrorLine(ufcEx.Message);
		}
		else if(ex is ConsoleException cEx)
		{
			exitCode = cEx.ExitCode;
			WriteErrorLine($"Command {cEx.Command} failed.");
			WriteEmptyLine();

			WriteLine("Message:", ConsoleColor.DarkYellow);
			WriteLine(ex.Message, ConsoleColor.Gray);
		}
		else
		{
			// Any other exception returns -1 and prints the full exception text with a local
			// timestamp.
			WriteErrorLine($"Unexpected error ({DateTime.Now:G}):");
			WriteEmptyLine();

			Write(ex.ToFullString(), GetErrorColor());
		}

		WriteEmptyLine();

		Console.ResetColor();

		return Task.FromResult(exitCode);
	}

	public virtual void WriteDebug(string message) => Write(message, GetDebugColor());

	public virtual void WriteDebugLine(string message) => WriteLine(message, GetDebugColor());

	public virtual void WriteInfo(string message) => Write(message, GetInfoColor());

	public virtual void WriteInfoLine(string message) => WriteLine(message, GetInfoColor());

	public virtual void WriteWarning(string message) => Write(message, GetWarningColor());

	public virtual void WriteWarningLine(string message) => WriteLine(message, GetWarningColor());

	public virtual void WriteError(string message) => Write(message, GetErrorColor());

	public virtual void WriteErrorLine(string message) => WriteLine(message, GetErrorColor());

	public virtual void Write(string message, ConsoleColor color)
	{
		if (IsOutputMuted)
			return;

		// The color is reset after each write so it does not carry over to later output; a null
		// message prints nothing visible.
		Console.ForegroundColor = color;
		Console.Write(message ?? string.Empty);
		Console.ResetColor();
	}

	public virtual void WriteLine(string message, ConsoleColor color)
	{
		if (IsOutputMuted)
			return;

		Console.ForegroundColor = color;
		Console.WriteLine(message ?? string.Empty);
		Console.ResetColor();
	}

	/// <summary>
	/// Converts the library-neutral color to a ConsoleColor so that muting and color reset still
	/// apply.
	/// </summary>
	void IStandardOutput.Write(string message, StandardOutputColor color) => this.Write(message, StandardOutputColorizer.ToConsoleColor(color));

	void IStandardOutput.WriteLine(string message, StandardOutputColor color) => this.WriteLine(message, StandardOutputColorizer.ToConsoleColor(color));

	public virtual void WriteEmptyLine()
	{
		if (IsOutputMuted)
			return;

		Console.WriteLine();
	}

	/// <summary>
	/// Uses the private constructor, which leaves the console encoding unchanged and gives the
	/// collections no starting capacity.
	/// </summary>
	internal static ConsoleApplication CreateEmpty() => new ConsoleApplication(true);
}
