/*
 * Two ways navigation search matches: by whole Id or by Id suffix.
 */
namespace VELTETOR.Enterprise.Xaf.Win.UI
{
	public enum NavigationSearchType
	{
		Id,
		IdSuffix
	}
	}
