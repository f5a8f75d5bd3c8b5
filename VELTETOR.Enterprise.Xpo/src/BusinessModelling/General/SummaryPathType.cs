/*
 * Five path kinds with explicit values 0 to 4, so their numbers do not depend on member order.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public enum SummaryPathType
    {
        Property = 0,
        Association = 1,
        ManyToManyAssociation = 2,
        InfoExtenderToOwner = 3,
        OwnerToInfoExtender = 4,
    }
}
