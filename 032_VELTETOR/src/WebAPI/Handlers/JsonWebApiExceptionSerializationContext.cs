using VELTETOR.Utils.Exceptions;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json.Serialization;

namespace VELTETOR.WebAPI.Handlers
{
    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, WriteIndented = false, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonSerializable(typeof(IValidationResultItem))]
    [JsonSerializable(typeof(IValidationResultItem[]))]
    [JsonSerializable(typeof(ProblemDetails))]
    public partial class JsonWebApiExceptionSerializationContext : JsonSerializerContext
    {
    }
}
