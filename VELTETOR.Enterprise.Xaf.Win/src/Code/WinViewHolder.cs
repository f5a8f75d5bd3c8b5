/*
 * Holds a view together with its Windows-specific tag. CreateViewTag obtains the tag from the view
 * and caches it for the Tag property. DisposeInternal disposes and clears that tag before running
 * the base disposal.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Win.ViewManagement;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
	public class WinViewHolder : ViewHolder
	{
		public WinViewHolder(View view) : base(view)
		{
		}

		protected override IViewTag CreateViewTag(View view)
		{
			ViewTagInternal = view.GetWinViewTag();
			return ViewTagInternal;
		}

		public IWinViewTag Tag => ViewTagInternal;

		private IWinViewTag ViewTagInternal
		{
			get;
			set;
		}

		protected override void DisposeInternal()
		{
			if (ViewTagInternal != null)
			{
				ViewTagInternal.Dispose();
				ViewTagInternal = null;
			}

			base.DisposeInternal();
		}
	}
}
