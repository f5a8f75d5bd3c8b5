using Microsoft.AspNetCore.Http;

namespace VELTETOR.Enterprise.WebAPI.Persistent.Helpers;

/// <summary>
/// Reading single values of a posted form.
/// </summary>
public static class FormCollectionExtensions
{
    /// <summary>
    /// The value of the form field, or null when the form has no such field.
    /// </summary>
    public static string GetValue(this FormCollection form, string key)
        => form.TryGetValue(key, out var values) ? values.ToString() : null;
}
