/*
 * Lets an object report, through a method call, whether regular deletion is allowed.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IRegularDeletingAllowable
    {
        bool IsRegularDeletingAllowed();
    }
}
