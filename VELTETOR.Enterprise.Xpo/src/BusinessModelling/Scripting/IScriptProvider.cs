/*
 * Gives read-only access to a single IScript through the Script property.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public interface IScriptProvider
    {
        IScript Script { get; }
    }
}
