/*
 * Reports a model property as visible only when it is ContentVisibility on a node implementing
 * both member view item interfaces; all other properties and nodes are hidden.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Visibility
{
	/// <summary>
	/// This class is responsible for the Visibility of the <see cref="IElrivioModelCommonMemberViewItem.ElrivioContentVisibility"/> property.
	/// </summary>
	public class IElrivioModelCommonMemberViewItemVisibility : VisibilityCalculatorBase, IModelIsVisible
	{
		public bool IsVisible(IModelNode node, string propertyName)
		{
			if (node is IElrivioModelCommonMemberViewItem && node is IModelCommonMemberViewItem && propertyName == "ContentVisibility")
			{
				var typeInfo = GetTypeInfo(node, propertyName);
				if (typeInfo != null)
				{
					// Visible only if the resolved type info has an underlying type of bool, and
					// hidden when no type info is found.
					return typeInfo.UnderlyingTypeInfo.Type == typeof(bool);
				}
			}
			return false;
		}
	}
}
