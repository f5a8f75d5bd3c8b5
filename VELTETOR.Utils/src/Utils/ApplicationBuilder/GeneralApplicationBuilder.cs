namespace VELTETOR.Utils.ApplicationBuilder
{
    /// <summary>
    /// Builds an application of type <typeparamref name="TApplication"/>. <see cref="BuildApplication"/> runs the
    /// prebuild steps in the order they were registered, creates the application with the function set by
    /// <see cref="SetupCreateApplicationFunction(Func{object})"/>, then runs the build steps in the order they
    /// were registered. The steps stay registered, so every build runs all of them again.
    /// </summary>
    /// <typeparam name="TApplication">Type of the application.</typeparam>
    public abstract class GeneralApplicationBuilder<TApplication> : IApplicationBuilder
        where TApplication : class
    {
        private readonly List<Action> _prebuildSteps = new();
        private readonly List<Action<TApplication>> _buildSteps = new();
        private Func<object>? _createApplication;

        /// <inheritdoc />
        public void SetupCreateApplicationFunction(Func<object> createApplication)
        {
            _createApplication = createApplication;
        }

        /// <inheritdoc />
        public void RegisterBuildStep(Action step)
        {
            _buildSteps.Add(_ => step());
        }

        /// <summary>
        /// Registers a step that runs with the created application.
        /// </summary>
        public void RegisterBuildStep(Action<TApplication> step)
        {
            _buildSteps.Add(step);
        }

        /// <inheritdoc />
        public void RegisterPrebuildStep(Action step)
        {
            _prebuildSteps.Add(step);
        }

        /// <summary>
        /// Runs the prebuild steps, creates the application and runs the build steps on it.
        /// </summary>
        /// <exception cref="InvalidOperationException">No create function was set, or it returned no <typeparamref name="TApplication"/>.</exception>
        public TApplication BuildApplication()
        {
            if (_createApplication == null)
            {
                throw new InvalidOperationException($"The function creating the application is not set! Call {nameof(SetupCreateApplicationFunction)} (UseApplication) first.");
            }

            BeforePreBuildSteps();
            foreach (Action step in _prebuildSteps)
            {
                step();
            }
            AfterPreBuildSteps();

            TApplication application = ElrivioInvalidOperationException.ThrowIfNotType<TApplication>(_createApplication(), "createApplication()");

            BeforeBuildSteps(application);
            foreach (Action<TApplication> step in _buildSteps)
            {
                step(application);
            }
            AfterBuildSteps(application);

            return application;
        }

        /// <summary>
        /// Called before the prebuild steps run.
        /// </summary>
        protected virtual void BeforePreBuildSteps()
        {
        }

        /// <summary>
        /// Called after the prebuild steps, before the application is created.
        /// </summary>
        protected virtual void AfterPreBuildSteps()
        {
        }

        /// <summary>
        /// Called with the created application before the build steps run.
        /// </summary>
        protected virtual void BeforeBuildSteps(TApplication application)
        {
        }

        /// <summary>
        /// Called with the application after the build steps ran.
        /// </summary>
        protected virtual void AfterBuildSteps(TApplication application)
        {
        }
    }
}
