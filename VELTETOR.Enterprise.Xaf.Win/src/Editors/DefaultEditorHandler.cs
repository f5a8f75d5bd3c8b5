/*
 * Maps a list view's editor to a known kind and, where possible, to a wrapper around it. Both
 * methods test in the same order: grid, kanban, pivot. A kanban editor gets a kind but no wrapper.
 * Any PivotGridListEditorBase is reported as PivotGrid, but only the WinForms PivotGridListEditor
 * gets a wrapper.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.ExpressApp.Win.Editors;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    public class DefaultEditorHandler : IElrivioEditorHandlerWin {
        public KnownListEditorType? GetListEditorType(ListView listView) {
            ListEditor editor = listView.Editor;
            if (editor is GridListEditor) {
                return KnownListEditorType.Grid;
            }
            if (editor is KanbanListPropertyEditor) {
                return KnownListEditorType.Kanban;
            }
            if (editor is PivotGridListEditorBase) {
                return KnownListEditorType.PivotGrid;
            }
            // Any other editor, or a view with no editor, yields null.
            return null;
        }
        public IListEditorWrapper? GetListEditorWrapper(ListView listView) {
            ListEditor editor = listView.Editor;
            if (editor is GridListEditor gridListEditor) {
                return new GridListEditorWrapper(listView, gridListEditor);
            }
            if (editor is KanbanListPropertyEditor) {
                return null;
            }
            if (editor is DevExpress.ExpressApp.PivotGrid.Win.PivotGridListEditor pivotGridListEditor) {
                return new PivotGridListWrapper(listView, pivotGridListEditor);
            }
            return null;
        }
    }
}
