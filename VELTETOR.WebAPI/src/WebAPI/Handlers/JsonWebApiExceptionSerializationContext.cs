using VELTETOR.Utils.Exceptions;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json.Serialization;

namespace VELTETOR.WebAPI.Handlers
{
    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, WriteIndented = false, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonSerializable(typeof(IValidationResultItem))]
    [JsonSerializable(typeof(IValidationResultItem[]))]
    [JsonSerializable(typeof(ProblemDetails))]
    // The handler puts WebApiException.Errors into ProblemDetails.Extensions["errors"].
    [JsonSerializable(typeof(List<string>))]
    public partial class JsonWebApiExceptionSerializationContext : JsonSerializerContext
    {
    }
}
