/*
 * Extends XAF's frame template factory with ribbon caption refresh, metadata for every action
 * container, and a settable IApplicationTemplateCustomizer.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface IElrivioTemplateFactory:IFrameTemplateFactory
	{
		void RefreshRibbonCaptions(IRibbonFormTemplate template);

		IEnumerable<ActionContainerMetdata> GetAllActionContainers();

		IApplicationTemplateCustomizer ApplicationTemplateCustomizer { get; set; }
	}
}
