using VELTETOR.Utils.ApplicationBuilder;

// The tests share the process-wide configuration and logger factory, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Utils.Tests;

/// <summary>
/// The application a program would build; the tests only need the builder to run its steps.
/// </summary>
public sealed class TestApplication
{
}

public sealed class TestApplicationBuilder : GeneralApplicationBuilder<TestApplication>
{
    public static TestApplicationBuilder Create() => new TestApplicationBuilder().UseApplication(() => new TestApplication());
}
