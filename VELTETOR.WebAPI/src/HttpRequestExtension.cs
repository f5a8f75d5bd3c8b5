using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace VELTETOR;

/// <summary>
/// Extension methods for the HttpRequest and IHeaderDictionary classes.
/// </summary>
public static class HttpRequestExtension
{
    /// <summary>
    /// Gets the WebApiAgent from the request headers.
    /// </summary>
    /// <param name="request">Request containing the WebApi-Agent</param>
    /// <returns>WebApiAgent</returns>
    public static VELTETOR.WebAPI.WebApiAgent? GetWebApiAgentFromRequest(this HttpRequest request)
    {
        return GetWebApiAgentFromRequest(request.Headers);
    }
    /// <summary>
    /// Gets the WebApiAgent from the request header dictionary.
    /// </summary>
    /// <param name="headers">Header containing the WebApi-Agent</param>
    /// <returns>WebApiAgent</returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static VELTETOR.WebAPI.WebApiAgent? GetWebApiAgentFromRequest(this IHeaderDictionary headers)
    {
        // The key lookup ignores case, so "webapi-agent" matches as well; only the first value of
        // a repeated header is used.
        StringValues? value = headers.FindValue("WebApi-Agent");
        // A missing header yields null, but a header present with a blank value throws instead.
        if (value is not null)
        {
            var valueAsString = value.Value.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(valueAsString))
            {
                throw new InvalidOperationException("WebApi-Agent in request header must have a value!");
            }
            // "App/1.2/x" gives application "App" and version "1.2"; any segments after the second
            // are dropped.
            var splittedValues = valueAsString.Split('/');
            if (splittedValues.Length == 1)
            {
                // No slash means no version, so an empty string is passed and Version stays null.
                return new VELTETOR.WebAPI.WebApiAgent(splittedValues[0], string.Empty);
            }
            else
            {
                return new VELTETOR.WebAPI.WebApiAgent(splittedValues[0], splittedValues[1]);
            }
        }
        return null;
    }
    /// <summary>
    /// Finds a value in the request header dictionary by key.
    /// </summary>
    /// <param name="dictionary">Header</param>
    /// <param name="key">What to search</param>
    /// <returns>Founded value or null</returns>
    public static StringValues? FindValue(this IHeaderDictionary dictionary, string key)
    {
        // A null or empty dictionary returns null, the same as a missing key, so callers cannot
        // tell them apart.
        if (dictionary != null && dictionary.Count > 0)
        {
            foreach (var value in dictionary)
            {
                // Invariant-culture, case-insensitive comparison; the first matching key wins.
                if (value.Key?.Equals(key, StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return value.Value;
                }
            }
        }
        return null;
    }
}
