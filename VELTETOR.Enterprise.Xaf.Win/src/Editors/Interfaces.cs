/*
 * Defines wrappers that let controllers drive a ListView's WinForms list editor through one set of
 * interfaces. IElrivioEditorHandlerWin turns a ListView into an IListEditorWrapper, whose Is
 * methods narrow it to a grid-like, grid or pivot wrapper, or just report a scheduler editor.
 * IGridLikeListEditorWrapper exposes columns as IGridLikeColumnInfo plus shared column, selection,
 * grouping and filter operations, and IGridListWrapper adds GridView and GridControl specifics.
 * Every wrapper is IDisposable, so its owner must dispose it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Customization;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPivotGrid;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Win.Code;
using ModelColumn = DevExpress.ExpressApp.Model.IModelColumn;
using ListView = DevExpress.ExpressApp.ListView;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
	public interface IElrivioEditorHandlerWin:IElrivioEditorHandler
	{
		IListEditorWrapper GetListEditorWrapper(ListView listView);
	}

	/// <summary>
	/// GridLikeColumn is typed as Component so one interface can stand for columns of different
	/// controls; FindColumn(Component) maps such a component back to its info.
	/// </summary>
	public interface IGridLikeColumnInfo
	{
		ModelColumn ModelColumn { get; }
		UnifiedFixedStyle FixedStyle { get; set; }
		string Caption { get; set; }
		string ToolTip { get; set; }
		ColumnWrapper XafColumnWrapper { get; }
		Component GridLikeColumn { get; }

		/// <summary>
		/// XAF Property datatype
		/// </summary>
		Type ColumnDataType { get; }

		int VisibleIndex { get; set; }
		bool Visible { get; set; }
		RepositoryItemTextEdit ColumnEdit { get; }
		HeaderObjectImageOptions ImageOptions { get; }
		int Width { get; set; }
		void BestFit();
		string DisplayFormatString { get; set; }
		string FieldName { get; }
		bool AllowFilter { get; set; }
		bool AllowAutoFilter { get; set; }
		void AdjustTooltipText();
	}

	public interface IFontChangeEditorSupported
	{
		FontSizeChanger CreateFontSizeChanger(ElrivioSingleChoiceAction action);
	}

	public interface IGridLikeListEditorWrapper:IListEditorWrapper, IDisposable, IActiveFilteringEditor, IFontChangeEditorSupported
	{
		event EventHandler StartGrouping;
		IEnumerable<IGridLikeColumnInfo> Columns { get; }
		bool IsGroupingEnabled();

		CustomizationFormBase CustomizationForm { get; }

		IGridLikeColumnInfo FocusedColumn { get; set; }
		int LeftCoord { get; set; }
		int VisibleColumnsCount { get; }
		int Width { get; set; }
		void AdjustTooltipTexts();
		void AnchorColumn(IGridLikeColumnInfo columnInfo, UnifiedFixedStyle fixedStyle);
		void AnchorColumnsByModel();
		void BestFitColumns();
		void ClearSelection();
		void ClearSorting();
		void CollapseAll();
		void ExpandAll();
		/// <summary>
		/// Three column lookups: by the control's column component, from a DXPopupMenu, or by
		/// property name.
		/// </summary>
		IGridLikeColumnInfo FindColumn(Component gridLikeColumn);
		IGridLikeColumnInfo FindColumn(DXPopupMenu menu);
		IGridLikeColumnInfo FindColumn(string propertyName);
		void HideMultipleColumns(int visibleColumnCount);
		void InvertSelection();
		bool IsColumnInPreview(IGridLikeColumnInfo columnInfo);
		bool IsServerDataAccessMode();
		/// <summary>
		/// Each column move comes as one overload taking column info and one taking a field name.
		/// </summary>
		void MoveColumToFirstPosition(IGridLikeColumnInfo columnInfo, bool makeColumnVisible);
		void MoveColumToFirstPosition(string fieldName, bool makeColumnVisible);
		void MoveColumToLastPosition(IGridLikeColumnInfo columnInfo, bool makeColumnVisible);
		void MoveColumToLastPosition(string fieldName, bool makeColumnVisible);
		void Select(IEnumerable<object> rowObjects);
		void Select(object rowObject);
		void SelectAll();
		void ShowFilterEditor();
		void SwitchAutoFilterRowVisibility();
		void SwitchColumnChooserVisibility();
		void UpdateByExpression(IGridLikeColumnInfo columnInfo);
		void RemoveColumnsToTheRight(IGridLikeColumnInfo columnInfo);
		Control Control { get; }
	}

	/// <summary>
	/// Grid-specific wrapper exposing the GridListEditor with its GridView and GridControl, plus
	/// group panel, find panel and preview operations; IsGridViewInitialized reports whether the
	/// view is ready.
	/// </summary>
	public interface IGridListWrapper:IGridLikeListEditorWrapper
	{
		GridListEditor GridListEditor { get; }
		GridView GridView { get; }
		GridControl GridControl { get; }
		bool IsGridViewInitialized { get; }
		void SwitchGroupPanelVisibility();
		void SwitchFindPanelVisibility();
		void ShowColumnInPreview(IGridLikeColumnInfo columnInfo);
		void HideColumnFromPreview();
		void UpdateFindFilterColumnsInServerDataAccessMode();
	}

	public interface IListEditorWrapper:IDisposable
	{
		ListView ListView { get; }
		ListEditor Editor { get; }
		/// <summary>
		/// Each Is method returns whether the editor is of that kind and hands the narrower wrapper
		/// back through its out parameter, so callers test and narrow in one step.
		/// </summary>
		bool IsGridListEditor(out IGridListWrapper wrapper);
		bool IsGridLikeListEditor(out IGridLikeListEditorWrapper wrapper);
		bool IsSchedulerListEditor();
		bool IsPivotGridListEditor(out IPivotGridListWrapper wrapper);
	}

	public interface IPivotGridListWrapper:IListEditorWrapper, IDisposable, IActiveFilteringEditor
	{
		PivotGridListEditor PivotEditor { get; }
		PivotGridControl PivotControl { get; }
	}
}
