using VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;

namespace VELTETOR.Enterprise.BusinessModelling
{
	/// <summary>
	/// Interface for objects, that need to provide a tooltip.
	/// </summary>

	public interface IElrivioToolTipProvider
	{
		/// <summary>
		/// The context lets one object return different tooltips.
		/// </summary>
		ElrivioToolTip GetToolTip(ToolTipContext context);
	}
}
