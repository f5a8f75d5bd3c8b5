namespace VELTETOR.Enterprise.Validation.Results
{
    /// <summary>
    /// The result of a validation check.
    /// </summary>
    public enum ValidationResult
    {
        Valid,
        /// <summary>
        /// Faulted means the check itself failed to run, unlike Invalid.
        /// </summary>
        Faulted,
        Invalid
    }
}
