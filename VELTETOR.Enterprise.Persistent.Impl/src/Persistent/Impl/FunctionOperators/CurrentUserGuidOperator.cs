namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    using System;
    using System.ComponentModel;

    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp.SystemModule;

    /// <summary>
    /// Represents the operator that allows evaluating the current user guid in the database queries.
    /// </summary>
    public class CurrentUserGuidOperator : ICustomFunctionOperator
    {
        public const string OperatorName = "CurrentUserGuid";

        /// <summary>
        /// The one instance shared by the static constructor and Register, so both hand the same
        /// object to the registries.
        /// </summary>
        private static readonly CurrentUserGuidOperator instance; // prevent the CurrentUserGuidOperator instance from garbage collection

        static CurrentUserGuidOperator()
        {
            instance = new CurrentUserGuidOperator();
            // Registration is skipped when a function with this name already exists, so a second
            // registrant causes no duplicate.
            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(instance);
            }
        }

        /// <summary>
        /// Gets or sets the current user guid.
        /// </summary>
        /// <value>
        /// The current user guid.
        /// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Guid? CurrentUserGuid { get; set; }

        /// <summary>
        /// Registers the current instance to allow filtering by 'CurrentUserGuid'.
        /// </summary>
        public static void Register()
        {
            // Calling this forces the static constructor to run first, then passes the same
            // instance to the XAF helper.
            CustomFunctionOperatorHelper.Register(instance);
        }

        /// <inheritdoc />
        public object Evaluate(params object[] operands)
        {
            // Operands are ignored. The result is the single static value shared by every caller,
            // and it is null until it is assigned.
            return CurrentUserGuid;
        }

        /// <inheritdoc />
        public string Name => OperatorName;

        /// <inheritdoc />
        public Type ResultType(params Type[] operands)
        {
            return typeof(Guid?);
        }
    }
}
