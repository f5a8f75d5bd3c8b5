/*
 * Contract for an object extender with a single customization hook.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IBusinessObjectExtender
    {
        void CustomizeExtender();
    }
}
