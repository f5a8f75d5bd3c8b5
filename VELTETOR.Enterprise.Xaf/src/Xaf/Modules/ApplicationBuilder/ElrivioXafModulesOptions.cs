namespace VELTETOR.Enterprise.Xaf.Modules.ApplicationBuilder
{
    public class ElrivioXafModulesOptions
    {
        public ElrivioXafModuleOptions Localization { get; } = new ElrivioXafModuleOptions();
        public ElrivioXafModuleOptions Workflow { get; } = new ElrivioXafModuleOptions();
        /// <summary>
        /// Option names match the module properties in ElrivioXafModules.
        /// </summary>
        public ElrivioCustomSchemaModuleOptions CustomProperties { get; } = new ElrivioCustomSchemaModuleOptions();
    }
}
