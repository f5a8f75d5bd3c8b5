// Stands in for DevExpress.ExpressApp.Localization (the texts of the framework's exceptions), written from this
// project's callers.
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.ExpressApp.Localization
{
    /// <summary>The framework's exceptions whose messages a localizer gives.</summary>
    public enum ExceptionId
    {
        UnableToConductValidationWithRuleSetBecauseOfNonexistentPropert
    }

    /// <summary>The messages of the framework's exceptions (in English), with {0}-style places for their arguments.</summary>
    public class SystemExceptionResourceLocalizer
    {
        internal static readonly IReadOnlyDictionary<ExceptionId, string> Messages = new Dictionary<ExceptionId, string>
        {
            [ExceptionId.UnableToConductValidationWithRuleSetBecauseOfNonexistentPropert] =
                "Unable to conduct validation with the '{0}' rule: the '{1}' property does not exist in the '{2}' type.",
        };
    }

    /// <summary>Formats an exception message of the localizer <typeparamref name="TLocalizer"/>.</summary>
    public static class ExceptionLocalizerTemplate<TLocalizer, TExceptionId>
        where TLocalizer : SystemExceptionResourceLocalizer
        where TExceptionId : struct
    {
        public static string GetExceptionMessage(TExceptionId exceptionId, params object[] args)
        {
            var template = exceptionId is ExceptionId id && SystemExceptionResourceLocalizer.Messages.TryGetValue(id, out var text)
                ? text
                : exceptionId.ToString();
            return args == null || args.Length == 0 ? template : string.Format(CultureInfo.CurrentCulture, template, args);
        }
    }
}
