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
        Invalid,
        /// <summary>
        /// Names the Win callers use: Success and Ok for Valid, Error and Fatal for Invalid.
        /// </summary>
        Success = Valid,
        Ok = Valid,
        Error = Invalid,
        Fatal = Invalid
    }
}
