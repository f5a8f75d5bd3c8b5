// Stands in for DevExpress.ExpressApp.Localization's resource localizers of user-visible exception messages
// (UserVisibleExceptionResourceLocalizer, IXafResourceManagerParameters, XafResourceManagerParameters), written from this
// project's callers: 027's validation localizer names the model group path and the embedded resource of its texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace DevExpress.ExpressApp.Localization
{
    /// <summary>Where a localizer finds its texts: a group of the application model and an embedded resource.</summary>
    public interface IXafResourceManagerParameters
    {
        string Name { get; }
        string[] ModelGroupPath { get; }
        string ResourceBaseName { get; }
        string ResourcePrefix { get; }
        Assembly ResourceAssembly { get; }
    }

    public class XafResourceManagerParameters : IXafResourceManagerParameters
    {
        public XafResourceManagerParameters(string name, string[] modelGroupPath, string resourceBaseName, string resourcePrefix, Assembly resourceAssembly)
        {
            Name = name;
            ModelGroupPath = modelGroupPath;
            ResourceBaseName = resourceBaseName;
            ResourcePrefix = resourcePrefix;
            ResourceAssembly = resourceAssembly;
        }

        public string Name { get; }
        public string[] ModelGroupPath { get; }
        public string ResourceBaseName { get; }
        public string ResourcePrefix { get; }
        public Assembly ResourceAssembly { get; }
    }

    /// <summary>
    /// The messages of user-visible exceptions, read by exception id from the embedded resource that
    /// <see cref="GetXafResourceManagerParameters"/> names; an id the resource lacks keeps the template's fallback.
    /// </summary>
    public abstract class UserVisibleExceptionResourceLocalizer : SystemExceptionResourceLocalizer
    {
        protected abstract IXafResourceManagerParameters GetXafResourceManagerParameters();

        /// <summary>Makes this instance the localizer its exception messages are read from.</summary>
        public abstract void Activate();

        protected internal override IReadOnlyDictionary<Enum, string> Texts => new ResourceTexts(GetXafResourceManagerParameters());

        private sealed class ResourceTexts : Dictionary<Enum, string>, IReadOnlyDictionary<Enum, string>
        {
            private readonly ResourceManager resources;
            private readonly string prefix;

            public ResourceTexts(IXafResourceManagerParameters parameters)
            {
                prefix = parameters?.ResourcePrefix ?? string.Empty;
                if (parameters?.ResourceAssembly != null && !string.IsNullOrEmpty(parameters.ResourceBaseName)
                    && Array.IndexOf(parameters.ResourceAssembly.GetManifestResourceNames(), parameters.ResourceBaseName + ".resources") >= 0)
                    resources = new ResourceManager(parameters.ResourceBaseName, parameters.ResourceAssembly);
            }

            bool IReadOnlyDictionary<Enum, string>.TryGetValue(Enum key, out string value)
            {
                value = resources?.GetString(prefix + key, CultureInfo.CurrentUICulture);
                return value != null;
            }
        }
    }
}
