/*
 * Fluent wrappers over IApplicationBuilder that forward a factory, a build step or a prebuild step
 * to the builder and return it typed as its own T, so chained calls keep the concrete builder
 * type.
 */
using VELTETOR.Utils.ApplicationBuilder;

namespace VELTETOR.Utils
{
    public static class ApplicationBuilderExtension
    {
        public static T UseApplication<T>(this T builder, Func<object> createApplication)
            where T : IApplicationBuilder
        {
            builder.SetupCreateApplicationFunction(createApplication);
            return builder;
        }

        public static T AddBuildStep<T>(this T builder, Action step)
            where T : IApplicationBuilder
        {
            builder.RegisterBuildStep(step);
            return builder;
        }

        public static T AddPrebuildStep<T>(this T builder, Action step)
            where T : IApplicationBuilder
        {
            builder.RegisterPrebuildStep(step);
            return builder;
        }
    }


}
