using VELTETOR.UniversalConsole;

namespace VELTETOR;

/// <summary>
/// Extension Methods for <see cref="ApplicationBuilder"/>.
/// </summary>
public static class ApplicationBuilderExtensionUniversalConsole
{
	/// <summary>
	/// Adds the given commands.
	/// </summary>
	/// <param name="builder">The builder.</param>
	/// <param name="commandRegister">The command register.</param>
	/// <returns></returns>
	public static T AddCommands<T>(this T builder, Action<IConsoleCommandRegister> commandRegister)
		where T : UniversalConsole.ApplicationBuilder.ConsoleApplicationBuilder
	{
		// The callback runs later, when the builder runs its registered build steps, not at this
		// call.
		builder.RegisterBuildStep(commandRegister);
		return builder;
	}

	/// <summary>
	/// Adds the data layer.
	/// </summary>
	/// <param name="builder">The builder.</param>
	/// <param name="commandRegister">The command register.</param>
	/// <returns></returns>
	public static T UseDataLayer<T>(this T builder, Action<IDataLayerConsole> commandRegister)
		where T : UniversalConsole.ApplicationBuilder.ConsoleApplicationBuilder
	{
		builder.RegisterBuildStep(commandRegister);
		return builder;
	}

	/// <summary>
	/// This action will be invoked before Main method is executed.
	/// </summary>
	public static T AddStartAction<T>(this T builder, Action<ConsoleApplication>? action)
		where T : UniversalConsole.ApplicationBuilder.ConsoleApplicationBuilder
	{
		// A null action is ignored here, unlike RegisterStartAction, which throws on null.
		if (action is not null)
		{
			builder.RegisterBuildStep(x => x.RegisterStartAction(action));
		}
		return builder;
	}

	/// <summary>
	/// This action will be invoked before Main method is executed.
	/// </summary>
	public static T AddStartAction<T>(this T builder, Action action)
		where T : UniversalConsole.ApplicationBuilder.ConsoleApplicationBuilder
	{
		// The parameterless action is wrapped so it can be stored with the actions that take the
		// application.
		builder.RegisterBuildStep(x => x.RegisterStartAction(action));
		return builder;
	}
}
