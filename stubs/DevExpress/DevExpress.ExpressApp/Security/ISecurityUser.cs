// Stands in for DevExpress.ExpressApp.Security.ISecurityUser (a user the XAF security system knows), written from this
// project's callers.
namespace DevExpress.ExpressApp.Security
{
    /// <summary>A user of the application.</summary>
    public interface ISecurityUser
    {
        string UserName { get; }

        bool IsActive { get; }
    }
}
