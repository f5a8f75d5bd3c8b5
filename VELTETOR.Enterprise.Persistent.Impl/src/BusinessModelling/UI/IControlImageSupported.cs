/*
 * Lets an object supply the KnownImage shown on its control.
 */
namespace VELTETOR.Enterprise.BusinessModelling.UI
{
    public interface IControlImageSupported
    {
        KnownImage GetControlImage();
    }
}
