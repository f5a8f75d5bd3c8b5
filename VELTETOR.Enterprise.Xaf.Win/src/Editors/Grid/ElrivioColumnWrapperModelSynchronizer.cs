/*
 * Applies Elrivio-specific column settings after the standard XAF column model has been applied.
 * The constructor keeps the wrapped column only when it is an ElrivioGridColumn. ApplyModelCore
 * then copies width limits from that column's own ModelColumn and calls
 * ApplyColumnHeaderContentVisibility, which sets the header and content-header images from the
 * column's ColunHeaderModel.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils.Drawing;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid;

	public class ElrivioColumnWrapperModelSynchronizer : ColumnWrapperModelSynchronizer
	{
		private readonly ElrivioGridColumn? _elrivioColumn;

		public ElrivioColumnWrapperModelSynchronizer( XafGridColumnWrapper gridColumn, IModelColumn model, CollectionSourceDataAccessMode viewDataAccessMode, bool isProtectedContentColumn)
			: base( gridColumn, model, viewDataAccessMode, isProtectedContentColumn)
		{
			// Null when the wrapped column is a plain grid column, in which case ApplyModelCore
			// does only the base work.
			this._elrivioColumn = gridColumn.Column as ElrivioGridColumn;
		}

		protected override void ApplyModelCore()
		{
			base.ApplyModelCore();
			if ( _elrivioColumn != null )
			{
				if ( _elrivioColumn.ModelColumn is IElrivioModelColumn settings )
				{
					_elrivioColumn.MinWidth = settings.MinWidth;
					_elrivioColumn.MaxWidth = settings.MaxWidth;
					// The maximum is checked before the minimum, so if MinWidth exceeds MaxWidth
					// the minimum wins, and a zero leaves that side unclamped. Example: MaxWidth
					// 200 and Width 250 gives a width of 200.
					if ( settings.MaxWidth > 0 && _elrivioColumn.Width > settings.MaxWidth ) _elrivioColumn.Width = settings.MaxWidth;
					if ( settings.MinWidth > 0 && _elrivioColumn.Width < settings.MinWidth ) _elrivioColumn.Width = settings.MinWidth;

				}
				ApplyColumnHeaderContentVisibility();
			}
		}

		public override void SynchronizeModel()
		{
			base.SynchronizeModel();
		}

		private void ApplyColumnHeaderContentVisibility()
		{
			var headerModel = _elrivioColumn?.ColunHeaderModel;
			if ( headerModel != null )
			{
				var imageInfo = ImageInfo.Empty;
				// HeaderOnly and ContentHeaderAndText show a header image. UseDefault takes the
				// ImageName of the member's ModelClass, and UseCustom needs a non-blank name.
				// Otherwise imageInfo stays empty and the header image is left as it was.
				var useHeaderImage = headerModel.ColumnHeaderContentVisibility == ColumnHeaderContentVisibility.HeaderOnly || headerModel.ColumnHeaderContentVisibility == ColumnHeaderContentVisibility.ContentHeaderAndText;
				if ( useHeaderImage )
				{
					if ( headerModel.ColumnHeaderImageVariant == ColumnHeaderImageVariant.UseDefault )
					{
						imageInfo = ImageLoader.Instance.GetImageInfo( _elrivioColumn.ModelColumn.ModelMember.ModelClass.ImageName );
					}
					else if ( headerModel.ColumnHeaderImageVariant == ColumnHeaderImageVariant.UseCustom && !string.IsNullOrWhiteSpace( headerModel.CustomColumnHeaderImageName ) )
					{
						imageInfo = ImageLoader.Instance.GetImageInfo( headerModel.CustomColumnHeaderImageName );
					}
				}
				if ( !imageInfo.IsEmpty )
				{
					_elrivioColumn.ImageOptions.AssignSmallImage( imageInfo );
					_elrivioColumn.ImageOptions.Alignment = System.Drawing.StringAlignment.Near;
				}

				// For ContentHeaderAndText both branches run, so the final alignment is Center.
				var useContentImage = headerModel.ColumnHeaderContentVisibility == ColumnHeaderContentVisibility.ContentHeaderOnly || headerModel.ColumnHeaderContentVisibility == ColumnHeaderContentVisibility.ContentHeaderAndText;
				if ( useContentImage )
				{
					_elrivioColumn.ImageOptions.Alignment = System.Drawing.StringAlignment.Center;
					_elrivioColumn.ImageOptions.Image = null;
					// A transparent 16x16 placeholder makes sure an SvgImage exists.
					// UpdateContnetHeaderImage then records it so the column can remove or restore
					// it when its visible index changes.
					if ( _elrivioColumn.ImageOptions.SvgImage == null )
					{
						_elrivioColumn.ImageOptions.SvgImage = ElrivioSvgImagePropertyEditor.GetTransparentImage();
						_elrivioColumn.ImageOptions.SvgImageSize = new System.Drawing.Size( 16, 16 );
					}
					_elrivioColumn.OptionsFilter.AllowAutoFilter = false;
					_elrivioColumn.UpdateContnetHeaderImage();
				}
			}
		}
	}
