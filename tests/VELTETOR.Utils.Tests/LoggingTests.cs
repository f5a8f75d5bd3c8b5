/*
 * Checks the logging setup from configuration through to output. The first test builds a test
 * application that loads the default JSON files and configures logging from app settings. It then
 * writes one information message and one debug message, each tagged with a unique marker, and
 * looks for them in captured console output and in the log file. The theories instead feed
 * in-memory settings through AppConfigManager and rebuild the static factory with CreateFactory.
 * They then check the exception raised for a malformed sink section, or the sinks and minimal
 * level the factory kept. Every test reconfigures the same static factory, so each leaves it in
 * the state its own settings produce.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Xunit;

namespace VELTETOR.Utils.Tests;

public class LoggingTests
{
    [Fact]
    public void LoggingFromAppSettingsWritesToTheConsoleAndFileSinks()
    {
        // The file sink is expected to write here, under the test output folder; the file is read
        // only after the sinks have been disposed in the finally block.
        string logFile = Path.Combine(AppContext.BaseDirectory, "logs", "utils-tests.log");
        // A new marker on every run stops lines left in the same file by earlier runs from
        // satisfying the file assertions.
        string marker = Guid.NewGuid().ToString("N");
        var console = new StringWriter();
        TextWriter originalConsole = Console.Out;
        // Console.Out is redirected before the application is built, so the console sink's output
        // can be read back from the StringWriter. The finally block restores the original writer
        // even if building or logging throws.
        Console.SetOut(console);
        try
        {
            TestApplicationBuilder.Create()
                .UseElrivioAppConfiguration(options => options.Builder.AddDefaultJsonFiles())
                .UseElrivioLogging(logging => logging.LoadFromAppSettings())
                .BuildApplication();

            ILogger logger = ElrivioLogger.Get<LoggingTests>();
            logger.LogInformation("information " + marker);
            logger.LogDebug("debug " + marker);
        }
        finally
        {
            Console.SetOut(originalConsole);
            // Disposes the sinks, which closes the log file.
            ElrivioLoggerFactory.CreateFactory(_ => { });
        }

        // Console lines are separated by bars: the sink name, the level, the category (the full
        // type name given to Get<T>), and then the message.
        string consoleText = console.ToString();
        Assert.Contains($"Console log sink | Information | ", consoleText);
        Assert.Contains($"| {typeof(LoggingTests).FullName} | information {marker}", consoleText);
        // The console sink is at Information, the file sink at Debug.
        Assert.DoesNotContain("debug " + marker, consoleText);

        string[] fileLines = File.ReadAllLines(logFile);
        // File lines use their own layout: a bracketed short level comes first and the text
        // follows "Message:", so both lines are matched by prefix and suffix.
        Assert.Contains(fileLines, line => line.StartsWith("[Info] ") && line.EndsWith($"{typeof(LoggingTests).FullName} | Message: information {marker}"));
        Assert.Contains(fileLines, line => line.StartsWith("[Debug] ") && line.EndsWith("Message: debug " + marker));
    }

    [Theory]
    [InlineData("Factory", null, "There must be factory type for log sink")]
    [InlineData("Factory", "NoSuchFactory", "Sink factory with key 'NoSuchFactory' was not found")]
    [InlineData("Level", "Verbose", "Value 'Verbose' is not recognized LogLevel")]
    [InlineData("MaxFileSize", "10", "Value '10' was not recognized as a valid file size")]
    public void InvalidSinkSectionsAreReported(string key, string? value, string expectedMessage)
    {
        // This is a complete, valid file sink section; each case then overwrites one key, and a
        // null value leaves Factory without a value, which produces the first message.
        var settings = new Dictionary<string, string?>
        {
            ["appSettings:ApplicationName"] = "VELTETOR.Utils.Tests",
            ["ElrivioLogger:Sinks:Sink:Factory"] = "FileLogSinkFactory",
            ["ElrivioLogger:Sinks:Sink:Level"] = "Debug",
            ["ElrivioLogger:Sinks:Sink:Path"] = "logs/invalid.log",
            ["ElrivioLogger:Sinks:Sink:MaxRollingFiles"] = "1",
            ["ElrivioLogger:Sinks:Sink:ExceptionReporterSource"] = "false",
        };
        settings[$"ElrivioLogger:Sinks:Sink:{key}"] = value;
        AppConfigManager.ConfigureOptions(options => options.Builder.AddInMemoryCollection(settings));

        // Only containment of the expected text is asserted, so the factory may add context around
        // it in the exception message.
        var exception = Assert.Throws<InvalidOperationException>(() => ElrivioLoggerFactory.CreateFactory(logging => logging.LoadFromAppSettings()));
        Assert.Contains(expectedMessage, exception.Message);
    }

    [Theory]
    [InlineData(null, null, "Everything", 1, LogLevel.Trace)]
    [InlineData(null, "false", "Error", 0, LogLevel.None)]
    [InlineData("false", null, "Error", 0, LogLevel.None)]
    [InlineData(null, null, "None", 0, LogLevel.None)]
    public void OnlyEnabledSinksWithALevelAreAdded(string? loggerEnabled, string? sinkEnabled, string level, int expectedSinks, LogLevel expectedMinimalLevel)
    {
        // A null value leaves Enabled without a value. In the cases, a missing Enabled counts as
        // enabled, and false at either the logger or the sink level drops the sink. A sink at
        // level None is dropped as well. With no sink left, MinimalLogLevel stays None; with the
        // single sink at Everything, it becomes Trace.
        AppConfigManager.ConfigureOptions(options => options.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ApplicationName"] = "VELTETOR.Utils.Tests",
            ["ElrivioLogger:Enabled"] = loggerEnabled,
            ["ElrivioLogger:Sinks:Debug:Factory"] = "DebugLogSinkFactory",
            ["ElrivioLogger:Sinks:Debug:Enabled"] = sinkEnabled,
            ["ElrivioLogger:Sinks:Debug:Level"] = level,
        }));

        ElrivioLoggerFactory.CreateFactory(logging => logging.LoadFromAppSettings());

        Assert.Equal(expectedSinks, ElrivioLoggerFactory.Options.Sinks.Count);
        Assert.Equal(expectedMinimalLevel, ElrivioLoggerFactory.Options.MinimalLogLevel);
    }
}
