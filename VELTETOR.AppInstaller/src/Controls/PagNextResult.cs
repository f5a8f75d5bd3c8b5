/*
 * Carries a wizard page's answer to a navigation request: whether the move is allowed and,
 * optionally, which page type to show next.
 */
namespace Installer.Controls
{
    public class PagNextResult
    {
        public bool IsValid { get; set; }
        public Type? NextPageType { get; set; }

        public PagNextResult(bool isValid, Type nextPageType)
        {
            IsValid = isValid;
            NextPageType = nextPageType;
        }

        public PagNextResult(bool isValid)
        {
            IsValid = isValid;
        }
    }
}
