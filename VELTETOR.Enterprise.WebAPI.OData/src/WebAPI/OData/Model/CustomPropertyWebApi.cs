/*
 * A web-facing shape of a custom property: key, value, code, raw value and category. DisplayFormat
 * and DataType can be set in code, but JsonIgnore keeps System.Text.Json from writing or reading
 * them.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System.Text.Json.Serialization;

namespace VELTETOR.Enterprise.WebAPI.OData.Model
{
    public class CustomPropertyWebApi
    {
        public string Key { get ; set; }

        public string Value { get; set; }

        public string Code { get; set; }

        public string RawValue { get; set; }
        
        public string Category { get; set; }

        [JsonIgnore]
        public string DisplayFormat { get; set; }

        [JsonIgnore]
        public CustomPropertyDataType? DataType { get; set; }
    }
}
