/*
 * Enumerates three element kinds: business objects, actions and enums.
 */
namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

public enum ElementWithMissingImageType
{
    BusinessObject,
    Action,
    Enum
}
