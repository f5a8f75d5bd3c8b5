/*
 * Builds a console application with one test command and runs it as a program's Main would, with
 * the console redirected. RunAsync catches what StartAsync throws and passes it to
 * HandleExceptionAsync, then returns the exit code and the captured text. The tests check command
 * lookup, help output, option parsing errors, a command failure with its own exit code, the
 * exit-codes flag and duplicate command registration.
 */
using VELTETOR.UniversalConsole.ApplicationBuilder;
using VELTETOR.UniversalConsole.Exceptions;
using Xunit;

// The tests redirect the process-wide console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.UniversalConsole.Tests;

public class GreetCommand : ConsoleCommand
{
    public GreetCommand()
    {
        // "n|name" gives a short and a long alias. The tests pass the value as "--name=World", and
        // leaving it out gives exit code -1.
        AddRequiredOption<string>("n|name", "Who is greeted", x => Who = x);
        // The option is optional, so Count keeps its default of 1 unless "-c" or "--count" is
        // given.
        AddOption<int>("c|count", "How many times", x => Count = x);
        // A flag takes no value. Its callback runs only when the flag is present.
        AddFlag("f|fail", "Fails with exit code 1234", () => Fail = true);
    }

    public override string Description => "Greets someone";

    private string? Who { get; set; }
    private int Count { get; set; } = 1;
    private bool Fail { get; set; }

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        if (Fail)
        {
            throw new UserFriendlyConsoleException(1234, "Greeting failed on purpose");
        }

        for (int i = 0; i < Count; i++)
        {
            // Writes one line per repetition, so "-c=2" gives two greetings.
            Application.WriteInfoLine($"Hello {Who}");
        }

        return Task.CompletedTask;
    }
}

public class ConsoleApplicationTests
{
    /// <summary>
    /// Each run builds a new application, so runs share no registered commands or parsed options.
    /// </summary>
    private static ConsoleApplication BuildApplication()
    {
        return ConsoleApplicationBuilder.CreateDefault()
            .AddCommands(commands => commands.RegisterCommand<GreetCommand>())
            .BuildApplication();
    }

    /// <summary>
    /// Runs the application the way a program's Main does and returns its exit code and output.
    /// </summary>
    private static async Task<(int ExitCode, string Output)> RunAsync(params string[] arguments)
    {
        ConsoleApplication application = BuildApplication();
        // A StringWriter collects everything the application writes, so the tests can search the
        // output.
        var output = new StringWriter();
        TextWriter originalOutput = Console.Out;
        Console.SetOut(output);
        try
        {
            int exitCode;
            try
            {
                // Exceptions from StartAsync are not returned as exit codes. They go through
                // HandleExceptionAsync, which prints the message and picks the code.
                exitCode = await application.StartAsync(arguments);
            }
            catch (Exception ex)
            {
                exitCode = await application.HandleExceptionAsync(ex);
            }

            return (exitCode, output.ToString());
        }
        finally
        {
            // Restores the real console even if running or handling the exception throws.
            Console.SetOut(originalOutput);
        }
    }

    [Fact]
    public async Task BuiltApplicationRunsCommandByNameWithOptionsShowsHelpAndRejectsUnknownCommand()
    {
        var run = await RunAsync("Greet", "--name=World", "-c=2");
        Assert.Equal(0, run.ExitCode);
        // Splitting on '\n' and trimming the end of each line also handles "\r\n" line endings.
        Assert.Equal(2, run.Output.Split('\n').Count(line => line.TrimEnd() == "Hello World"));

        var summary = await RunAsync("help");
        Assert.Equal(0, summary.ExitCode);
        Assert.Contains("Available commands", summary.Output);
        // The pattern allows any whitespace between the name and the description, so column
        // padding does not matter.
        Assert.Matches(@"Greet\s+- Greets someone", summary.Output);

        var commandHelp = await RunAsync("Greet", "--help");
        Assert.Equal(0, commandHelp.ExitCode);
        // Help for one command lists each option by its alias text followed by its description.
        Assert.Matches(@"n\|name\s+- Who is greeted", commandHelp.Output);

        var unknown = await RunAsync("Nope");
        // An unknown command gives exit code -1 and prints an error instead of throwing to the
        // caller.
        Assert.Equal(-1, unknown.ExitCode);
        Assert.Contains("Command with name 'Nope' doesn't exist!", unknown.Output);
    }

    /// <summary>
    /// Every parsing error gives -1. Only the command's own exception gives a custom code.
    /// </summary>
    [Theory]
    [InlineData(new[] { "Greet" }, -1, "Required parameter 'n|name' is missing!")]
    [InlineData(new[] { "Greet", "--name" }, -1, "must have value assigned, because it is required!")]
    [InlineData(new[] { "Greet", "--name=World", "--count" }, -1, "must have value assigned, because it is a Option!")]
    [InlineData(new[] { "Greet", "--name=World", "--color=red" }, -1, "Parameter 'color' is not registered!")]
    [InlineData(new[] { "greet", "--name=World" }, -1, "Command with name 'greet' doesn't exist!")]
    [InlineData(new[] { "Greet", "--name=World", "--fail" }, 1234, "Greeting failed on purpose")]
    public async Task InvalidArgumentsAndFailingCommandsGiveTheirExitCode(string[] arguments, int exitCode, string message)
    {
        var result = await RunAsync(arguments);

        Assert.Equal(exitCode, result.ExitCode);
        Assert.Contains(message, result.Output);
    }

    [Fact]
    public async Task ExitCodesFlagRunsAloneAndRefusesOtherOptions()
    {
        // "-ec" runs on its own: it succeeds even though the required name is missing, and the
        // command itself never runs.
        var alone = await RunAsync("Greet", "-ec");
        Assert.Equal(0, alone.ExitCode);
        Assert.DoesNotContain("Hello", alone.Output);

        // Combining "-ec" with any other option is a parsing error.
        var combined = await RunAsync("Greet", "-ec", "--name=World");
        Assert.Equal(-1, combined.ExitCode);
        Assert.Contains("can not be combined with other options", combined.Output);
    }

    [Fact]
    public void RegisteringACommandNameTwiceIsRejected()
    {
        ConsoleApplication application = BuildApplication();

        // By default, registering a command name that already exists throws.
        Assert.Throws<InvalidOperationException>(() => application.RegisterCommand<GreetCommand>());
        // With false, a duplicate registration is ignored and only the first registration is kept.
        application.RegisterCommand<GreetCommand>(throwExceptionIfAlreadyRegistered: false);
        Assert.Single(application.RegisteredCommands);
    }
}
