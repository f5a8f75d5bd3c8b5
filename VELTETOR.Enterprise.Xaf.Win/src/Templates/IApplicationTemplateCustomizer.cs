/*
 * Single hook that receives a TemplateDescriptor so it can adjust a template's setup.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface IApplicationTemplateCustomizer
	{
		void CustomizeTemplate(TemplateDescriptor templateDescriptor);
	}
}
