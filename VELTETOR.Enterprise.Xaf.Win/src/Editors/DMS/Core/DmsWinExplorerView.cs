/*
 * Customises the WinExplorer grid view for the DMS list and installs its own mouse handler, which
 * calls ShowPopupMenu on right-click. ShowPopupMenu raises PopupMenuShowing so subscribers can
 * fill a popup menu before it is shown. Model synchronizers are stubbed out. The find panel also
 * searches the annotation and original-name columns named by the owning list control. One
 * DXPopupMenu instance is reused for every call and is disposed with the view.
 */
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Data;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.WinExplorer;
using VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    public class DmsWinExplorerView : WinExplorerView, IModelSynchronizersHolder
    {
        private readonly DmsListViewControl _listViewControl;
        public event EventHandler<CustomModelSynchronizerEventArgs> CustomModelSynchronizer;
        public event EventHandler<WinExplorerPopupMenuArgs> PopupMenuShowing;

        /// <summary>
        /// Created once per view and handed to every PopupMenuShowing call; the view itself never
        /// fills or clears it, and Dispose releases it.
        /// </summary>
        private readonly DXPopupMenu _popupMenu = new DXPopupMenu();

        public DmsWinExplorerView(DmsListViewControl listViewControl, GridControl ownerControl) : base(ownerControl)
        {
            _listViewControl = listViewControl;
        }

        protected override BaseViewHandler CreateHandler()
        {
            return new ElrivioWinExplorerViewHandler(this);
        }

        internal void ShowPopupMenu(System.Drawing.Point location)
        {
            if (PopupMenuShowing != null)
            {
                var args = new WinExplorerPopupMenuArgs(_popupMenu);
                PopupMenuShowing(this, args);
            }

            // The menu is shown only when it has items, so a right-click with no subscriber and an
            // empty menu shows nothing.
            if (_popupMenu.Items.Count > 0)
            {
                _popupMenu.ShowPopup(GridControl, location);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _popupMenu.Dispose();
            }
        }

        //see GridView.AssignSynchronizers
        //these methods must be overridden because the dictionary is created on first use of one of these managing methods
        public void AssignSynchronizers(ColumnView columnView)
        {
        }

        /// <summary>
        /// Always returns null; with the empty Assign, Register and Remove methods, this view keeps
        /// no synchronizer state.
        /// </summary>
        public IModelSynchronizer GetSynchronizer(Component component)
        {
            return null;
        }

        public void RegisterSynchronizer(Component component, IModelSynchronizer modelSynchronizer)
        {
        }

        public void RemoveSynchronizer(Component component)
        {
        }

        /// <summary>
        /// Adds the annotation column and then the original-name column to the base find-panel
        /// list. A column is added only when the list control names it, a column with that field
        /// name exists, the list does not already hold it, and IsAllowFindColumn accepts it. Any
        /// failed condition skips just that column, and a null list control skips both.
        /// </summary>
        protected override List<IDataColumnInfo> GetFindToColumnsCollection()
        {
            List<IDataColumnInfo> columnInfoCollection = base.GetFindToColumnsCollection();

            // 0: AnnotationPropertyName
            if (!string.IsNullOrWhiteSpace(_listViewControl?.AnnotationPropertyName) && 
                !columnInfoCollection.Any(x => x.FieldName == _listViewControl.AnnotationPropertyName))
            {
                GridColumn column = Columns.FirstOrDefault(x => x.FieldName == _listViewControl.AnnotationPropertyName);

                if (column != null)
                { 
                    if (IsAllowFindColumn(column))
                    {
                        columnInfoCollection.Add(CreateIDataColumnInfoForFilter(column));
                    }
                }
            }

            // 1: OriginalNamePropertyName
            if (!string.IsNullOrWhiteSpace(_listViewControl?.OriginalNamePropertyName) &&
                !columnInfoCollection.Any(x => x.FieldName == _listViewControl.OriginalNamePropertyName))
            {
                GridColumn column = Columns.FirstOrDefault(x => x.FieldName == _listViewControl.OriginalNamePropertyName);

                if (column != null)
                {
                    if (IsAllowFindColumn(column))
                    {
                        columnInfoCollection.Add(CreateIDataColumnInfoForFilter(column));
                    }
                }
            }

            return columnInfoCollection;
        }
    }
}
