/*
 * Grid column that carries its XAF model column and header settings, resolves its member info
 * lazily, and hands out one lookup editor per control image for cells. SetModelColumn must run
 * first: it sets the header model, and it creates the per-image editor cache only when the member
 * type implements IControlImageSupported. GetOrCreateImageRepositoryItem throws without that
 * cache. UpdateContnetHeaderImage stores the content-header SVG that OnColumnVisibileIndexChanged
 * later removes or restores.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid;

public class ElrivioGridColumn : GridColumn
	{
		#region fields

		private DevExpress.Utils.Svg.SvgImage? _contentHeaderImage;

		private ElrivioMemberInfo _memberInfo;
		/// <summary>
		/// Set after the first read of MemberInfo, so the result, null included, is fixed from then
		/// on. Reading it before SetModelColumn caches null.
		/// </summary>
		private bool _memberInfoSearched;

		/// <summary>
		/// Captured from ColumnEdit on the first GetOrCreateImageRepositoryItem call and returned
		/// for rows without a named image. Later changes to ColumnEdit are not picked up.
		/// </summary>
		private RepositoryItem? _defaultRepositoryItem;
		private Dictionary<KnownImage, RepositoryItemLookupEdit>? _repositoriesForImages;

		#endregion fields

		#region properties
		public IModelColumn? ModelColumn { get; private set; }
		public IModelViewMemberColumnHeader? ColunHeaderModel { get; private set; }

		public bool IsControlImageSupported { get; private set; }

		public ElrivioMemberInfo MemberInfo
		{
			get
			{
				if ( !_memberInfoSearched )
				{
					// Any missing link in the chain yields null despite the non-nullable type.
					_memberInfo = ModelColumn?.ModelMember?.MemberInfo?.ToElrivioMemberInfo( false )!;
					_memberInfoSearched = true;
				}
				return _memberInfo;
			}
		}
		#endregion properties


		#region ctor
		public ElrivioGridColumn() : base()
		{
		}
		#endregion ctor

		#region methods
		public void SetModelColumn( IModelColumn modelColumn  )
		{
			ModelColumn = modelColumn;
			ColunHeaderModel = modelColumn as IModelViewMemberColumnHeader;

			UpdatePropertiesByModelColumn();
		}

		private void UpdatePropertiesByModelColumn()
		{
			if ( ModelColumn == null ) IsControlImageSupported = false;
			else
			{
				var memberInfo = ModelColumn.ModelMember;
				if ( memberInfo == null ) IsControlImageSupported = false;
				else IsControlImageSupported = memberInfo.MemberInfo?.MemberTypeInfo?.Implements<IControlImageSupported>() == true;
			}

			if ( IsControlImageSupported )
			{
				_repositoriesForImages = [];
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		internal void UpdateContnetHeaderImage()
		{
			_contentHeaderImage = ImageOptions.SvgImage;
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		internal RepositoryItem? GetOrCreateImageRepositoryItem( GridControl gridControl, IControlImageSupported obj )
		{
			if ( _repositoriesForImages == null ) throw new InvalidOperationException( "This method is not supported for columns with other type then IControlImageSupported objects!" );

			if ( _defaultRepositoryItem == null ) _defaultRepositoryItem = ColumnEdit;

			var controlImage = obj?.GetControlImage();
			// A null object, a null image or an image without a name all fall back to the default
			// editor.
			if ( controlImage == null || controlImage.Name == null ) return _defaultRepositoryItem;

			// Editors are cached per KnownImage, so rows that share an image share one repository
			// item.
			if ( !_repositoriesForImages.TryGetValue( controlImage, out var lookupEdit ) )
			{
				ElrivioRepositoryItemLookupEdit? lookupEditClone = null;
				// If the default editor is an ElrivioRepositoryItemLookupEdit it is cloned so it keeps
				// its settings. Otherwise a new lookup editor is registered on the grid control.
				if ( _defaultRepositoryItem is ElrivioRepositoryItemLookupEdit defaultItem ) lookupEditClone = defaultItem.Clone();
				else lookupEditClone = gridControl.RepositoryItems.Add( "ElrivioLookupEdit" ) as ElrivioRepositoryItemLookupEdit;

				lookupEdit = lookupEditClone!;
				ElrivioLookupPropertyEditor.AssignControlImage( lookupEditClone!, controlImage );
				_repositoriesForImages[controlImage] = lookupEdit;
			}
			return lookupEdit;
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		internal void OnColumnVisibileIndexChanged()
		{
			// Acts only when a content-header image was stored and the header model selects
			// ContentHeaderOnly or ContentHeaderAndText.
			var updateImageState = _contentHeaderImage != null && ColunHeaderModel != null;
			if ( updateImageState ) updateImageState = ColunHeaderModel!.ColumnHeaderContentVisibility == Persistent.Impl.UI.ColumnHeaderContentVisibility.ContentHeaderOnly || ColunHeaderModel.ColumnHeaderContentVisibility == Persistent.Impl.UI.ColumnHeaderContentVisibility.ContentHeaderAndText;

			if ( updateImageState )
			{
				// A hidden column (negative VisibleIndex) drops the transparent placeholder and
				// aligns the image left. A visible one is centred and gets the placeholder back.
				// The placeholder is recognised by comparing the stored image with
				// GetTransparentImage using ==.
				if ( VisibleIndex < 0 )
				{
					ImageOptions.Alignment = System.Drawing.StringAlignment.Near;
					if ( _contentHeaderImage == ElrivioSvgImagePropertyEditor.GetTransparentImage() ) ImageOptions.SvgImage = null;
					return;
				}
				ImageOptions.Alignment = System.Drawing.StringAlignment.Center;
				if ( _contentHeaderImage == ElrivioSvgImagePropertyEditor.GetTransparentImage() ) ImageOptions.SvgImage = _contentHeaderImage;
			}
		}
		#endregion methods

	}
