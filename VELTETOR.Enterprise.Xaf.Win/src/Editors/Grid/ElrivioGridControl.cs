/*
 * Grid control tied to an ElrivioGridListEditor. It swaps the registered GridView for the Elrivio
 * view registrator, and it focuses the editor's InitFocusedColumn when its visibility changes.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid;

	public class ElrivioGridControl : GridControl
	{
		#region properties
		public ElrivioGridListEditor ListEditor { get; }
		#endregion properties

		#region ctor
		public ElrivioGridControl( ElrivioGridListEditor listEditor )
		{
			// The list editor is required, and a null argument throws at construction.
			ElrivioArgumentException.ThrowIfNull( listEditor, nameof( listEditor ) );
			this.ListEditor = listEditor;
		}
		#endregion ctor

		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );

			// handle Focused column at init
			if ( !string.IsNullOrWhiteSpace( ListEditor.InitFocusedColumn ) )
			{
				// Only an ElrivioGridView main view is handled. This runs on each visibility
				// change, and a field name that matches no column leaves the focus as it is.
				if ( MainView is ElrivioGridView gridView )
				{
					var column = gridView.Columns.ColumnByFieldName( ListEditor.InitFocusedColumn );
					if ( column != null ) gridView.FocusedColumn = column;
				}
			}
		}

		protected override void RegisterAvailableViewsCore( InfoCollection collection )
		{
			base.RegisterAvailableViewsCore( collection );
			// The standard "GridView" registration is removed before the Elrivio one is added, so that
			// name resolves to the Elrivio view.
			var gridViewInfoRegistrator = collection.OfType<BaseInfoRegistrator>().FirstOrDefault( x => x.ViewName == "GridView" );
			if ( gridViewInfoRegistrator != null ) collection.Remove( gridViewInfoRegistrator );

			collection.Add( new ElrivioGridViewInfoRegistrator( ListEditor ) );
		}
	}
