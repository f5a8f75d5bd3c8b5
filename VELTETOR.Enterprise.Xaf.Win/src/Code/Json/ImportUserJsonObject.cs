/*
 * Holds one parsed JSON object with a name and its additional property values; the list starts
 * empty and cannot be replaced.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Json
{
    public class ImportUserJsonObject
    {
        public JsonObject JsonObject { get; set; }
        public string Name { get; set; }
        public List<ImportUserJsonAddtionalProperty> AddtionalProperties { get; } = new List<ImportUserJsonAddtionalProperty>();
    }
}
