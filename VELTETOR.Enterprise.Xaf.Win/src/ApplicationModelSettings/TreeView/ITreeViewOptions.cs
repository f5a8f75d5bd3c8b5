/*
 * App-wide tree drag-and-drop switch, true by default; ITreeViewSetting nodes compute their value
 * from it.
 */
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.TreeView
{
	public interface ITreeViewOptions:DevExpress.ExpressApp.Model.IModelNode
	{
		[Category("TreeViewSetting")]
		[DefaultValue(true)]
		bool IsDragAndDropEnabled { get; set; }
	}
}
