/*
 * Which forms something targets: main, view, or both; Both is the zero value.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	public enum FormType
	{
		Both,
		Main,
		View
	}
}
