namespace VELTETOR.Utils.ApplicationBuilder
{
    /// <summary>
    /// Builder of an application object. Configuration is registered as steps that run only when the
    /// application is built: prebuild steps before the application object is created, build steps
    /// after it. Extension methods (<see cref="ApplicationBuilderExtension"/>, <c>UseElrivioAppConfiguration</c>,
    /// <c>UseElrivioLogging</c>...) add the steps.
    /// </summary>
    public interface IApplicationBuilder
    {
        /// <summary>
        /// Sets the function that creates the application object.
        /// </summary>
        void SetupCreateApplicationFunction(Func<object> createApplication);

        /// <summary>
        /// Registers a step that runs after the application object is created.
        /// </summary>
        void RegisterBuildStep(Action step);

        /// <summary>
        /// Registers a step that runs before the application object is created.
        /// </summary>
        void RegisterPrebuildStep(Action step);
    }
}
