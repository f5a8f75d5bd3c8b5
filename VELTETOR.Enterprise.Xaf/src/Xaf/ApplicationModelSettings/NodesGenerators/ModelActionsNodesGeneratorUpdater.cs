using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators
{
	/// <summary>
	/// Updates all actions that are located in the Application Model.
	/// <para>If no image was set, it sets the ontop of the actions ID an "Action_" and trims potential additional "Action" as the image reference.</para>
	/// </summary>
	public class ModelActionsNodesGeneratorUpdater : ModelNodesGeneratorUpdater<ModelActionsNodesGenerator>
	{
		public override void UpdateNode(ModelNode node)
		{
			foreach (IModelAction action in (IModelActions)node)
			{
				// Actions from controllers whose name starts with "DevExpress", or with no
				// controller name, keep their image name unchanged.
				if (string.IsNullOrWhiteSpace(action.ImageName) 
					&& !string.IsNullOrWhiteSpace(action.Controller.Name)
					&& !action.Controller.Name.StartsWith("DevExpress"))
				{
					// For example, an action id "SaveAction" becomes image name "Action_Save",
					// assuming TrimEnd removes a trailing "Action".
					action.ImageName = string.Concat("Action_", StringUtils.TrimEnd(action.Id, "Action"));
				}
			}
		}
	}
}
