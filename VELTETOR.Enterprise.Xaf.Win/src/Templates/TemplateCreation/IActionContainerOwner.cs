/*
 * Owns action containers described by ActionContainerMetdata: adds one by its metadata, removes by
 * action category string, and reports how many it holds.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Templates;
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	public interface IActionContainerOwner
	{
		int ContainerCount { get; }

		IEnumerable<ActionContainerMetdata> ActionContainers { get; }

		void AddAction(ActionContainerMetdata action);

		void RemoveAction(string actionCategory);
	}
}
