/*
 * Adds a prebuild step to an application builder. When the step runs, it creates options, lets the
 * caller register factories on them, and publishes them. A null action adds a step that does
 * nothing. The same builder is returned so calls can chain.
 */
using VELTETOR.Data.ApplicationBuilder;
using VELTETOR.Utils;
using VELTETOR.Utils.ApplicationBuilder;
using System;

namespace VELTETOR.Data
{
    public static class ApplicationBuilderExtension
    {
        public static T ConfigureAdoWrapper<T>(this T builder, Action<IAdoWrapperOptions>? action) where T : IApplicationBuilder
        {
            builder.AddPrebuildStep(() =>
            {
                if (action != null)
                {
                    AdoWrapperOptions options = new();
                    action.Invoke(options);
                    options.Build();
                }
            });
            return builder;
        }
    }
}
