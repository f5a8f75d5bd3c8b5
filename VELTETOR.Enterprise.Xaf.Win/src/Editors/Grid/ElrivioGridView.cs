/*
 * Extends the XAF grid view with a stored-dataset filter, unbound-column support, custom clipboard
 * and select-all behaviour, and filter-editor tweaks. The active stored dataset lives in
 * _activeStoredFilter. It is set by UpdateStoredDataSet, or restored from the list view model by
 * UpdateStoredFilterFromModel. UpdateStoredFilterCore then pushes its criteria into the collection
 * source under the "StoredDataSet" key, refreshes the filter-panel button and raises
 * DataSetChanged. The same button is laid out by UpdateButtonsRects and gets its tooltip in
 * GetToolTipObjectInfoCore, while the model keeps the dataset's id, name and filter text.
 */
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Filter;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Editors.Types;
using VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System.Drawing;
using DevExpress.XtraGrid.Drawing;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Code.StoredObjects;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Persistent.Impl.UI.Serializers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using DevExpress.Data.Utils;
using DevExpress.Drawing;
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.BusinessModelling.Security;
using DevExpress.Export;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using VELTETOR.Enterprise.BusinessModelling.UI;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid
{
    /// <summary>
    /// Each view is bound to exactly one list editor; most logic reads its model, type info,
    /// collection source and object space through ListEditor.
    /// </summary>
    public class ElrivioGridView : XafGridView
    {
        /// <summary>
        /// Null means no stored dataset is active. A non-null value forces the filter panel visible
        /// and shows the stored-filter button.
        /// </summary>
        private StoredViewData _activeStoredFilter = null;
        /// <summary>
        /// Built lazily on the first failing unbound cell and then returned for every later failing
        /// cell, so the super tooltip is created only once per view.
        /// </summary>
        private ToolTipControlInfo _unboundColumnErrorTooltip;
        /// <summary>
        /// Compared with the active dataset's filter text to decide whether the button tooltip is
        /// rebuilt. It is reset to null when no stored dataset is active.
        /// </summary>
        private string lastHandledTooltipFilter;
        private FilterControl _filterControl;

        /// <summary>
        /// Static, so one threshold is shared by every grid view. SelectAll compares the collection
        /// source's record count against it in non-client data access modes.
        /// </summary>
        public static int MaxSelectionCount { get; set; }
        /// <summary>
        /// Raised after the base class has handled the filter change, so subscribers see the
        /// updated ActiveFilter.
        /// </summary>
        public event EventHandler ActiveFilterChanged;
        /// <summary>
        /// Raised only after UpdateStoredFilterCore has added or removed the stored criteria for
        /// the new enabled state.
        /// </summary>
        public event EventHandler ActiveFilterEnabledChanged;
        /// <summary>
        /// Recreated every time UpdateEditorProperties runs; the previous adapter's events are
        /// unregistered first, and it is also cleared in Dispose.
        /// </summary>
        public GridViewEditorAdapter ActiveEditorAdapter { get; private set; }
        /// <summary>
        /// Throws for a null list editor. The stored-filter button is built here once and stays
        /// hidden until a stored dataset becomes active.
        /// </summary>
        public ElrivioGridView(ElrivioGridListEditor listEditor)
        {
            ElrivioArgumentException.ThrowIfNull(listEditor); ;
            ListEditor = listEditor;
            // Swaps repository items per cell: lookup editors in the auto-filter row are flagged,
            // and image-capable columns get an image item in data rows.
            CustomRowCellEdit += new CustomRowCellEditEventHandler(OnCustomRowCellEdit);
            OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Default;
            OptionsFilter.ShowCustomFunctions = DevExpress.Utils.DefaultBoolean.True;
            OptionsFilter.AllowMRUFilterList = false;
            // OriginalCaption holds plain text used for width measurement in UpdateButtonsRects,
            // while Caption holds the HTML-bold text that is drawn because AllowHtmlDraw is set
            // below.
            StoredFilterButton = new FilterEditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph) { OriginalCaption = "Moje oblíbené", Caption = "<b>Moje oblíbené</b>" };
            StoredFilterButton.ImageOptions.AssignImage("Enum_StoredViewType_DataSet", 16);
            StoredFilterButton.ImageLocation = ImageLocation.BeforeText;
            StoredFilterButton.Visible = false;
            // This initial text does not survive: UpdateStoredFilterCore clears it or replaces it
            // with the friendly filter text of the active dataset.
            StoredFilterButton.ToolTip = "Tooltip";
            StoredFilterButton.Enabled = true;
            StoredFilterButton.ObjectInfo = new FilterEditorButtonObjectInfoArgs(StoredFilterButton);
            StoredFilterButton.ObjectInfo.AllowHtmlDraw = true;

            OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            // Headers are off by default. CopyToClipBoard switches them on only for the
            // RowAndHeader mode and then sets them back to False.
            OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.False;
            OptionsSelection.EnableAppearanceFocusedRow = true;
            OptionsSelection.EnableAppearanceFocusedCell = true;
            KeyDown += ElrivioGridView_KeyDown;
        }

        /// <summary>
        /// Ctrl+C copies only the focused cell's display text instead of the whole row. While an
        /// in-place editor is open, the key is left unhandled so the editor receives it.
        /// </summary>
        private void ElrivioGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                if (ActiveEditor != null)
                {
                    return;
                }

                this.CopyToClipBoard(GridCopyToClipboardMode.Cell);
                // Marking the key handled and suppressing the key press stops the default grid
                // copy from running after the custom one.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Copies in one of three modes inside BeginUpdate/EndUpdate, so toggling clipboard options
        /// does not repaint the view. An empty or null cell text leaves the clipboard unchanged.
        /// </summary>
        public void CopyToClipBoard(GridCopyToClipboardMode mode)
        {
            try
            {
                BeginUpdate();

                if (mode == GridCopyToClipboardMode.Cell)
                {
                    var value = GetFocusedDisplayText();
                    if (!string.IsNullOrEmpty(value))
                    {
                        DevExpress.Data.Utils.SafeClipboardWin.Instance.SetText(value);
                    }
                }
                else if (mode == GridCopyToClipboardMode.Row)
                {
                    // Row mode uses the base grid copy of the selected rows, with column headers
                    // excluded per the constructor setting.
                    CopyToClipboard();
                }
                else if (mode == GridCopyToClipboardMode.RowAndHeader)
                {
                    try
                    {
                        // Headers are enabled only around this single copy; the inner finally
                        // restores False even if the copy throws.
                        OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.True;
                        CopyToClipboard();
                    }
                    finally
                    {
                        OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.False;
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }
        /// <summary>
        /// Builds the columns offered in the filter editor. In any mode other than Client, members
        /// that are not persistent, not aliased and not lists are dropped. This also applies when
        /// there is no collection source, because the null-propagated mode is then not equal to
        /// Client.
        /// </summary>
        protected override FilterColumnCollection CreateFilterColumnCollection()
        {
            var ret = base.CreateFilterColumnCollection();
            if (ret != null && (ListEditor.GetCollectionSource()?.DataAccessMode) != CollectionSourceDataAccessMode.Client )
            {
                // Iterates backwards, so RemoveAt does not shift the items that have not been
                // visited yet.
                for (int i = ret.Count - 1; i >= 0; i--)
                {
                    var column = ret[i];
                    var member = ListEditor.TypeInfo.FindMember(column.FieldName, false);
                    if (member != null && !member.IsPersistent && !member.Source.IsAliased && !member.IsList)
                    {
                        ret.RemoveAt(i);
                    }
                }
            }

            // Unbound columns are merged in afterwards. The collection is created lazily only when
            // the base returned null and at least one unbound column exists; otherwise a null
            // result stays null.
            foreach (var column in this.Columns.OfType<XafUnboundGridColumn>())
            {
                if (ret == null)
                {
                    ret = new FilterColumnCollection();
                }
                var filterColumn = ret[column.FieldName];
                if (filterColumn == null)
                {
                    // DateTime unbound columns get the date clause set, so date operators appear
                    // in the editor; every other type uses the generic clauses.
                    var clauseClass = column.UnboundDataType == typeof(DateTime) ? FilterColumnClauseClass.DateTime : FilterColumnClauseClass.Generic;
                    // The column's real editor is cloned, so the filter editor does not share the
                    // repository item used by the grid cells.
                    var c = new UnboundFilterColumn(column.Caption, column.FieldName, column.UnboundDataType, column.RealColumnEdit.Clone() as RepositoryItem, clauseClass);
                    ret.Add(c);
                }
                else if (column.VisibleIndex < 0)
                {
                    ret.Remove(filterColumn);
                }
            }

            return ret;
        }
        /// <summary>
        /// Checks are made in order: first the stored-filter button area, then failing unbound
        /// cells, and otherwise the base tooltip. If no hint hit info is available, only the base
        /// tooltip is used.
        /// </summary>
        protected override ToolTipControlInfo GetToolTipObjectInfoCore(GraphicsCache cache, Point p)
        {
            GridHitInfo hitInfo = GetHintObjectInfo() as GridHitInfo;
            if (hitInfo != null)
            {
                if (!string.IsNullOrWhiteSpace(StoredFilterButton.ToolTip))
                {
                    // The button's bounds come from UpdateButtonsRects, so this hit test only
                    // matches once the filter panel has been laid out.
                    if (StoredFilterButton.ObjectInfo.Bounds.Contains(p))
                    {
                        var args = new SuperToolTipSetupArgs();
                        args.Contents.Text = StoredFilterButton.ToolTip;
                        var tooltip = new SuperToolTip();
                        tooltip.Setup(args);
                        return new ToolTipControlInfo { SuperTip = tooltip };
                    }
                }

                if (hitInfo.HitTest == GridHitTest.RowCell && hitInfo.InDataRow)
                {
                    // A cell whose computed value is UnboundErrorObject.Value marks an unbound
                    // expression that failed to evaluate; only such cells get the error tooltip.
                    if (hitInfo.Column is XafUnboundGridColumn unboundColumn && GetRowCellValue(hitInfo.RowHandle, unboundColumn) == UnboundErrorObject.Value)
                    {
                        if (_unboundColumnErrorTooltip == null)
                        {
                            SuperToolTipSetupArgs superArgs = new SuperToolTipSetupArgs();
                            superArgs.Title.Text = LocalizationResource.FailedToEvaluateCustomProperty;
                            // Environment.NewLine is passed as the single format argument, so
                            // every {0} in the localized text becomes a line break.
                            superArgs.Contents.Text = string.Format(LocalizationResource.TheValueForThisCellCouldNotBeCalculatedPleaseCheckTheSyntaxAndValidityOfTheSpecifiedCriteria00BPossibleCausesOfTheErrorB0ReferenceToAColumnThatDoesNotExistInTheCurrentDataModel0UnsupportedUseOfJoinsEGFreeJoinsInThisContext0MathematicalErrorEGDivisionByZeroOrInvalidDataConversion0TypoInTheFieldName, Environment.NewLine);
                            superArgs.Title.ImageOptions.AssignImage("Alert_Error", 20);
                            SuperToolTip superTooltip = new SuperToolTip();
                            superTooltip.Setup(superArgs);
                            // HTML is turned off, so the localized explanation is shown as literal
                            // text.
                            superTooltip.AllowHtmlText = DevExpress.Utils.DefaultBoolean.False;
                            _unboundColumnErrorTooltip = new ToolTipControlInfo { Object = UnboundErrorObject.Value, SuperTip = superTooltip };
                        }
                        return _unboundColumnErrorTooltip;
                    }
                }
            }

            return base.GetToolTipObjectInfoCore(cache, p);
        }
        private bool CalculateIsShowFilterPanelProperty()
        {
            // An active stored dataset keeps the panel visible even when the grid has no filter of
            // its own, so its button and close button stay reachable.
            if (_activeStoredFilter != null)
            {
                return true;
            }
            return base.IsShowFilterPanel;
        }
        public override Boolean IsShowFilterPanel { get { return CalculateIsShowFilterPanelProperty(); } }
        public ElrivioGridListEditor ListEditor { get;}
        public ElrivioGridViewInfo ElrivioGridViewInfo { get; private set; }
        /// <summary>
        /// Replaces the base view info with ElrivioGridViewInfo and keeps a typed reference to it;
        /// the base field fViewInfo must point to the same instance for the base view to use it.
        /// </summary>
        protected override void CreateViewInfo()
        {
            this.ElrivioGridViewInfo = new ElrivioGridViewInfo(this);
            fViewInfo = this.ElrivioGridViewInfo;
        }

        /// <summary>
        /// Handles only Elrivio lookup repository items and leaves every other editor unchanged.
        /// </summary>
        private void OnCustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.RepositoryItem is ElrivioRepositoryItemLookupEdit repositoryItem)
            {
                if (IsFilterRow(e.RowHandle))
                {
                    // In the auto-filter row, editors created from this item are flagged
                    // IsAutoFilterRow. The Disposed handler removes both subscriptions again.
                    repositoryItem.Disposed += RepositoryItemOnDisposed;
                    repositoryItem.EditorCreated += RepositoryItemOnEditorCreated;
                }
                else if (IsDataRow(e.RowHandle) && e.Column is ElrivioGridColumn column)
                {
                    if (column.IsControlImageSupported)
                    {
                        // The cell value is cast with as, so a value that does not implement
                        // IControlImageSupported reaches GetOrCreateImageRepositoryItem as null.
                        var controlImageSupported = e.CellValue as IControlImageSupported;
                        e.RepositoryItem = column.GetOrCreateImageRepositoryItem(GridControl, controlImageSupported);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the model's unbound-column node in step with the grid column, matched by
        /// FieldName. It deletes the node, or writes the current VisibleIndex into its Index.
        /// Nothing happens if the model is not an Elrivio list view or has no matching node.
        /// </summary>
        private void SynchronizeUnboundColumnWithModel(XafUnboundGridColumn column, bool delete)
        {
            if (ListEditor.Model is IElrivioModelListViewWin elrivioModelListView)
            {
                if (elrivioModelListView.UnboundColumns.Count > 0)
                {
                    var unboundColumn = elrivioModelListView.UnboundColumns[column.FieldName];
                    if (unboundColumn != null)
                    {
                        if (delete)
                        {
                            unboundColumn.Remove();
                        }
                        else
                        {
                            unboundColumn.Index = column.VisibleIndex;
                        }
                    }
                }
            }
        }
        protected override void OnColumnVisibleIndexChangedEx(GridColumn column)
        {
            base.OnColumnVisibleIndexChangedEx(column);
            // Only hiding an unbound column is synchronized here. The index (-1) is written first,
            // and then OnColumnDeleted removes the model node, so a hidden unbound column
            // disappears from the model.
            if (column is XafUnboundGridColumn unboundColumn)
            {
                if (unboundColumn.VisibleIndex < 0)
                {
                    SynchronizeUnboundColumnWithModel(unboundColumn, false);
                    OnColumnDeleted(unboundColumn); //odstraneni z modelu
                }
            }
            else
            if (column is ElrivioGridColumn elrivioColumn)
            {
                // Other Elrivio columns are notified of every visible index change.
                elrivioColumn.OnColumnVisibileIndexChanged();
            }
        }
        protected override void OnColumnDeleted(GridColumn column)
        {
            base.OnColumnDeleted(column);
            if (column is XafUnboundGridColumn unboundColumn)
            {
                // After the base deletion, the matching unbound-column node is removed from the
                // model.
                SynchronizeUnboundColumnWithModel(unboundColumn, true);
            }
        }

        /// <summary>
        /// The handler is static, so the same delegate can be detached from any repository item in
        /// RepositoryItemOnDisposed without keeping a reference to this view.
        /// </summary>
        private static void RepositoryItemOnEditorCreated(object sender, ElrivioLookupEdit editor)
        {
            editor.ElrivioProperties.IsAutoFilterRow = true;
        }
        private static void RepositoryItemOnDisposed(object sender, EventArgs e)
        {
            // The sender is cast directly, because only ElrivioRepositoryItemLookupEdit instances
            // are subscribed in OnCustomRowCellEdit.
            var repositoryItem = (ElrivioRepositoryItemLookupEdit)sender;
            repositoryItem.Disposed -= RepositoryItemOnDisposed;
            repositoryItem.EditorCreated -= RepositoryItemOnEditorCreated;
        }
        /// <summary>
        /// Client mode, a missing collection source, or an object space that is not an
        /// IElrivioObjectSpace selects all immediately. Otherwise, above MaxSelectionCount, a user
        /// with a system account gets a confirmation and other users get a warning with no
        /// selection. For example, with a limit of 500 and 800 records, a regular user sees the
        /// message with 500 and nothing is selected.
        /// </summary>
        public override void SelectAll()
        {
            bool performSelectAll = true;
            var collectionSource = ListEditor?.GetCollectionSource();
            if (collectionSource != null && collectionSource.DataAccessMode != CollectionSourceDataAccessMode.Client)
            {
                if (collectionSource.ObjectSpace is IElrivioObjectSpace os)
                {
                    // GetCount is compared strictly, so exactly MaxSelectionCount records are
                    // still selected without asking.
                    if (collectionSource.GetCount() > MaxSelectionCount)
                    {
                        if (os.HasCurrentUserSystemAccount())
                        {
                            performSelectAll = BaseGridLikeWrapper.AskSelectAllConfirmation();
                        }
                        else
                        {
                            performSelectAll = false;
                            var format = LocalizationResource.InTheCurrentModeItIsNotPossibleToSelectMoreThan0Records;
                            this.ListEditor.XafApplication.ShowAlertWarning(string.Format(format, MaxSelectionCount), "", true, "select_all_warning");
                        }
                    }
                }
            }
            if (performSelectAll)
            {
                base.SelectAll();
            }
        }
        /// <summary>
        /// The old adapter is unregistered before the base applies properties to the new editor, so
        /// its handlers do not react to the reconfiguration. Create may return null for editors
        /// without an adapter, and then no adapter is active.
        /// </summary>
        protected override void UpdateEditorProperties(BaseEdit editor)
        {
            if (ActiveEditorAdapter != null)
            {
                ActiveEditorAdapter.UnregisterEvents();
                ActiveEditorAdapter = null;
            }
            base.UpdateEditorProperties(editor);
            ActiveEditorAdapter = GridViewEditorAdapter.Create(this, editor);
            if (ActiveEditorAdapter != null)
            {
                ActiveEditorAdapter.RegisterEvents();
                // The adapter is synchronized with the focused column right after registration, so
                // the editor reflects that column's settings from the start.
                ActiveEditorAdapter.UpdateEditor(FocusedColumn);
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Unregisters the adapter's events before the base dispose releases the editors they
            // are attached to.
            if (ActiveEditorAdapter != null)
            {
                ActiveEditorAdapter.UnregisterEvents();
                ActiveEditorAdapter = null;
            }
            base.Dispose(disposing);
        }
        protected override void OnActiveFilterChanged(object sender, EventArgs e)
        {
            base.OnActiveFilterChanged(sender, e);
            ActiveFilterChanged?.Invoke(this, e);
        }
        protected override void OnActiveFilterCriteriaChanged()
        {
            base.OnActiveFilterCriteriaChanged();
        }
        protected override void OnActiveFilterEnabledChanged()
        {
            base.OnActiveFilterEnabledChanged();
            // UpdateStoredFilterCore reads ActiveFilterEnabled. Disabling the grid filter
            // therefore also removes the stored criteria, and enabling it applies them again.
            UpdateStoredFilterCore();
            ActiveFilterEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the active stored dataset, or null when none is active.
        /// </summary>
        public StoredViewData GetActiveStoredDataSet()
        {
            return _activeStoredFilter;
        }

        /// <summary>
        /// Activates a dataset, or clears it with null, applies its criteria, and records its id,
        /// name and filter in the model. A null dataset clears all three. With updateActiveFilter
        /// the grid's own filter is dropped and the filter is enabled, so only the stored dataset
        /// filters the data.
        /// </summary>
        public void UpdateStoredDataSet(StoredViewData storedFilter, bool updateActiveFilter = true)
        {
            _activeStoredFilter = storedFilter;
            UpdateStoredFilterCore();

                if (ListEditor.Model is IElrivioModelListViewWin elrivioModelListView)
                {
                    elrivioModelListView.StoredDataSetIdOriginal = _activeStoredFilter?.IdOriginal;
                    elrivioModelListView.StoredDataSetName = _activeStoredFilter?.Name;
                    elrivioModelListView.StoredDataSetFilter = _activeStoredFilter?.DataSet?.Filter;
                }

            if (updateActiveFilter == true)
            {
                // Changing ActiveFilterEnabled can raise OnActiveFilterEnabledChanged, which runs
                // UpdateStoredFilterCore again with the dataset already set.
                ActiveFilterCriteria = null;
                ActiveFilterEnabled = true;
            }
        }

        /// <summary>
        /// Restores the dataset recorded in the model. A non-blank id wins and is loaded from the
        /// database, and a failed load gives null. Otherwise the name and filter must both be
        /// non-blank to build an in-memory dataset. UpdateStoredFilterCore always runs, so stale
        /// "StoredDataSet" criteria are removed when nothing is restored.
        /// </summary>
        internal void UpdateStoredFilterFromModel()
        {
            _activeStoredFilter = null;

            if (ListEditor.Model is IElrivioModelListViewWin elrivioModelListView)
            {
                if (string.IsNullOrWhiteSpace(elrivioModelListView.StoredDataSetIdOriginal) == false)
                {
                    var objectSpace = ListEditor.GetCurrentObjectSpace();
                    _activeStoredFilter = LoadStoredObject(objectSpace.ElrivioSession, elrivioModelListView.StoredDataSetIdOriginal);
                }
                else if (string.IsNullOrWhiteSpace(elrivioModelListView.StoredDataSetName) == false && string.IsNullOrWhiteSpace(elrivioModelListView.StoredDataSetFilter) == false)
                {
                    _activeStoredFilter = new StoredViewData
                    {
                        Name = elrivioModelListView.StoredDataSetName,
                        DataSet = new StoredDataSetData
                        {
                            Filter = elrivioModelListView.StoredDataSetFilter
                        }
                    };
                }
            }

            UpdateStoredFilterCore();
        }

        /// <summary>
        /// Returns null when there is no current user, when no single matching record with a
        /// non-blank name and data exists, or when any step throws. That includes JSON parsing,
        /// since AsObject fails for non-object JSON.
        /// </summary>
        private StoredViewData LoadStoredObject(IElrivioSession session, string idOriginal)
        {
            StoredViewData storedData = null;
            try
            {
                var userId = session.GetCurrentUserId();
                if (userId != null)
                {
                    // This reserved id is not looked up in the database; the favorite dataset is
                    // generated from the model class's type info.
                    if (idOriginal == "my-favorite-auto-generated-data-set")
                    {
                        return StoredViewControllerHandler.CreateMyFavoriteFilter(ListEditor.Model.ModelClass.TypeInfo);
                    }
                    else
                    {
                        var operatorUser = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser(session, null);
                        var operatorFavorite = FavoriteObjectManager.CreateFavoriteCriteria(typeof(StoredView));
                        var idOriginalSpecial = new BinaryOperator(nameof(StoredView.IdOriginal), idOriginal);

                        XPClassInfo classInfo = session.GetClassInfo<StoredView>();
                        using (ElrivioXPView storedView = new ElrivioXPView(session, classInfo))
                        {
                            storedView.AddProperty(nameof(StoredView.Name));
                            storedView.AddProperty(nameof(StoredView.Data));
                            storedView.TopReturnedRecords = 1;
                            // The record must match the id, be a favorite and be visible to the
                            // current user. Only Name and Data are fetched, and at most one row is
                            // read.
                            storedView.Criteria = CriteriaOperator.And(idOriginalSpecial, operatorFavorite, operatorUser);
                            if (storedView.Count == 1)
                            {
                                var name = (string)storedView[0][nameof(StoredView.Name)];
                                var data = (string)storedView[0][nameof(StoredView.Data)];
                                if (string.IsNullOrWhiteSpace(name) == false && string.IsNullOrWhiteSpace(data) == false)
                                {
                                    StoredViewData storedDataSet = new StoredViewData { Name = name };
                                    // Data holds the serialized dataset as a JSON object, which
                                    // StoredObjectSerializer unpacks into the new StoredViewData.
                                    JsonObject json = JsonNode.Parse(data).AsObject();
                                    StoredObjectSerializer.FillStoredViewDataFromJson(storedDataSet, json);
                                    storedData = storedDataSet;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                storedData = null;
            }
            return storedData;
        }

        /// <summary>
        /// Replaces object reference tokens in a criteria string with readable text. Blank input
        /// returns null. A token whose type, Id member, key conversion or lookup fails stays
        /// unchanged, and so does one where any exception is thrown.
        /// </summary>
        private string CustomizeCriteriaString(string criteriaString)
        {
            if (string.IsNullOrWhiteSpace(criteriaString))
            {
                return null;
            }

            // Captures the type name up to the first '(' and the key up to the next ')'. For
            // example, ##XpoObject#Customer(42)# gives Type "Customer" and Key "42".
            var regexEnum = new Regex(@"##XpoObject#(?<Type>[^(]+)\((?<Key>[^)]+)\)#");
            criteriaString = regexEnum.Replace(criteriaString, (match) =>
            {
                string manipulatedValue;
                try
                {
                    if (ListEditor != null)
                    {
                        var typeName = match.Groups["Type"].Value;
                        var key = match.Groups["Key"].Value;
                        var typeInfo = XpoCache.FindTypeInfo(typeName, false);
                        if (typeInfo != null)
                        {
                            var memberKey = typeInfo.FindMember("Id", false);
                            if (memberKey != null)
                            {
                                // The key text is converted to the Id member's type, such as "42"
                                // to an integer key, so the BinaryOperator compares typed values.
                                var keyConverted = DefaultConverter.ConvertToTypeFromNotNull(memberKey.MemberType, key);
                                if (keyConverted != null)
                                {
                                    var criteria = new BinaryOperator(memberKey.Name, keyConverted);
                                    var os = ListEditor.GetCurrentObjectSpace();
                                    // An object already loaded in the object space is preferred,
                                    // and its ToString becomes the replacement text without
                                    // querying the database.
                                    var cachedDisplayableMember = os.FindObjectInMemory(typeInfo.Type, criteria, false);
                                    if (cachedDisplayableMember != null)
                                    {
                                        manipulatedValue = cachedDisplayableMember.ToString();
                                    }
                                    else
                                    {
                                        DevExpress.ExpressApp.DC.IMemberInfo memberField = typeInfo.Source.DefaultMember;
                                        if (memberField != null && (memberField.IsPersistent || memberField.IsAliased))
                                        {
                                            // Only a persistent or aliased string default member
                                            // qualifies. Names containing "Id" and the owner and
                                            // author name members are excluded, and the token then
                                            // stays as it is.
                                            if (memberField.MemberType == typeof(string) && memberField.Name.Contains("Id") == false && memberField.Name != "ObjectOwnerId" && memberField.Name != "ObjectOwnerName" && memberField.Name != "ObjectLastUpdateAuthorName")
                                            {
                                                var xpClassInfo = memberKey.Owner.XPClassInfo;
                                                using (ElrivioXPView xpView = new ElrivioXPView(os, xpClassInfo))
                                                {
                                                    xpView.AddProperty(memberField.Name);
                                                    xpView.Criteria = criteria;
                                                    xpView.TopReturnedRecords = 1;
                                                    if (xpView.Count == 1)
                                                    {
                                                        var value = xpView[0][memberField.Name]?.ToString();
                                                        // The value is wrapped in single quotes; a null
                                                        // value gives '' because string concatenation treats
                                                        // null as empty.
                                                        manipulatedValue = '\'' + value + '\'';
                                                    }
                                                    else
                                                    {
                                                        manipulatedValue = match.Value;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                manipulatedValue = match.Value;
                                            }
                                        }
                                        else
                                        {
                                            manipulatedValue = match.Value;
                                        }
                                    }
                                    return manipulatedValue;
                                }
                            }
                        }
                        return match.Value;
                    }
                    else
                    {
                        return match.Value;
                    }
                }
                catch (Exception)
                {
                    manipulatedValue = match.Value;
                }
                return manipulatedValue;
            });
            return criteriaString;
        }
        /// <summary>
        /// Uses the display generator with translated captions first. If that throws or gives blank
        /// text, the raw criteria string is used. Object tokens are then replaced, and if that step
        /// fails, the raw criteria string is returned. Null criteria give null.
        /// </summary>
        public string GetFriendlyFilterText(CriteriaOperator criteria)
        {
            if (criteria is null)
            {
                return null;
            }

            string friendlyText = null;
            try
            {
                friendlyText = DisplayCriteriaGenerator.Process(new CriteriaSource(ListEditor.TypeInfo), criteria).ToString();
            }
            catch
            {
                //nevadí, dojde k fallbacku níže
            }

            try
            {
                if (string.IsNullOrWhiteSpace(friendlyText))
                {
                    friendlyText = criteria.ToString();
                }
                friendlyText = CustomizeCriteriaString(friendlyText);
                return friendlyText;
            }
            catch
            {
                //nevadí
            }
            return criteria.ToString(); //failback
        }

        /// <summary>
        /// Supplies the display generator with translated member captions and value texts based on
        /// the list editor's type info.
        /// </summary>
        private class CriteriaSource : IDisplayCriteriaGeneratorNamesSource
        {
            public ElrivioTypeInfo TypeInfo { get; }

            public CriteriaSource(ElrivioTypeInfo typeInfo)
            {
                this.TypeInfo = typeInfo;
            }
            /// <summary>
            /// Path members join each segment's translated caption with '.', so Customer.Name
            /// becomes the Customer caption, a dot, and the Name caption. An unknown property keeps
            /// its raw name.
            /// </summary>
            public string GetDisplayPropertyName(OperandProperty property)
            {
                var member = this.TypeInfo.FindMember(property.PropertyName, throwExceptionIfNotFound: false);
                if (member != null)
                {
                    if (member.IsPathMember)
                    {
                        StringBuilder builder = new StringBuilder();
                        foreach (DevExpress.ExpressApp.DC.IMemberInfo tMemberInfo in member.Source.GetPath())
                        {
                            var memberInfo = TypeInfoExtension.ToElrivioMemberInfo(tMemberInfo, true);
                            if (builder.Length > 0)
                            {
                                builder.Append('.');
                            }
                            builder.Append(memberInfo.Translation.GetCaption());
                        }
                        return builder.ToString();
                    }
                    return member.Translation.GetCaption();
                }
                return property.PropertyName;
            }
            public string GetValueScreenText(OperandProperty property, Object value)
            {
                // Enum values are shown through their translation, found by enum type and value
                // name; a null value is shown as "NULL".
                if (value is Enum)
                {
                    return XpoCache.FindTranslation(value.GetType(), value.ToString(), null);
                }
                return value?.ToString() ?? "NULL";
            }
        }

        private void GridListEditor_CustomizePropertyDescriptorCollection(object sender, CustomizePropertyDescriptorCollectionEventArgs e)
        {
            var collectionToRemove = new List<PropertyDescriptor>();
            if (ListEditor.GetDataAccessMode() == null)
            {
                return;
            }

            var ti = e.PropertyDescriptorCollection is XafPropertyDescriptorCollection collection ? collection.TypeInfo : ListEditor.TypeInfo;

            foreach (PropertyDescriptor p in e.PropertyDescriptorCollection)
            {
                if (ti.FindMember(p.Name) != null)
                {
                    collectionToRemove.Add(p);
                }
            }
            foreach (PropertyDescriptor p in collectionToRemove)
            {
                e.PropertyDescriptorCollection.Remove(p);
            }
        }

        /// <summary>
        /// Applies the active dataset to the collection source under the "StoredDataSet" key and
        /// keeps the button's visibility, caption and tooltip in sync. DataSetChanged is raised
        /// only when the criteria actually changed.
        /// </summary>
        private void UpdateStoredFilterCore()
        {
            var isModified = false;
            StoredFilterButton.Visible = _activeStoredFilter != null;
            StoredFilterButton.OriginalCaption = _activeStoredFilter?.Name;
            StoredFilterButton.Caption = $"<b>{_activeStoredFilter?.Name}</b>";
            if (lastHandledTooltipFilter != _activeStoredFilter?.DataSet?.Filter)
            {
                //lze měnit tooltip
                StoredFilterButton.ToolTip = null;
                if (_activeStoredFilter == null)
                {
                    lastHandledTooltipFilter = null; //reset
                }
            }
            CollectionSourceBase collectionSource = null;
            // Without a dataset, or with the grid filter disabled, the stored criteria are
            // removed. Remove returns false when the key is absent, and a missing source or
            // criteria also counts as no change.
            if (_activeStoredFilter == null || ActiveFilterEnabled == false)
            {
                isModified = ListEditor?.GetCollectionSource()?.Criteria?.Remove("StoredDataSet") ?? false;
            }
            else if (_activeStoredFilter != null)
            {
                try
                {
                    collectionSource = ListEditor?.GetCollectionSource();
                    // Parsing can throw for invalid filter text; the catch below then deactivates
                    // the dataset instead of letting the error reach the caller.
                    var filterCriteria = ListEditor.GetCurrentObjectSpace().ElrivioSession.ParseCriteria(_activeStoredFilter.DataSet?.Filter);
                    if (collectionSource != null)
                    {
                        // An empty filter parses to null, which removes the criteria rather than
                        // storing a null entry.
                        if (filterCriteria == null)
                        {
                            isModified = collectionSource.Criteria.Remove("StoredDataSet");
                        }
                        else
                        {
                            if (collectionSource.Criteria.TryGetValue("StoredDataSet", out var currentCriteria))
                            {
                                // Criteria are compared by string form, so reapplying an equal
                                // filter neither reassigns the entry nor raises DataSetChanged.
                                if (currentCriteria.ToString().Equals(filterCriteria.ToString()))
                                {
                                    isModified = false;
                                }
                                else
                                {
                                    collectionSource.Criteria["StoredDataSet"] = filterCriteria;
                                    isModified = true;
                                }
                            }
                            else
                            {
                                collectionSource.Criteria["StoredDataSet"] = filterCriteria;
                                isModified = true;
                            }
                        }
                    }

                    if (lastHandledTooltipFilter != _activeStoredFilter?.DataSet?.Filter)
                    {
                        StoredFilterButton.ToolTip = GetFriendlyFilterText(filterCriteria); //lze měnit tooltip
                    }
                }
                catch (Exception ex)
                {
                    // The failing dataset is kept only to report it. The view, the model fields
                    // and the collection source are all reset, so a broken filter is not restored
                    // again from the model.
                    var erroneousFilter = _activeStoredFilter;
                    _activeStoredFilter = null;
                    if (ListEditor.Model is IElrivioModelListViewWin elrivioModelListView)
                    {
                        elrivioModelListView.StoredDataSetIdOriginal = null;
                        elrivioModelListView.StoredDataSetFilter = null;
                        elrivioModelListView.StoredDataSetName = null;
                    }
                    isModified = true;
                    // collectionSource is still null if the exception happened while it was being
                    // obtained, hence the null check.
                    collectionSource?.Criteria.Remove("StoredDataSet");

                    if (erroneousFilter != null)
                    {
                        StoredObjectControllerHandler.ShowErrorForStoredDataSet(ListEditor.XafApplication, erroneousFilter, ex);
                    }
                }
            }
            // A change in criteria is the only trigger for DataSetChanged; caption and tooltip
            // updates alone do not raise it.
            if (isModified)
            {
                DataSetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler DataSetChanged;
        /// <summary>
        /// Hooks the custom value editor and menu filtering into each new filter editor and keeps a
        /// reference to it. The Disposed handler detaches all three subscriptions again.
        /// </summary>
        protected override void OnFilterEditorCreated(FilterControlEventArgs e)
        {
            base.OnFilterEditorCreated(e);
            e.FilterEditor.CustomValueEditor += FilterEditor_CustomValueEditor;
            e.FilterEditor.PopupMenuShowing += FilterEditor_PopupMenuShowing;
            (e.FilterEditor as Component).Disposed += FilterEditor_Disposed;
            _filterControl = e.FilterEditor;
        }

        private void FilterEditor_Disposed(object sender, EventArgs e)
        {
            (sender as FilterControl).CustomValueEditor -= FilterEditor_CustomValueEditor;
            (sender as FilterControl).PopupMenuShowing -= FilterEditor_PopupMenuShowing;
            (sender as FilterControl).Disposed -= FilterEditor_Disposed;
        }

        /// <summary>
        /// Skrývá operátory, které u BusinessModelType nemají smysl (tzn. XxxLike)
        /// </summary>
        private void FilterEditor_PopupMenuShowing(object sender, DevExpress.XtraEditors.Filtering.PopupMenuShowingEventArgs e)
        {
            // Acts only on the value menu of ClauseNodeEx nodes whose property type is
            // BusinessModelType. Menu items are matched by their ClauseType tag.
            if (e.MenuType == FilterControlMenuType.Value)
            {
                if (e.CurrentNode is ClauseNodeEx currentNode)
                {
                    if (currentNode.Property?.Type == typeof(BusinessModelType))
                    {
                        foreach (var item in e.Menu.Items.OfType<DXMenuItem>())
                        {
                            object tag = item.Tag;
                            if (tag is ClauseType clauseType)
                            {
                                if (_disabledForBusinessModelType.Contains(clauseType))
                                {
                                    item.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Five clause types are hidden for BusinessModelType: Like, NotLike, Between, StartsWith
        /// and EndsWith.
        /// </summary>
        private static readonly List<ClauseType> _disabledForBusinessModelType = [ClauseType.Like, ClauseType.NotLike, ClauseType.Between, ClauseType.StartsWith, ClauseType.EndsWith];

        private void FilterEditor_CustomValueEditor(object sender, CustomValueEditorArgs e)
        {
            // BusinessModelType values are edited with a dedicated lookup that has all type rows
            // loaded, instead of the default editor for that type.
            if (e.PropertyType == typeof(BusinessModelType))
            {
                var item = new RepositoryItemBusinessModelTypeLookUpEdit();
                item.LoadAllTypeRows();
                e.RepositoryItem = item;
            }
        }

        /// <summary>
        /// Sizes the stored-filter button from its plain caption plus 30 pixels, DPI scaled, and
        /// places it 10 scaled pixels right of the panel's active button at full panel height. A
        /// 70-pixel caption at 150% scaling gives a width of 150. The state is reset to Normal on
        /// every layout.
        /// </summary>
        internal void UpdateButtonsRects(GridFilterPanelInfoArgs panelInfo, Rectangle bounds)
        {
            if (StoredFilterButton != null)
            {
                var size = TextRenderer.MeasureText(StoredFilterButton.OriginalCaption, StoredFilterButton.Appearance.Font);
                this.StoredFilterButton.Width = ScaleDPI.ScaleHorizontal(size.Width + 30);
                StoredFilterButton.ObjectInfo.State = ObjectState.Normal;

                int xPos = panelInfo.ActiveButtonBounds.X + panelInfo.ActiveButtonBounds.Width + ScaleDPI.ScaleHorizontal(10);
                this.StoredFilterButton.ObjectInfo.Bounds = new Rectangle(xPos, bounds.Y, this.StoredFilterButton.Width, ViewInfo.FilterPanel.Bounds.Height);
            }
        }
        public event EventHandler CustomButtonClick;
        /// <summary>
        /// Raises CustomButtonClick with the clicked editor button as sender, not the view.
        /// </summary>
        public virtual void OnCustomButtonClick(DevExpress.XtraEditors.Controls.EditorButton b, EventArgs ea)
        {
            EventHandler handler = CustomButtonClick;
            if (handler != null)
            {
                handler(b, ea);
            }
        }

        /// <summary>
        /// Clicking the filter panel's close button also clears the stored dataset and the grid's
        /// own filter, through UpdateStoredDataSet with updateActiveFilter set.
        /// </summary>
        internal void DoFilterPannelPressed(Point location)
        {
            var gridHitInfo = CalcHitInfo(location);
            if (gridHitInfo.HitTest == GridHitTest.FilterPanelCloseButton)
            {
                UpdateStoredDataSet(null, true);
            }
        }
        private FilterEditorButton StoredFilterButton { get; }

        internal VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Filter.FilterEditorButton GetStoredFilterEditorButton()
        {
            return StoredFilterButton;
        }
         internal VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Filter.FilterEditorButton GetMoveStoredFilterEditorButton()
        {
            return null;
        }
        /// <summary>
        /// Gives the right edge of the visible stored-filter button, so that space can be skipped
        /// when drawing the filter text. For example, X 120 and width 100 give 220. A hidden button
        /// gives 0.
        /// </summary>
        internal int CalcFilterVisibleRectangleOffsetX()
        {
            if (StoredFilterButton != null)
            {
                if (StoredFilterButton.Visible)
                    {
                        return StoredFilterButton.ObjectInfo.Bounds.X + StoredFilterButton.ObjectInfo.Bounds.Width;
                    }
            }
            return 0;
        }

        internal void UpdateButtonState(ObjectState state, Point point)
        {
        }
        private bool ResetButtonState()
        {
            return false;
        }

        /// <summary>
        /// Repopulates columns only when the data controller is a ServerModeDataController; in any
        /// other mode the call does nothing.
        /// </summary>
        public void UpdateDataController()
        {
            (this.DataController as DevExpress.Data.ServerModeDataController)?.RePopulateColumns();
        }

        private void UpdateButtonStateCore(ObjectState state, Point point)
        {
        }

        /// <summary>
        /// Server data access gets ElrivioServerModeDataController; every other mode keeps the base
        /// controller.
        /// </summary>
        protected override DevExpress.Data.BaseGridController CreateDataController()
        {
            if (this.requireDataControllerType == DataControllerType.Server)
                return new ElrivioServerModeDataController();
            else
                return base.CreateDataController();
        }
    }
}
