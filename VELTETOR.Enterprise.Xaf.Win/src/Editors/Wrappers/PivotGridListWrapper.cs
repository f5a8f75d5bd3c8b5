/*
 * Adapts an XAF PivotGridListEditor to the list editor wrapper interfaces. Filters are read and
 * written through the pivot control's Prefilter. If the pivot control does not exist yet, the
 * wrapper waits for ControlsCreated to capture it. The control's ActiveFilterCriteriaChanged is
 * re-raised as ActiveFilterChanged with the wrapper as sender. The Is methods identify the wrapper
 * only as a pivot wrapper.
 */
#region Imports

using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.XtraPivotGrid;

#endregion

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers
{
    internal sealed class PivotGridListWrapper: IListEditorWrapper, IPivotGridListWrapper
    {
        public PivotGridControl PivotControl { get; private set; }
        public PivotGridListEditor PivotEditor { get; private set; }
        public ListEditor Editor => PivotEditor;
        public ListView ListView { get; }
        public event EventHandler ActiveFilterChanged;
        public event EventHandler DataSetChanged;
        public event EventHandler ActiveFilterEnabledChanged;
        /// <summary>
        /// Reads the control directly, so this requires the pivot control to have been captured.
        /// </summary>
        public bool ActiveFilterEnabled => PivotControl.ActiveFilterEnabled;

        public PivotGridListWrapper(ListView listView, PivotGridListEditor listEditor)
        {
            PivotEditor = listEditor;
            ListView = listView;
            // Either subscribes to filter changes now or defers capture until the editor creates
            // its controls.
            if (listEditor.PivotGridControl != null)
            {
                PivotControl = listEditor.PivotGridControl;
                PivotControl.ActiveFilterCriteriaChanged += PivotControl_ActiveFilterCriteriaChanged;
            }
            else
            {
                listEditor.ControlsCreated += ListEditor_ControlsCreated;
            }
        }
        private void PivotControl_ActiveFilterCriteriaChanged(object sender, EventArgs e)
        {
            ActiveFilterChanged?.Invoke(this, e);
        }
        public bool IsGridLikeListEditor(out IGridLikeListEditorWrapper wrapper)
        {
            wrapper = null;
            return false;
        }

        public bool IsGridListEditor(out IGridListWrapper wrapper)
        {
            wrapper = null;
            return false;
        }

        public bool IsPivotGridListEditor(out IPivotGridListWrapper wrapper)
        {
            wrapper = this;
            return true;
        }

        public bool IsSchedulerListEditor()
        {
            return false;
        }

        private void ListEditor_ControlsCreated(object sender, EventArgs e)
        {
            // The control is captured only if the editor actually created it.
            if (PivotEditor.PivotGridControl != null)
            {
                PivotControl = PivotEditor.PivotGridControl;
                PivotControl.ActiveFilterCriteriaChanged += PivotControl_ActiveFilterCriteriaChanged;
            }
        }
        public void Dispose()
        {
            // Detaches ControlsCreated; this is a no-op when the control already existed at
            // construction.
            PivotEditor.ControlsCreated -= ListEditor_ControlsCreated;
        }

        public void SetFilter(CriteriaOperator criteria)
        {
            // Both SetFilter overloads write to the Prefilter rather than to a view filter.
            PivotControl.Prefilter.Criteria = criteria;
        }

        public void SetFilter(string filter)
        {
            PivotControl.Prefilter.CriteriaString = filter;
        }

        public string GetFilter()
        {
            return PivotControl.Prefilter.CriteriaString;
        }

        public bool HasDataSet()
        {
            // Reports false without consulting the pivot control.
            return false;
        }
    }
}
