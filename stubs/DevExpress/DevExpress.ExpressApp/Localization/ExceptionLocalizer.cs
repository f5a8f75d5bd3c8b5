// Stands in for DevExpress.ExpressApp.Localization (the texts of the framework's exceptions), written from this
// project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.ExpressApp.Localization
{
    /// <summary>The framework's exceptions whose messages a localizer gives.</summary>
    public enum ExceptionId
    {
        UnableToConductValidationWithRuleSetBecauseOfNonexistentPropert,
        CannotAccessTheApplicationServerFolder
    }

    /// <summary>The messages of the framework's exceptions (in English), with {0}-style places for their arguments.</summary>
    public class SystemExceptionResourceLocalizer
    {
        protected internal virtual IReadOnlyDictionary<Enum, string> Texts { get; } = new Dictionary<Enum, string>
        {
            [ExceptionId.UnableToConductValidationWithRuleSetBecauseOfNonexistentPropert] =
                "Unable to conduct validation with the '{0}' rule: the '{1}' property does not exist in the '{2}' type.",
            [ExceptionId.CannotAccessTheApplicationServerFolder] =
                "Cannot access the application server folder. The application cannot be updated.",
        };
    }

    /// <summary>Formats an exception message of the localizer <typeparamref name="TLocalizer"/>.</summary>
    public class ExceptionLocalizerTemplate<TLocalizer, TExceptionId>
        where TLocalizer : SystemExceptionResourceLocalizer, new()
        where TExceptionId : struct, Enum
    {
        private static readonly TLocalizer Localizer = new TLocalizer();

        protected ExceptionLocalizerTemplate() { }

        /// <summary>The localizer in use; an activated localizer puts itself here.</summary>
        public static TLocalizer Instance { get; set; }

        public static string GetExceptionMessage(TExceptionId exceptionId, params object[] args)
        {
            var template = (Instance ?? Localizer).Texts.TryGetValue(exceptionId, out var text)
                ? text
                : exceptionId.ToString();
            return args == null || args.Length == 0 ? template : string.Format(CultureInfo.CurrentCulture, template, args);
        }
    }
}

namespace DevExpress.ExpressApp.Localization
{
    /// <summary>The localizers of user-visible exception messages that modules register.</summary>
    public static class ExceptionLocalizer
    {
        private static readonly List<SystemExceptionResourceLocalizer> localizers = new List<SystemExceptionResourceLocalizer>();

        public static IReadOnlyList<SystemExceptionResourceLocalizer> Localizers => localizers;

        /// <summary>Creates a localizer of the type (once) and adds it to the registered ones.</summary>
        public static void Register(Type localizerType)
        {
            lock (localizers)
            {
                if (!localizers.Exists(l => l.GetType() == localizerType))
                {
                    localizers.Add((SystemExceptionResourceLocalizer)Activator.CreateInstance(localizerType));
                }
            }
        }
    }
}
