/*
 * Lets a caller show or hide an edit container bar.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.UI
{

    public interface IContainerBarVisibility
    {
        void SetEditContainerBarVisibility(bool isVisible);
    }
}
