namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Validace vnoreneho objektu.
    /// </summary>
    public interface INestedValidation
    {
        /// <summary>
        /// A method, not a property, so implementers may compute the answer per call.
        /// </summary>
        bool IsNestedValidationEnabled();
    }
}
