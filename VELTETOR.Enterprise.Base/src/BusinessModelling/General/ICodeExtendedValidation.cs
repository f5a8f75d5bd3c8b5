/*
 * Nested validation contract that adds one hook to run code-extended validation.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface ICodeExtendedValidation : INestedValidation
    {
        void ExecuteCodeExtendedValidation();
    }
}
