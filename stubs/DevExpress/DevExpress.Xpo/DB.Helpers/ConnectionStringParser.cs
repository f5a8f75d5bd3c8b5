// Stands in for DevExpress.Xpo.DB.Helpers.ConnectionStringParser (the parts of a "name=value;..." connection string),
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpo.DB.Helpers
{
    public class ConnectionStringParser
    {
        private readonly List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();

        public ConnectionStringParser(string connectionString)
        {
            foreach (var part in (connectionString ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                if (equals > 0)
                {
                    parts.Add(new KeyValuePair<string, string>(part.Substring(0, equals).Trim(), part.Substring(equals + 1).Trim()));
                }
            }
        }

        public bool PartExists(string partName) => parts.Any(p => string.Equals(p.Key, partName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The value of the part; an empty string when there is none.</summary>
        public string GetPartByName(string partName) =>
            parts.FirstOrDefault(p => string.Equals(p.Key, partName, StringComparison.OrdinalIgnoreCase)).Value ?? string.Empty;
    }
}
