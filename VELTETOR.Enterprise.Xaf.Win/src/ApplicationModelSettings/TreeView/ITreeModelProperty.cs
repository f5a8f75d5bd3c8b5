/*
 * Adds ShowTreeChooser, true by default, to model nodes; ITreeModelPropertyVisibilityCalculator
 * decides whether the Model Editor lists it.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.TreeView
{
	public interface ITreeModelProperty:IModelNode
	{
		[DefaultValue(true)]
		[Description("Zobrazi tlacitko pro vyber ze stromu")]
		[Category("Behavior")]
		[ModelBrowsable(typeof(ITreeModelPropertyVisibilityCalculator))]
		bool ShowTreeChooser { get; set; }
	}
}
