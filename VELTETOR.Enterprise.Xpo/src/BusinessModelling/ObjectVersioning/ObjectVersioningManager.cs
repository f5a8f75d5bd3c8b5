/*
 * Declares a public class that has no members.
 */
namespace VELTETOR.Enterprise.BusinessModelling.ObjectVersioning;

public class ObjectVersioningManager
{
}
