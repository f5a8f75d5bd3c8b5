using System.Collections.Generic;

namespace Installer.Framework
{
    /// <summary>
    /// Reading settings files named by their path.
    /// </summary>
    internal static class YamlExtensions
    {
        /// <summary>
        /// The settings of the deployment YAML at this path, as <see cref="YamlParser.GetYamlValue"/>
        /// reads them; an empty dictionary when the file is missing or unreadable.
        /// </summary>
        public static Dictionary<string, object> GetYamlValue(this string yamlFilePath)
        {
            return YamlParser.GetYamlValue(yamlFilePath);
        }
    }
}
