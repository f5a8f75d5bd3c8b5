/*
 * Base for wrappers that expose a list view's grid-like editor through one interface. Derived
 * classes supply the control-specific parts through abstract members: width, scrolling, focus,
 * filtering, selection, the customization form and column loading. This class keeps two column
 * caches, one keyed by component and one by property name. Both are filled together by
 * ReloadColumnsInternal on first access, or after ForceReloadColumns is set. Tooltip adjustment,
 * anchoring, moving, hiding and lookup read those caches, and the protected Invoke methods let
 * derived classes raise the filter, grouping and data-set events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using ListView = DevExpress.ExpressApp.ListView;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Customization;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using ElrivioBaseObject = VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers {
    public abstract class BaseGridLikeWrapper : IGridLikeListEditorWrapper, IFontChangeEditorSupported {
        public event EventHandler? StartGrouping;
        public event EventHandler? ActiveFilterChanged;
        public event EventHandler? ActiveFilterEnabledChanged;
        public event EventHandler? DataSetChanged;

        /// <summary>
        /// Reading this goes through the cache getter, so it can trigger a reload of both
        /// dictionaries first.
        /// </summary>
        public IEnumerable<IGridLikeColumnInfo> Columns => CachedColumnsByComponent.Values;

        /// <summary>
        /// Both caches are created and cleared together by InitCachedColumns; HandleColumDisposed
        /// removes single entries from them.
        /// </summary>
        Dictionary<Component, IGridLikeColumnInfo>? cachedColumnsByComponent;
        Dictionary<string, IGridLikeColumnInfo>? cachedColumnsByPropertyName;
        public BaseGridLikeWrapper(ListView listView) {
            ListView = listView;
        }
        public abstract Control Control { get; }
        public ListEditor Editor => ListView.Editor;
        public ListView ListView { get; }

        public IGridLikeColumnInfo? FocusedColumn { 
            get => GetFocusedColumn();
            set => SetFocusedColumn(value);
        }
        public int LeftCoord { 
            get => GetLeftCoord();
            set => SetLeftCoord(value);
        }
        public int Width {
            get => GetWidth();
            set => SetWidth(value);
        }
        public int VisibleColumnsCount => GetVisibleColumnsCount();
        public CustomizationFormBase? CustomizationForm => GetCustomizationForm();

        /// <summary>
        /// Returns false unless a derived wrapper overrides it.
        /// </summary>
        public virtual bool HasDataSet() {
            return false;
        }

        protected abstract int GetWidth();
        protected abstract void SetWidth(int value);
        protected abstract int GetVisibleColumnsCount();

        protected abstract CustomizationFormBase? GetCustomizationForm();

        public bool IsServerDataAccessMode() {
            IModelListView? viewModel = ListView.Model;

            if(viewModel == null)
                return false;
            // A list view with no model counts as not being in server mode.
            return viewModel.DataAccessMode == CollectionSourceDataAccessMode.Server;
        }

        /// <summary>
        /// Set by HandleColumnsAddedEvent and on the first read of either cache; the next cache
        /// read rebuilds both dictionaries and clears the flag.
        /// </summary>
        protected bool ForceReloadColumns { get; set; }

        Dictionary<Component, IGridLikeColumnInfo> CachedColumnsByComponent {
            get {
                // The first read of either cache forces a full load, and that load also creates
                // the other dictionary.
                if(cachedColumnsByComponent == null) {
                    cachedColumnsByComponent = new Dictionary<Component, IGridLikeColumnInfo>();
                    ForceReloadColumns = true;
                }
                if(ForceReloadColumns) {
                    InitCachedColumns();
                }
                return cachedColumnsByComponent;
            }
        }
        Dictionary<string, IGridLikeColumnInfo> CachedColumnsByPropertyName {
            get {
                if(cachedColumnsByPropertyName == null) {
                    cachedColumnsByPropertyName = new Dictionary<string, IGridLikeColumnInfo>();
                    ForceReloadColumns = true;
                }
                if(ForceReloadColumns) {
                    InitCachedColumns();
                }
                return cachedColumnsByPropertyName;
            }
        }
        /// <summary>
        /// Clears the existing dictionaries rather than replacing them, so the same instances are
        /// refilled by the derived class. The flag is reset only after ReloadColumnsInternal
        /// returns, so if it throws, the next read tries again.
        /// </summary>
        void InitCachedColumns() {
            if(cachedColumnsByComponent == null) {
                cachedColumnsByComponent = new Dictionary<Component, IGridLikeColumnInfo>();
            }
            else {
                cachedColumnsByComponent.Clear();
            }
            if(cachedColumnsByPropertyName == null) {
                cachedColumnsByPropertyName = new Dictionary<string, IGridLikeColumnInfo>();
            }
            else {
                cachedColumnsByPropertyName.Clear();
            }
            ReloadColumnsInternal(cachedColumnsByComponent, cachedColumnsByPropertyName);
            ForceReloadColumns = false;
        }

        /// <summary>
        /// Each Invoke method raises its event with this wrapper as sender, and only when the event
        /// has subscribers.
        /// </summary>
        protected void InvokeAfterFilterChangedEvent(EventArgs e) {
            if(ActiveFilterChanged != null)
                ActiveFilterChanged(this, e);
        }
        protected void InvokeAfterFilterEnabledChangedEvent(EventArgs e) {
            if(ActiveFilterEnabledChanged != null)
                ActiveFilterEnabledChanged(this, e);
        }
        protected void InvokeStartGroupingEvent(EventArgs e) {
            if(StartGrouping != null)
                StartGrouping(this, e);
        }
        protected void InvokeDataSetChangedEvent(EventArgs e) {
            if(DataSetChanged != null)
                DataSetChanged(this, e);
        }

        /// <summary>
        /// Update tooltip text of all columns in a way that it contains the full path if the column is a path member.
        /// </summary>
        public void AdjustTooltipTexts() {
            // Reading the cache here makes any pending reload happen before the tooltips are
            // adjusted.
            foreach(var column in CachedColumnsByComponent.Values) {
                column.AdjustTooltipText();
            }
        }
        /// <summary>
        /// Applies the anchor stored in each column's model, for columns that have a grid column
        /// and a non-negative visible index. Left anchors are applied in ascending visible index
        /// and right anchors in descending, so each group starts from its own edge. Model columns
        /// without the anchor interface are skipped.
        /// </summary>
        public void AnchorColumnsByModel() {

            foreach (var leftColumn in CachedColumnsByComponent.Values.Where(x => x.GridLikeColumn != null && x.ModelColumn is IGridViewColumnAnchor && ((IGridViewColumnAnchor)x.ModelColumn).ColumnAnchor == UnifiedFixedStyle.Left && x.VisibleIndex >= 0).OrderBy(x => x.VisibleIndex)) {
                leftColumn.FixedStyle = UnifiedFixedStyle.Left;
            }

            foreach (var rightColumn in CachedColumnsByComponent.Values.Where(x => x.GridLikeColumn!=null && x.ModelColumn is IGridViewColumnAnchor && ((IGridViewColumnAnchor)x.ModelColumn).ColumnAnchor==UnifiedFixedStyle.Right && x.VisibleIndex >= 0).OrderByDescending(x => x.VisibleIndex)) {
                rightColumn.FixedStyle = UnifiedFixedStyle.Right;
            }
            
        }

        public bool IsColumnInPreview(IGridLikeColumnInfo columnInfo) {
            bool result = false;
            // The list view model is cast to the preview-column interface; with no preview column
            // set, the result is false.
            var viewModel = (IModelListViewPreviewColumn)ListView.Model;

            if (viewModel.PreviewColumnName != null) {
                result = columnInfo.FieldName == viewModel.PreviewColumnName.PropertyName;
            }
            return result;
        }

        /// <summary>
        /// The grid column gets the new style before the model is searched. The model column is
        /// matched by caption, so the first model column with the same caption is updated, and one
        /// without the anchor interface is left as is. If no caption matches, an exception is
        /// thrown after the grid column has already changed.
        /// </summary>
        public void AnchorColumn(IGridLikeColumnInfo columnInfo, UnifiedFixedStyle fixedStyle) {

            //Assign fixedStyle to GridView Column
            columnInfo.FixedStyle = fixedStyle;

            //Assign fixedStyle to the model column
            var gridViewColumn = ListView.Model.Columns.FirstOrDefault(x => x.Caption == columnInfo.Caption);
            if (gridViewColumn is not null)
            {
                if (gridViewColumn is IGridViewColumnAnchor)
                    ((IGridViewColumnAnchor)gridViewColumn).ColumnAnchor = fixedStyle;
            }
            else {
                throw new InvalidOperationException($"In the application model of the displayed records, it wasn't possible to find the selected column ({columnInfo ?.FieldName}).");
            }
        }

        public void Select(object rowObject) {
            Select(new[] { rowObject });
        }

        public static bool AskSelectAllConfirmation() {
            // Shows a localized Yes/No question and returns true only for Yes; whether to ask at
            // all is left to the caller.
            var message = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_SelectAll_SelectedRecordsLarge;
            var caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_SelectAll_Attention;
            DialogResult result = XtraMessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return result == DialogResult.Yes;
        }
        /// <summary>
        /// Always passes true for useBeginUpdate to the derived implementation.
        /// </summary>
        public void SelectAll() {
            SelectAllInternal(true);
        }

        /// <summary>
        /// Asks for an expression, evaluates it on each selected object and writes the result into
        /// the column's property, then commits. The property name comes from the first model column
        /// whose caption matches this column's caption. The member is looked up once, on the first
        /// selected object's class info, and all objects are written through it. A blank expression
        /// or an empty selection changes nothing; a failed commit rolls the object space back and
        /// rethrows.
        /// </summary>
        public void UpdateByExpression(IGridLikeColumnInfo columnInfo) {
            var message = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_EnterExpression;
            var caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_Expression;
            var expression = XtraInputBox.Show(message, caption, null);
            if(!string.IsNullOrWhiteSpace(expression)) {
                var propName = ListView.Model.Columns.FirstOrDefault(x => x.Caption == columnInfo.Caption)!.PropertyName;
                // Only selected objects of the base object type are kept; any others are ignored.
                var objects = ListView.GetSelectedObjects().OfType<ElrivioBaseObject>().ToArray();
                BusinessModelling.ElrivioBaseObject? obj = objects.FirstOrDefault();
                if(obj != null) {
                    var propMember = obj.ClassInfo.FindMember(propName);
                    if(propMember == null) {
                        throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_MissingProperty, obj.ClassInfo.ClassType, propName));
                    }
                    foreach(BusinessModelling.ElrivioBaseObject item in objects) {
                        object? value = item.Evaluate(expression);
                        propMember.SetValue(item, value);
                    }
                    try {
                        ListView.ObjectSpace.CommitChanges();
                    }
                    catch(Exception) {
                        ListView.ObjectSpace.Rollback(true);
                        throw;
                    }
                }
            }
        }

        protected abstract void SelectAllInternal(bool useBeginUpdate);
        public abstract void Select(IEnumerable<object> rowObjects);

        public abstract void ExpandAll();
        public abstract void CollapseAll();
        public abstract void BestFitColumns();

        public abstract bool IsGroupingEnabled();

        /// <summary>
        /// Changes visibility so that visibleColumnCount columns end up visible. When too many are
        /// visible, those with the highest visible index are hidden first. When too few, hidden
        /// columns are shown in ascending visible-index order until the count is met or none
        /// remain. Example: 7 visible with a target of 5 hides the two with the largest indexes; 3
        /// visible, a target of 5 and one hidden column shows just that one.
        /// </summary>
        public void HideMultipleColumns(int visibleColumnCount) {
            var allVisible = Columns
                .Where(i => i.Visible)
                .OrderByDescending(i => i.VisibleIndex)
                .ToArray();
            var allInvisible = Columns
                .Where(i => !i.Visible)
                .OrderBy(i => i.VisibleIndex)
                .ToArray();
            if(allVisible.Length > visibleColumnCount) {
                int countToDelete = allVisible.Length - visibleColumnCount;
                for(int i = 0; i < countToDelete; i++) {
                    allVisible[i].Visible = false;
                }
            }
            else {
                int countToAdd = visibleColumnCount - allVisible.Length;
                int invisibleCount = allInvisible.Length;
                for(int i = 0; i < countToAdd; i++) {
                    if(invisibleCount > i) {
                        allInvisible[i].Visible = true;
                    }
                    else {
                        // Setting the counter to the bound ends the loop once every hidden column
                        // has been shown.
                        i = countToAdd;
                    }
                }
            }
        }

        public abstract void RemoveColumnsToTheRight(IGridLikeColumnInfo columnInfo);
        public abstract void SwitchAutoFilterRowVisibility();
        public abstract void ShowFilterEditor();
        /// <summary>
        /// An open form is closed; otherwise the derived class shows one, so repeated calls toggle
        /// the column chooser.
        /// </summary>
        public void SwitchColumnChooserVisibility() {
            CustomizationFormBase? form = CustomizationForm;
            if(form != null) {
                form.Close();
            }
            else {
                ShowCustomization();
            }
        }

        public abstract VELTETOR.Enterprise.Xaf.Win.Code.FontSizeChanger CreateFontSizeChanger(ElrivioSingleChoiceAction action);

        public abstract string GetFilter();
        public abstract void SetFilter(CriteriaOperator criteria);
        public abstract void SetFilter(string filter);
        /// <summary>
        /// True unless a derived wrapper overrides it.
        /// </summary>
        public virtual bool ActiveFilterEnabled {
            get { return true; }
        }
        public abstract void ClearSorting();
        public abstract void InvertSelection();
        public abstract void ClearSelection();
        protected abstract int GetLeftCoord();
        protected abstract void SetLeftCoord(int value);
        protected abstract IGridLikeColumnInfo? GetFocusedColumn();
        protected abstract void SetFocusedColumn(IGridLikeColumnInfo? colum);
        protected abstract void ShowCustomization();

        /// <summary>
        /// Removes a disposed column from both caches without forcing a reload. The property-name
        /// entry is removed only when the component entry was found, because the name is read from
        /// that column's XafColumnWrapper.
        /// </summary>
        protected void HandleColumDisposed(Component column) {
            IGridLikeColumnInfo? columnInfo = null;
            if(cachedColumnsByComponent != null && cachedColumnsByComponent.TryGetValue(column, out columnInfo)) {
                cachedColumnsByComponent.Remove(column);
            }
            if(cachedColumnsByPropertyName != null && columnInfo != null && columnInfo.XafColumnWrapper != null && !string.IsNullOrWhiteSpace(columnInfo.XafColumnWrapper.PropertyName) && cachedColumnsByPropertyName.ContainsKey(columnInfo.XafColumnWrapper.PropertyName)) {
                cachedColumnsByPropertyName.Remove(columnInfo.XafColumnWrapper.PropertyName);
            }
        }

        public abstract IGridLikeColumnInfo? FindColumn(DXPopupMenu menu);
        /// <summary>
        /// A null component returns null; reading the cache can trigger a reload first.
        /// </summary>
        public IGridLikeColumnInfo? FindColumn(Component? gridLikeColumn) {
            IGridLikeColumnInfo? result;
            if(gridLikeColumn != null && CachedColumnsByComponent.TryGetValue(gridLikeColumn, out result)) {
                return result;
            }
            return null;
        }
        /// <summary>
        /// Unknown property names return null instead of throwing.
        /// </summary>
        public IGridLikeColumnInfo? FindColumn(string propertyName) {
            IGridLikeColumnInfo? columnInfo;
            if(CachedColumnsByPropertyName.TryGetValue(propertyName, out columnInfo)) {
                return columnInfo;
            }
            return null;
        }
        public void MoveColumToFirstPosition(string fieldName, bool makeColumnVisible) {
            IGridLikeColumnInfo? columnInfo = FindColumn(fieldName);
            if(columnInfo != null) {
                MoveColumToFirstPosition(columnInfo, makeColumnVisible);
            }
        }
        /// <summary>
        /// Sets visible index 0. When makeColumnVisible is true, it also focuses the column and
        /// scrolls to the left edge by setting LeftCoord to 0.
        /// </summary>
        public void MoveColumToFirstPosition(IGridLikeColumnInfo columnInfo, bool makeColumnVisible) {
            columnInfo.VisibleIndex = 0;
            if(makeColumnVisible) {
                FocusedColumn = columnInfo;
                LeftCoord = 0;
            }
        }
        public void MoveColumToLastPosition(string fieldName, bool makeColumnVisible) {
            IGridLikeColumnInfo? columnInfo = FindColumn(fieldName);
            if(columnInfo != null) {
                MoveColumToLastPosition(columnInfo, makeColumnVisible);
            }
        }
        public void MoveColumToLastPosition(IGridLikeColumnInfo columnInfo, bool makeColumnVisible) {
            // Uses the current visible column count as the index. Example: with 4 visible columns
            // at indexes 0 to 3, the column gets index 4. When makeColumnVisible is true, it also
            // focuses the column and sets LeftCoord to Width.
            columnInfo.VisibleIndex = VisibleColumnsCount;
            if(makeColumnVisible) {
                FocusedColumn = columnInfo;
                LeftCoord = Width;
            }
        }
        /// <summary>
        /// Marks the caches stale and then adjusts tooltips. Because AdjustTooltipTexts reads the
        /// cache, the reload happens right away rather than on a later access.
        /// </summary>
        protected void HandleColumnsAddedEvent() {
            ForceReloadColumns = true;
            AdjustTooltipTexts();
        }
        protected abstract void ReloadColumnsInternal(Dictionary<Component, IGridLikeColumnInfo> cachedByComponent, Dictionary<string, IGridLikeColumnInfo> cachedByPropertyName);

        /// <summary>
        /// This wrapper always reports itself as grid-like and, by the methods below, never as a
        /// pivot grid or scheduler editor.
        /// </summary>
        public bool IsGridLikeListEditor(out IGridLikeListEditorWrapper wrapper) {
            wrapper = this;
            return true;
        
        }
        public abstract bool IsGridListEditor(out IGridListWrapper wrapper);
        public bool IsPivotGridListEditor(out IPivotGridListWrapper wrapper) {
            wrapper = null;
            return false;
        }
        public bool IsSchedulerListEditor() {
            return false;
        }

        public abstract void DisableCellCopy();
        public abstract void EnableCellCopy();
        public abstract void EnableCellCopyWithHeader();



        /// <summary>
        /// Runs the overridable DisposeCore, then suppresses finalization for this instance.
        /// </summary>
        public void Dispose() {
            DisposeCore();
            GC.SuppressFinalize(this);
        }
        protected virtual void DisposeCore() {
        }
    }
}
