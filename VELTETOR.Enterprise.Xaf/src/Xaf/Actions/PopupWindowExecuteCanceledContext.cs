/*
 * Wraps the canceled-stage event arguments of a popup-window action together with the action and
 * its custom metadata.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class PopupWindowExecuteCanceledContext : ActionContext<ElrivioPopupWindowAction>
{
	public ActionBaseEventArgs Args { get; }

	public PopupWindowExecuteCanceledContext(ElrivioPopupWindowAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}
