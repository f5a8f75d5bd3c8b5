/*
 * Configures how a ConsoleApplication is built. The command naming policy is held on the builder,
 * starting as DefaultNamingPolicy, and copied onto the application in BeforeBuildSteps. Whatever
 * policy the builder holds when that step runs is the one the application gets.
 */
using VELTETOR.UniversalConsole.Commands;
using VELTETOR.Utils;
using VELTETOR.Utils.ApplicationBuilder;

namespace VELTETOR.UniversalConsole.ApplicationBuilder;

/// <summary>
///     Builder for <see cref="ConsoleApplication" />
/// </summary>
public class ConsoleApplicationBuilder : GeneralApplicationBuilder<ConsoleApplication>
{
    private ICommandNamingPolicy NamingPolicy { get; set; } = new DefaultNamingPolicy();

    /// <inheritdoc />
    protected override void BeforeBuildSteps(ConsoleApplication application)
    {
        application.NamingPolicy = NamingPolicy;
    }

    /// <summary>
    ///     Changes naming policy
    /// </summary>
    public ConsoleApplicationBuilder SetCommandNamingPolicy(ICommandNamingPolicy policy)
    {
        // A null policy is rejected here, so this method never leaves the builder or the
        // application with a null naming policy.
        ArgumentNullException.ThrowIfNull(policy);
        NamingPolicy = policy;

        return this;
    }

    /// <summary>
    ///     Builder with a default <see cref="ConsoleApplication" />
    /// </summary>
    public static ConsoleApplicationBuilder CreateDefault()
    {
        return new ConsoleApplicationBuilder().UseApplication(createApplication: () => new ConsoleApplication());
    }
}
