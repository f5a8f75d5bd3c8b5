/*
 * Popup editor styles Default, Standard and Excel, with Default as the zero value.
 */
namespace VELTETOR.Enterprise.Xaf.Win.UI
{

	public enum PopupEditorMode
	{
		Default,
		Standard,
		Excel
	}
}
