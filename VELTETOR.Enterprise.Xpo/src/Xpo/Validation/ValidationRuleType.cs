namespace VELTETOR.Enterprise.Xpo.Validation
{
    /// <summary>
    /// Basic business rule types supported in validation.
    /// </summary>
    public enum ValidationRuleType
    {
        /// <summary>
        /// Rule is part of a group of by DevExpress known checks.
        /// </summary>
        CleanDevExpress = 0x00,

        /// <summary>
        /// Required field rule.
        /// </summary>
        RuleRequiredField = 0x01,

        /// <summary>
        /// Rule criteria rule.
        /// </summary>
        RuleCriteria = 0x02,

        /// <summary>
        /// Uniqueness rule.
        /// </summary>
        RuleUnique = 0x03,

        /// <summary>
        /// Valid criteria rule.
        /// </summary>
        RuleValidCriteria = 0x04,
    }
}
