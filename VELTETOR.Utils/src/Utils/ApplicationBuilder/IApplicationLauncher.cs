namespace VELTETOR.Utils.ApplicationBuilder
{
    /// <summary>
    /// Starts an application built by a <see cref="GeneralApplicationBuilder{TApplication}"/> and returns its exit code.
    /// </summary>
    /// <typeparam name="TApplication">Type of the application.</typeparam>
    public interface IApplicationLauncher<out TApplication>
        where TApplication : class
    {
        /// <summary>
        /// The application the launcher starts.
        /// </summary>
        TApplication Application { get; }

        /// <summary>
        /// Starts the application with the command line arguments; the result is the process exit code.
        /// </summary>
        int Start(string[] args);
    }
}
