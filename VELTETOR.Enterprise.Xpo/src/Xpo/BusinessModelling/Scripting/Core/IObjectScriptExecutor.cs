namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core
{
    /// <summary>
    /// Service to execute validations defined in the BusinessModeling.
    /// Unlike batch rules, these validations are evaluated against a 
    /// particular object to maintain accurate state 
    /// in the Xpo. Our tests revealed that batch evaluations (using custom functions)
    /// do not work will and leads to several issues when we have uncommitted objects
    /// in Xpo in the object space.
    /// </summary>
    public interface IObjectScriptExecutor
    {
        /// <summary>
        /// The object is passed alongside the script so it is checked against its own state,
        /// including uncommitted changes in the object space.
        /// </summary>
        void Execute(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject obj, string scriptCode, string scriptIdentifier);
    }
}
