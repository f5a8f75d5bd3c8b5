namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    using System;
    using System.ComponentModel;
    using DevExpress.Data.Filtering;

    /// <summary>
    /// Represents the operator that allows to get the current user recipient guid in the database queries.
    /// </summary>
    public class CurrentUserRecipientGuidOperator : ICustomFunctionOperator
    {
        /// <summary>
        /// This type has no static constructor or Register method, so nothing in this file
        /// registers it under this name.
        /// </summary>
        public const string OperatorName = "CurrentUserRecipientGuid";

        /// <summary>
        /// Gets or sets the current user recipient guid.
        /// </summary>
        /// <value>
        /// The current user recipient guid.
        /// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Guid? CurrentUserRecipientGuid { get; set; }

        /// <inheritdoc />
        public string Name => OperatorName;

        /// <inheritdoc />
        public object Evaluate(params object[] operands)
        {
            // Operands are ignored. The result is the shared static value, which is null until it
            // is assigned.
            return CurrentUserRecipientGuid;
        }

        /// <inheritdoc />
        public Type ResultType(params Type[] operands)
        {
            return typeof(Guid?);
        }
    }
}
