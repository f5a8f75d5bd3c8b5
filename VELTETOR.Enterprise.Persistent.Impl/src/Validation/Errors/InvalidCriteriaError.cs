using System;
namespace VELTETOR.Enterprise.Validation.Errors
{
    /// <summary>
    /// ValidationError for invalid criteria.
    /// </summary>
    public class InvalidCriteriaError : ApplicationValidationError
    {
        /// <summary>
        /// Target criteria.
        /// </summary>
        /// <value>string</value>
        public string Criteria { get; }
        /// <summary>
        /// Creates a new InvalidCriteriaError instance.
        /// </summary>
        /// <param name="propertyName">Target property name.</param>
        /// <param name="criteria">Target criteria.</param>
        /// <param name="exception">Optional exception.</param>
        public InvalidCriteriaError(string propertyName, string criteria, Exception? exception = null)
        {
            // Invalid criteria are always fatal, and the exception text, when present, follows on
            // a new line.
            Exception = exception;
            Criteria = criteria;
            PropertyName = propertyName;
            IsFatalError = true;
        }
        /// <summary>
        /// Object as plain text.
        /// </summary>
        /// <returns>Plain text.</returns>
        public override string ToPlainText()
        {
            // ReSharper disable once UseStringInterpolation
            return $"Invalid criteria. Criteria: {Criteria}. Property Name: {PropertyName}. Is fatal error: {IsFatalError}.{Environment.NewLine}{Exception?.ToString()}";
        }
    }
}
