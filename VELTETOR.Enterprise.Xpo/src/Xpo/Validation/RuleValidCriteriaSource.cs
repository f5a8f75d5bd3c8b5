using System;


namespace VELTETOR.Enterprise.Xpo.Validation
{
    /// <summary>
    /// Types of "Valid Criteria" rule sources.
    /// </summary>
    public enum RuleValidCriteriaSource
    {
        /// <summary>
        /// Source is unknown or not specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// Source is one of the additional criteria options.
        /// </summary>
        CriteriaOptions = 1,

        /// <summary>
        /// Source is a property at a particular path.
        /// </summary>
        Property = 2,

        /// <summary>
        /// Source is a type at a particular path.
        /// </summary>
        Type = 3,
        /// <summary>
        /// Source is the target type named by the property's CriteriaOptions.
        /// </summary>
        TargetTypeProperty = CriteriaOptions
    }
}
