/*
 * Reads and rewrites a deployment YAML file whose root "properties" key holds a list of single-key
 * mappings. GetYamlValue flattens that list into a dictionary, pulls connection and encryption
 * settings out of the "global-config" list of "Name: [value]" strings, and derives
 * installer-BaseDir from the desktop output directory. SetYamlValue takes such a dictionary back,
 * rereads the same file, overwrites matching entries, rebuilds "global-config" from the flattened
 * keys, appends new keys, sorts the list and writes it out. Both go through DeserializeYaml and
 * SerializeYaml, so each call works on the file's current contents and no state is shared.
 */
using System.Diagnostics;
using System.Dynamic;
using System.Text.RegularExpressions;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using Installer.Localization;
namespace Installer.Framework
{
    internal static partial class YamlParser
    {
        /// <summary>
        /// A missing file gives an empty object, so GetYamlValue returns an empty dictionary and
        /// SetYamlValue starts a new properties list. The type checks elsewhere rely on YamlDotNet
        /// loading nested mappings as Dictionary&lt;object, object&gt; and sequences as
        /// List&lt;object&gt;.
        /// </summary>
        public static ExpandoObject DeserializeYaml(string yamlFilePath)
        {
            if (!File.Exists(yamlFilePath))
            {
                return new ExpandoObject();
            }

            // Read YAML file
            var yamlContent = File.ReadAllText(yamlFilePath);

            // Use YamlDotNet to deserialize YAML to ExpandoObject
            var deserializer = new DeserializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();
            return deserializer.Deserialize<ExpandoObject>(yamlContent);
        }

        /// <summary>
        /// Default values are left out of the output, QuotedString values are written single-quoted
        /// through QuotedStringConverter, and sequence items are indented under their key; the file
        /// is overwritten as a whole.
        /// </summary>
        public static void SerializeYaml(dynamic yamlObject, string yamlFilePath)
        {
            // Create YAML serializer
            var serializer = new SerializerBuilder()
                .ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitDefaults)
                .WithTypeConverter(new QuotedStringConverter())
                 .WithIndentedSequences()  
                 .Build();

            // Serialize object to YAML
            var yamlContent = serializer.Serialize(yamlObject);

            // Write YAML file
            File.WriteAllText(yamlFilePath, yamlContent);
        }

        public static Dictionary<string, object> GetYamlValue(string yamlFilePath)
        {
            try
            {
                // Deserialize the YAML file into ExpandoObject
                var expando = DeserializeYaml(yamlFilePath);
                // Initialize the result dictionary to hold key-value pairs from YAML
                var result = new Dictionary<string, object>();

                // Check if the root node contains a "properties" key (likely a list of configuration entries)
                var rootProperty = expando.FirstOrDefault(p => p.Key == "properties");
                // Anything other than a list under "properties", including a file without that
                // key, yields an empty dictionary with no installer-BaseDir.
                if (rootProperty.Value is List<object> propertyList)
                {
                    var baseDir = string.Empty; // Placeholder for a base directory path

                    // Process each dictionary entry in the "properties" list
                    foreach (var dictionary in propertyList.OfType<Dictionary<object, object>>())
                    {
                        // Ensure the dictionary is not empty
                        if (dictionary.Count <= 0) continue;
                        // Get the first key in the dictionary (the config node name)
                        var nodeName = dictionary.Keys.FirstOrDefault() as string;
                        // Get the corresponding value (could be a string, list, or any other type)
                        var nodeValue = dictionary.Values.FirstOrDefault();
                        // Skip if the key is invalid
                        if (nodeName == null)
                        {
                            continue;
                        }

                        // Only the first key of each entry is read; a null value becomes an empty
                        // string, and a later entry with the same key overwrites an earlier one.
                        NecessaryProcessYamlProperty(nodeName, nodeValue ?? string.Empty, ref baseDir, result);
                    }

                    // If no base directory was stored, use the one derived from the desktop output directory
                    if (!result.ContainsKey("installer-BaseDir"))
                    {
                        // When no desktop-outputdir string was seen, baseDir is still empty here,
                        // so installer-BaseDir is stored as an empty string.
                        result["installer-BaseDir"] = baseDir;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any parse or IO error is written to the console and reported as an empty
                // dictionary, the same result a missing file gives.
                Console.WriteLine(string.Format(LocalizationResource.YAMLLoadError, ex.Message));
                return new Dictionary<string, object>(); // Return an empty dictionary on error
            }
        }

        /// <summary>
        /// Only strings and lists are stored, and other values such as nested mappings are dropped.
        /// For example, 'C:\Apps\Desktop' under desktop-outputdir is stored without its surrounding
        /// single quotes, while baseDir gets PathTools.GetParentDirectoryPath of the untrimmed
        /// value.
        /// </summary>
        private static void NecessaryProcessYamlProperty(string key, object valueObj, ref string baseDir, Dictionary<string, object> properties)
        {
            switch (valueObj)
            {
                // Case: the YAML value is a plain string
                case string strValue when key == "desktop-outputdir":
                    properties[key] = strValue.Trim('\'');
                    baseDir = PathTools.GetParentDirectoryPath(strValue);
                    break;
                case string strValue:
                    properties[key] = strValue.Trim('\'');
                    break;
                // The global-config list itself is not stored; only the settings extracted from it
                // are.
                case List<object> listValue when key == "global-config":
                    // Special case: "global-config" value
                    ProcessGlobalConfig(listValue, properties);
                    break;
                case List<object> listValue:
                    // If the YAML value is a list, store it directly
                    properties[key] = listValue;
                    break;
            }
        }

        // Extracts specific values from "global-config" YAML list and places them into the properties dictionary
        private static void ProcessGlobalConfig(object valueObj, Dictionary<string, object> properties)
        {
            if (valueObj is List<object> globalConfigList)
            {
                foreach (var item in globalConfigList)
                {
                    var configEntry = item?.ToString() ?? string.Empty;
                    if (configEntry.StartsWith("ConnectionString.ConnectionString"))
                    {
                        properties["ConnectionString"] = ExtractValueFromConfigEntry(configEntry);
                    }
                    else if (configEntry.StartsWith("ConnectionString.ProviderName"))
                    {
                        properties["ProviderName"] = ExtractValueFromConfigEntry(configEntry);
                    }
                    else if (configEntry.StartsWith("appSettings.IsUseConnectionStringEncryptionEnabled"))
                    {
                        var isEncryptionEnabled = ExtractValueFromConfigEntry(configEntry);
                        // The flag is stored only when the bracketed text parses as a bool, so a
                        // malformed value leaves the key absent.
                        if (bool.TryParse(isEncryptionEnabled, out var parsedBool))
                        {
                            properties["IsUseConnectionStringEncryptionEnabled"] = parsedBool;
                        }
                    }
                    else if (configEntry.StartsWith("appSettings.ConnectionStringEncryptionProvider"))
                    {
                        var value = ExtractValueFromConfigEntry(configEntry);
                        properties["ConnectionStringEncryptionProvider"] = value;
                    }
                    else if (configEntry.StartsWith("appSettings.ConnectionStringEncryption"))
                    {
                        // This branch is reached only by entries the longer provider prefix above
                        // did not catch, because that prefix begins with this one; tested in the
                        // other order, provider entries would land under
                        // ConnectionStringEncryption.
                        var value = ExtractValueFromConfigEntry(configEntry);
                        properties["ConnectionStringEncryption"] = value;
                    }
                }
            }
        }

        public static void SetYamlValue(Dictionary<string, object> properties, string yamlFilePath)
        {
            // Entries whose keys are not in properties keep the values currently in the file.
            var expandoObject = DeserializeYaml(yamlFilePath) ?? new ExpandoObject();
            IDictionary<string, object> expandoDict = expandoObject;

            if (!expandoDict.ContainsKey("properties"))
            {
                expandoDict["properties"] = new List<object>();
            }

            var rootProperty = expandoObject!.FirstOrDefault(p => p.Key == "properties");

            if (rootProperty.Value is List<object> propertyList)
            {
                foreach (var item in propertyList)
                {
                    if (item is not Dictionary<object, object> dictionary) continue;
                    // The keys are copied first: on .NET Framework even updating the value of an
                    // existing key ends an enumeration of the dictionary's keys.
                    foreach (var key in dictionary.Keys.OfType<string>().ToList())
                    {
                        // A key present in properties overwrites the stored value as it is. That
                        // includes a global-config value given directly, which then skips the
                        // rebuild below.
                        if (properties.TryGetValue(key, out var value))
                        {
                            dictionary[key] = value;
                            continue;
                        }

                        // Handle the "global-config" section specifically
                        if (key == "global-config" && properties.TryGetValue("ConnectionString", out var connectionString) && properties.TryGetValue("ProviderName", out var providerName))
                        {
                            // global-config is rebuilt only when properties holds both
                            // ConnectionString and ProviderName; otherwise the file's list stays
                            // as it is. The flag may arrive as a bool or a string and defaults to
                            // false.
                            var isEncryptionEnabled = false;
                            if (properties.TryGetValue("IsUseConnectionStringEncryptionEnabled", out var encryptValue))
                            {
                                if (encryptValue is bool boolValue)
                                {
                                    isEncryptionEnabled = boolValue;
                                }
                                else if (encryptValue is string strValue && bool.TryParse(strValue, out var parsedBool))
                                {
                                    isEncryptionEnabled = parsedBool;
                                }
                            }

                            // Construct the YAML-like structure for the global-config key
                            var newProperties = new List<string>
                        {
                            $"appSettings.IsUseConnectionStringEncryptionEnabled: [{isEncryptionEnabled.ToString().ToLower()}]",
                            $"ConnectionString.ConnectionString: [{connectionString}]",
                            $"ConnectionString.ProviderName: [{providerName}]",
                        };

                            // Add encryption provider and string if they exist
                            if (properties.TryGetValue("ConnectionStringEncryption", out var connectionStringEncryption) && connectionStringEncryption is string encryptionString && !string.IsNullOrWhiteSpace(encryptionString))
                            {
                                // The optional encryption entries follow the three fixed ones and
                                // are added only for non-blank strings. Each written "Name:
                                // [value]" string is read back by ProcessGlobalConfig into the
                                // same key; a true flag, for example, is written as
                                // appSettings.IsUseConnectionStringEncryptionEnabled: [true].
                                newProperties.Add($"appSettings.ConnectionStringEncryption: [{encryptionString}]");
                            }

                            if (properties.TryGetValue("ConnectionStringEncryptionProvider", out var connectionStringEncryptionProvider) && connectionStringEncryptionProvider is string providerString && !string.IsNullOrWhiteSpace(providerString))
                            {
                                newProperties.Add($"appSettings.ConnectionStringEncryptionProvider: [{providerString}]");
                            }

                            dictionary[key] = newProperties;
                        }
                    }
                }

                // Snapshot of the mapping entries, taken before any new ones are appended, used to
                // tell which keys the file already has.
                var configWithList = propertyList
                    .Where(w => w is Dictionary<object, object>)
                    .Cast<Dictionary<object, object>>()
                    .ToList();

                foreach (var item in properties)
                {
                    var existConfigWithList = configWithList.FirstOrDefault(f => f.TryGetValue(item.Key, out _));
                    if (existConfigWithList != null && existConfigWithList.TryGetValue(item.Key, out _))
                    {
                        continue;
                    }

                    if (item.Value == null || string.IsNullOrEmpty(item.Value.ToString()))
                    {
                        continue;
                    }

                    // The five flattened global-config keys never become top-level entries; they
                    // exist only inside the global-config list.
                    switch (item.Key)
                    {
                        case "ConnectionString":
                        case "ProviderName":
                        case "IsUseConnectionStringEncryptionEnabled":
                        case "ConnectionStringEncryption":
                        case "ConnectionStringEncryptionProvider":
                            continue;
                    }

                    // A new key is appended in the same single-key mapping shape that GetYamlValue
                    // reads.
                    Dictionary<object, object> valueWithList = new() { { item.Key, item.Value } };
                    propertyList.Add(valueWithList);
                }

                var stringEndSortedParam = new[]
                    {
                        "global-config",
                        "desktop-config",
                        "adminconsole-config",
                        "taskserver-config",
                        "webapi-config",
                        "portal-config"
                    };
                // Sorting by (isSection, key) puts false before true, so ordinary keys come first
                // in alphabetical order and the six section keys come last. The sections are also
                // alphabetical among themselves, not in the array's order: adminconsole-config,
                // desktop-config, global-config, portal-config, taskserver-config, webapi-config.
                // List items that are not mappings are not carried into the result.
                var propertyListSorted = propertyList.OfType<Dictionary<object, object>>()
                    .OrderBy(d =>
                    {
                        var key = d.Keys.FirstOrDefault()?.ToString();
                        return (stringEndSortedParam.Contains(key), key);
                    })
                    .Cast<object>() // Convert to IEnumerable<object>
                    .ToList();

                // Assign the sorted list back to expandoDict
                expandoDict["properties"] = propertyListSorted;
            }

            // The file is written back even when its "properties" value was not a list and nothing
            // above ran.
            SerializeYaml(expandoObject, yamlFilePath);
        }

        /// <summary>
        /// Each pattern removes a key from its name through the next ';', ignoring case; a pair at
        /// the very end without a trailing ';' is not matched.
        /// </summary>
        [GeneratedRegex(@"XpoProvider=[^;]+;", RegexOptions.IgnoreCase)]
        internal static partial Regex XpoProviderRegex();

        [GeneratedRegex(@"Initial Catalog=[^;]+;", RegexOptions.IgnoreCase)]
        internal static partial Regex InitialCatalogRegex();

        [GeneratedRegex(@"Database=[^;]+;", RegexOptions.IgnoreCase)]
        internal static partial Regex DatabaseRegex();

        [GeneratedRegex(@";+")]
        internal static partial Regex SemicolonRegex();

        /// <summary>
        /// Strips the provider and database-name pairs, collapses runs of ';' and trims ';' and
        /// spaces at both ends. For example, "XpoProvider=P;Data Source=S;Initial Catalog=C;User
        /// ID=U;" becomes "Data Source=S;User ID=U".
        /// </summary>
        public static string CleanConnectionString(string connectionString)
        {
            connectionString = XpoProviderRegex().Replace(connectionString, "");
            connectionString = InitialCatalogRegex().Replace(connectionString, "");
            connectionString = DatabaseRegex().Replace(connectionString, "");
            connectionString = SemicolonRegex().Replace(connectionString, ";").Trim(';', ' ');
            return connectionString;
        }

        /// <summary>
        /// Returns the text between the first '[' and the last ']', so "Name: [a[b]]" gives "a[b]"
        /// and "Name: []" gives an empty string.
        /// </summary>
        private static string ExtractValueFromConfigEntry(string configEntry)
        {
            var startBracket = configEntry.IndexOf('[') + 1;
            var endBracket = configEntry.LastIndexOf(']');
            return startBracket >= 0 && endBracket > startBracket
                ? configEntry[startBracket..endBracket]
                : string.Empty;
        }

        /// <summary>
        /// Appends key and value as a single-key mapping, the entry shape of the properties list; a
        /// List&lt;string&gt; value is stored the same way.
        /// </summary>
        private static void AddNewProperty(List<object> properties, string key, object value)
        {
            if (value is List<string> listValue)
            {
                properties.Add(new Dictionary<object, object> { { key, listValue } });
            }
            else
            {
                properties.Add(new Dictionary<object, object> { { key, value } });
            }
        }

    }

    /// <summary>
    /// Marks a string that QuotedStringConverter writes single-quoted.
    /// </summary>
    internal class QuotedString(string value)
    {
        public string Value { get; set; } = value;
    }

    /// <summary>
    /// Handles only QuotedString. Reading takes one scalar's text, writing emits it single-quoted,
    /// and any other value passed to WriteYaml throws InvalidCastException.
    /// </summary>
    internal class QuotedStringConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            return type == typeof(QuotedString);
        }

        public object ReadYaml(IParser parser, Type type,ObjectDeserializer rootDeserializer)
        {
            var scalar = parser.Consume<Scalar>(); // 解析为 Scalar 类型
            return new QuotedString(scalar.Value); // 创建 QuotedString 对象
        }

        public void WriteYaml(IEmitter emitter, object? value, Type type, ObjectSerializer serializer)
        {
            if (value is QuotedString quoted)
            {
                // Set style to Single Quoted and write string value
                var scalar = new Scalar(null, null, quoted.Value, ScalarStyle.SingleQuoted, true, false);
                emitter.Emit(scalar);
            }
            else
            {
                throw new InvalidCastException(LocalizationResource.YamlParser_ValueNotQuotedStringType);
            }
        }
    }
}
