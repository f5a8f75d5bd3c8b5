/*
 * Kinds of layout content: a group, a tabbed group, or a single property.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
	public enum LayoutContentType
	{
		Group,
		TabbedGroup,
		Property
	}
}
