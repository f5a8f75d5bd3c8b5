/*
 * Turns a DevExpress validation exception into readable text: a header line with the overall
 * result state, then one formatted block for each rule result whose state is Invalid. Both
 * overloads end up in the two-argument method.
 */
namespace VELTETOR.Enterprise;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using DevExpress.Persistent.Validation;
using System;
using System.Text;

public static class XafValidationExtension
{
    /// <summary>
    /// String output of the ValidationException
    /// </summary>
    /// <param name="validationException"></param>
    /// <returns>String Representation of the validationException</returns>
    public static string ValidationExceptionToString(this ValidationException validationException)
    {
        return validationException.ValidationExceptionToString(false);
    }

    public static string ValidationExceptionToString(this ValidationException validationException, bool invalidOnly)
    {
        StringBuilder builder = new();
        // The header format gets the aggregate state and a newline as its two arguments.
        builder.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_XafValidationExtension_ValidationExceptionToString_ResultFormat, validationException.Result.State, Environment.NewLine);
        foreach (var result in validationException.Result.Results)
        {
            if (result.State == ValidationState.Invalid)
            {
                // The target's type name and Guid fall back to null when the target is missing or
                // is not an IGuidIdentifiedObject, so formatting still works for such results.
                builder.AppendFormat(
                    LocalizationResource.VELTETOR_ELRIVIO_XafValidationExtension_ValidationExceptionToString_Format,
                    Environment.NewLine,
                    result.Rule.Id,
                    result.RuleName,
                    result.ErrorMessage,
                    result.Target is not null ? result.Target.GetType().FullName : null,
                    result.Target is IGuidIdentifiedObject identify ? identify.Guid : (Guid?)null,
                    result.ContextId.ToString(),
                    result.State);
            }
        }
        // When no result is Invalid, only the header is returned.
        return builder.ToString();
    }
}
