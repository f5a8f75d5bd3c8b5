namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    /// <summary>
    /// This class is responsible for managing the registration of function operators in the VELTETOR.Enterprise.Persistent.Impl assembly.
    /// </summary>
    public static class FunctionOperatorManagerImpl
    {
        /// <summary>
        /// Registers all function operators in the VELTETOR.Enterprise.Persistent.Impl assembly.
        /// </summary>
        public static void RegisterAll()
        {
            // Each Register call makes sure the type's static constructor has run, and that
            // constructor registers the function with CriteriaOperator.
            // IsWithinRelativeInterval.Register is empty and relies on that alone.
            IsCurrentUserInRoleByCodeOperator.Register();
            IsWithinRelativeInterval.Register();
            RemoveDiacriticsOperator.Register();
            CurrentUserGuidOperator.Register();
        }
    }
}
