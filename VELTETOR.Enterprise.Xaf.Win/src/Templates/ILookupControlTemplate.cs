/*
 * Lookup popup frame template that also exposes the Form containing it.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface ILookupControlTemplate:ILookupPopupFrameTemplate, IFrameTemplate
	{
		public Form ParentForm { get; }
	}
}
