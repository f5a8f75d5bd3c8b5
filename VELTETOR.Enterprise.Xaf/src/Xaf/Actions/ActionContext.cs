/*
 * Base class for every action-event context here: it pairs a non-null typed action with custom
 * metadata, and answers any metadata request with that one stored value.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class ActionContext<TAction> : Context.IElrivioActionContext, ICustomMetadataProvider
	where TAction : ActionBase
{
	public TAction Action { get; }
	internal CustomMetadata CustomMetadata { get; }

	public ActionContext(TAction action, CustomMetadata customMetadata)
	{
		// Only the action is null-checked; customMetadata is stored as given.
		ElrivioArgumentException.ThrowIfNull(action);
		this.Action = action;
		this.CustomMetadata = customMetadata;
	}

	CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request)
	{
		return this.CustomMetadata;
	}
}
