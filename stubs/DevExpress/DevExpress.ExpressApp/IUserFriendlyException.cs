// Stands in for DevExpress.ExpressApp.IUserFriendlyException (marks an exception whose message is meant for the user),
// written from this project's callers: the web API's validation exception implements it; nothing reads a member.
namespace DevExpress.ExpressApp
{
    public interface IUserFriendlyException
    {
    }
}
