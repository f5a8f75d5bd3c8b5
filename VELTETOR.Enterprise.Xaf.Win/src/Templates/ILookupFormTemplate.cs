/*
 * Form-level lookup template exposing its inner control template and able to close.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface ILookupFormTemplate:ILookupPopupFrameTemplate, IFrameTemplate
	{
		ILookupControlTemplate LookupControlTemplate { get; }
		void Close();
	}
}
