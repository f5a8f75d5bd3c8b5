namespace VELTETOR.Enterprise.Xpo.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.Persistent.Validation;

    /// <summary>
    /// The validation contexts (for example "Save") and the result type of a rule or of a
    /// validation request. A rule runs for a request when they share a context and the rule's result
    /// type is at least as severe as the request's minimal result type.
    /// </summary>
    public sealed class ValidationContextIdentifier
    {
        private static readonly char[] _separators = { ';', ',' };
        private readonly HashSet<string> _contexts;

        /// <summary>
        /// The contexts are split on ';' and ',' and compared ignoring case.
        /// </summary>
        public ValidationContextIdentifier(string contextIds, ValidationResultType resultType)
        {
            _contexts = new HashSet<string>(
                (contextIds ?? string.Empty).Split(_separators, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0),
                StringComparer.OrdinalIgnoreCase);
            ResultType = resultType;
        }

        public ValidationResultType ResultType { get; }

        /// <summary>
        /// True when the requested identifier names one of these contexts and these results are not
        /// less severe than the requested minimal result type.
        /// </summary>
        public bool HasContext(ValidationContextIdentifier requested)
        {
            if (requested == null)
            {
                return false;
            }

            return GetSeverity(ResultType) >= GetSeverity(requested.ResultType) && _contexts.Overlaps(requested._contexts);
        }

        private static int GetSeverity(ValidationResultType resultType)
        {
            switch (resultType)
            {
                case ValidationResultType.Error:
                    return 3;
                case ValidationResultType.Warning:
                    return 2;
                default:
                    return 1;
            }
        }
    }
}
