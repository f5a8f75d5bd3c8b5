/*
 * Contract for a wizard page: set up on entry and choose the next page.
 */
namespace Installer.Controls
{
    public interface IWizardControl
    {
        PagNextResult GetNextPage(bool isNext);

        void PageInit();
    }
}
