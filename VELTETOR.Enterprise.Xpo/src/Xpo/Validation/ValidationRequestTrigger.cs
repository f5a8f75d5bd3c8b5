namespace VELTETOR.Enterprise.Xpo.Validation
{
    /// <summary>
    /// Possible triggers for a validation request.
    /// </summary>
    public enum ValidationRequestTrigger
    {
        /// <summary>
        /// Initiated by a rule. This is the default.
        /// </summary>
        Commit = 1,

        /// <summary>
        /// Initiated by Custom Validation.
        /// </summary>
        Custom,

        /// <summary>
        /// Initiated by the user.
        /// </summary>
        Manual,

        /// <summary>
        /// Initiated right before the transaction is committed.
        /// </summary>
        BeforeTransactionCommit
    }
}
