/*
 * Attaches action buttons to one in-grid lookup or object editor of an ElrivioGridView and keeps
 * their visibility and enabled state in step with the focused row. The static Create picks the
 * adapter class from the editor's runtime type. Callers then register events and call
 * UpdateEditor, which builds the buttons while ButtonsCreated is false and refreshes their state
 * on every call. Button clicks are routed by the button's Tag string to XafEditorButtonHelper
 * operations against the list editor's current object space, and every edit-value change re-runs
 * the availability check.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Editors.ObjectEditor;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid;

/// <summary>
/// Base for adapters that add action buttons to one in-grid editor instance of an ElrivioGridView.
/// Event wiring is tracked so registering or unregistering twice has no effect.
/// </summary>
public abstract class GridViewEditorAdapter {

    /// <summary>
    /// Guards against double wiring: attaching the handlers twice would run each click and
    /// value-change handler twice per event.
    /// </summary>
    private bool EventsRegistered {
        get;
        set;
    }
    public ElrivioGridListEditor ListEditor => GridView.ListEditor;
    public ElrivioGridView GridView {
        get;
    }

    public GridViewEditorAdapter(ElrivioGridView gridView) => GridView = gridView;

    /// <summary>
    /// The flag is set only after RegisterEventsCore returns, so if wiring throws, a later call
    /// tries again.
    /// </summary>
    public void RegisterEvents() {
        if(!EventsRegistered) {
            RegisterEventsCore();
            EventsRegistered = true;
        }
    }

    public void UnregisterEvents() {
        if(EventsRegistered) {
            UnregisterEventsCore();
            EventsRegistered = false;
        }
    }

    /// <summary>
    /// Looks up the column's FieldName on the list editor's type info. A null column, field name,
    /// list editor or type info yields null, and the subclasses then pass that null MemberInfo on
    /// to the helper calls.
    /// </summary>
    protected ElrivioMemberInfo FindMemberInfo(GridColumn column) {
        if(column != null && column.FieldName != null && ListEditor != null && ListEditor.TypeInfo != null) {
            return ListEditor.TypeInfo.FindMember(column.FieldName, false);
        }
        return null;
    }

    protected abstract void RegisterEventsCore();

    protected abstract void UnregisterEventsCore();

    public abstract object Editor {
        get;
    }

    /// <summary>
    /// The LookupEdit check runs first, so an editor matching both types gets the lookup adapter.
    /// Any other editor yields null, so callers must handle a missing adapter.
    /// </summary>
    public static GridViewEditorAdapter Create(ElrivioGridView gridView, object editor)
    {
        if (editor is DevExpress.ExpressApp.Win.Editors.LookupEdit lookupEdit)
        {
            return new LookupEditGridViewAdapter(gridView, lookupEdit);
        }
        if (editor is DevExpress.ExpressApp.Win.Editors.ObjectEdit objectEdit)
        {
            return new ObjectEditGridViewAdapter(gridView, objectEdit);
        }
        return null;
    }

    /// <summary>
    /// Both subclasses read focusedColumn only while building buttons, so later calls ignore it and
    /// only refresh button state.
    /// </summary>
    public abstract void UpdateEditor(GridColumn focusedColumn);
}




public class LookupEditGridViewAdapter : GridViewEditorAdapter {

    public DevExpress.ExpressApp.Win.Editors.LookupEdit LookupEdit { get; }
    public ElrivioLookupPropertyEditor LookupPropertyEditor { get; }
    public EditorButton ClearButton { get; private set; }
    public EditorButton OpenButton { get; private set; }
    public EditorButton DropDownButton { get; private set; }

    /// <summary>
    /// Setting this back to false makes the next UpdateEditor clear and rebuild the buttons.
    /// </summary>
    public bool ButtonsCreated { get; set; }
    /// <summary>
    /// Resolved from the focused column on the first UpdateEditor and stays null before that.
    /// </summary>
    public ElrivioMemberInfo MemberInfo { get; set; }

    public override object Editor => LookupEdit;

    public LookupEditGridViewAdapter(ElrivioGridView gridView, DevExpress.ExpressApp.Win.Editors.LookupEdit lookupEdit) : base(gridView) {
        LookupEdit = lookupEdit;
        // Throws if the editor's Properties are not an ElrivioRepositoryItemLookupEdit, because the
        // null from the "as" cast is dereferenced.
        LookupPropertyEditor = (lookupEdit.Properties as ElrivioRepositoryItemLookupEdit).LookupPropertyEditor;
    }

    protected override void RegisterEventsCore() {
        LookupEdit.EditValueChanged += LookupEdit_EditValueChanged;
        LookupEdit.ButtonClick += LookupEdit_ButtonClick;
    }

    protected override void UnregisterEventsCore() {
        LookupEdit.EditValueChanged -= LookupEdit_EditValueChanged;
        LookupEdit.ButtonClick -= LookupEdit_ButtonClick;
        // ClearButton exists only once UpdateEditor has built the buttons. This repeats the
        // handler call made at creation, with false as the last argument.
        if (ClearButton != null) {
            XafEditorButtonHelper.UpdateClearButtonEnabledHandlers(ClearButton, LookupEdit, MemberInfo, false);
        }
    }

    /// <summary>
    /// Does nothing when no object space or XafApplication is available. An unknown or missing Tag
    /// falls through without action.
    /// </summary>
    private void LookupEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
        if (e.Button != null)
        {
            if (sender is DevExpress.ExpressApp.Win.Editors.LookupEdit lookupButtonEdit && ListEditor.XafApplication != null)
            {
                IElrivioObjectSpace objectSpace = ListEditor.GetCurrentObjectSpace();
                if (objectSpace != null) {
                    string buttonKey = e.Button.Tag?.ToString();
                    if (buttonKey == "OPEN_BUTTON") {
                        if (lookupButtonEdit != null) {
                            XafEditorButtonHelper.OpenObject(objectSpace, ListEditor.XafApplication, lookupButtonEdit);
                        }
                    } else if(buttonKey == "CLEAR_BUTTON") {
                        // Only the editor value is cleared. If the value actually changes,
                        // EditValueChanged fires and re-runs HandleButtonsAvailability.
                        lookupButtonEdit.EditValue = null;
                    }
                }
            }
        }
    }

    private void LookupEdit_EditValueChanged(object sender, System.EventArgs e) {
        HandleButtonsAvailability();
    }

    /// <summary>
    /// A missing lookup property editor is treated as editable.
    /// </summary>
    private bool GetAllowEditFromXaf() {
        var allowEdit = LookupPropertyEditor?.AllowEdit;
        return allowEdit == null || allowEdit;
    }

    /// <summary>
    /// Clear and dropdown buttons follow the XAF edit permission. The open button is considered on
    /// the filter row whatever the member is, and on a data row only if the helper allows it for
    /// MemberInfo. In both cases it must also pass IsOpenObjectButtonEnabled. For example, a filter
    /// row with editing disallowed hides clear and dropdown but can still show open.
    /// </summary>
    private void HandleButtonsAvailability() {
        var objectSpace = ListEditor.GetCurrentObjectSpace();
        bool isDataRow = GridView.IsDataRow(GridView.FocusedRowHandle);
        bool isFilterRow = GridView.IsFilterRow(GridView.FocusedRowHandle);

        bool allowEditFromXaf = GetAllowEditFromXaf();

        if (ClearButton != null) {
            ClearButton.Visible = allowEditFromXaf && XafEditorButtonHelper.IsClearObjectButtonEnabled(LookupEdit, MemberInfo);
            // Enabled mirrors Visible, so a hidden button can never be left enabled.
            ClearButton.Enabled = ClearButton.Visible;
        }

        if(OpenButton != null) {
            bool openVisible = isFilterRow || (isDataRow && XafEditorButtonHelper.IsOpenObjectButtonVisible(objectSpace, MemberInfo));
            OpenButton.Visible = openVisible && XafEditorButtonHelper.IsOpenObjectButtonEnabled(objectSpace, LookupEdit);
            OpenButton.Enabled = OpenButton.Visible;
        }

        if(DropDownButton != null) {
            DropDownButton.Visible = allowEditFromXaf;
        }
    }

    public override void UpdateEditor(GridColumn focusedColumn) {
        if(!ButtonsCreated) {
            MemberInfo = FindMemberInfo(focusedColumn);
            // BeginUpdate and EndUpdate batch the button changes into one repaint.
            LookupEdit.Properties.BeginUpdate();
            // The helper empties the button collection and hands back the dropdown button, so it
            // can be re-added at the end.
            DropDownButton = XafEditorButtonHelper.ClearAllButtonsAndReturnDropDownButton(LookupEdit);
            ClearButton = XafEditorButtonHelper.CreateClearObjectButton();
            XafEditorButtonHelper.UpdateClearButtonEnabledHandlers(ClearButton, LookupEdit, MemberInfo);
            LookupEdit.Properties.Buttons.Add(ClearButton);
            
            var elrivioLookupEdit = LookupEdit as ElrivioLookupEdit;
            // The auto-filter row of an ElrivioLookupEdit never gets an open button. A plain
            // LookupEdit, or one without ElrivioProperties, always does.
            if (elrivioLookupEdit == null || elrivioLookupEdit.ElrivioProperties == null || !elrivioLookupEdit.ElrivioProperties.IsAutoFilterRow) {
                OpenButton = XafEditorButtonHelper.CreateOpenObjectButton();
                LookupEdit.Properties.Buttons.Add(OpenButton);
            }
            // The dropdown goes last and becomes the action button. With clear, open and dropdown
            // the count is 3, so ActionButtonIndex is 2. Without a dropdown the index is -1.
            if (DropDownButton != null) {
                LookupEdit.Properties.Buttons.Add(DropDownButton);
                LookupEdit.Properties.ActionButtonIndex = LookupEdit.Properties.Buttons.Count - 1;
            } else {
                LookupEdit.Properties.ActionButtonIndex = -1;
            }
            LookupEdit.Properties.EndUpdate();
            
            // Set only after EndUpdate, so a throw during building leaves the flag false and a
            // later call retries.
            ButtonsCreated = true;
        }
        // Runs on every call, because the focused row may have changed since the buttons were
        // built.
        HandleButtonsAvailability();
    }
}


public class ObjectEditGridViewAdapter : GridViewEditorAdapter {

    public DevExpress.ExpressApp.Win.Editors.ObjectEdit ObjectEdit { get; }
    public EditorButton DeleteObjectButton { get; private set; }
    public EditorButton OpenObjectButton { get; private set; }
    public EditorButton CreateObjectButton { get; private set; }

    public bool ButtonsCreated { get; set; }
    public ElrivioMemberInfo MemberInfo { get; set; }

    public override object Editor => ObjectEdit;

    public ObjectEditGridViewAdapter(ElrivioGridView gridView, DevExpress.ExpressApp.Win.Editors.ObjectEdit objectEdit) : base(gridView) {
        ObjectEdit = objectEdit;
    }

    /// <summary>
    /// Handler names carry a Lookup prefix, but here they are attached to the ObjectEdit.
    /// </summary>
    protected override void RegisterEventsCore() {
        ObjectEdit.EditValueChanged += LookupEdit_EditValueChanged;
        ObjectEdit.ButtonClick += LookupEdit_ButtonClick;
    }

    protected override void UnregisterEventsCore() {
        ObjectEdit.EditValueChanged -= LookupEdit_EditValueChanged;
        ObjectEdit.ButtonClick -= LookupEdit_ButtonClick;
        if (DeleteObjectButton != null) {
            // Mirrors the handler call made when the delete button was created, with false as the
            // last argument. The button exists only in one-to-one aggregation mode.
            XafEditorButtonHelper.UpdateClearButtonEnabledHandlers(DeleteObjectButton, ObjectEdit, MemberInfo, false);
        }
    }

    /// <summary>
    /// Unlike the lookup variant, OPEN_BUTTON passes true as an extra argument to OpenObject, and
    /// CREATE_BUTTON is also handled.
    /// </summary>
    private void LookupEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
        if (e.Button != null)
        {
            if (sender is DevExpress.ExpressApp.Win.Editors.ObjectEdit lookupButtonEdit && ListEditor.XafApplication != null)
            {
                IElrivioObjectSpace objectSpace = ListEditor.GetCurrentObjectSpace();
                if (objectSpace != null) {
                    string buttonKey = e.Button.Tag?.ToString();
                    if (buttonKey == "OPEN_BUTTON") {
                        if (lookupButtonEdit != null) {
                            XafEditorButtonHelper.OpenObject(objectSpace, ListEditor.XafApplication, lookupButtonEdit, true);
                        }
                    } else if(buttonKey == "CLEAR_BUTTON") {
                        // On a data row, clear deletes through the helper for the focused object,
                        // then refreshes the row and recomputes the buttons. On the filter row, it
                        // only empties the editor value. Any other row does nothing.
                        if (GridView.IsDataRow(GridView.FocusedRowHandle)) {
                            XafEditorButtonHelper.DeleteObject(objectSpace, ListEditor.XafApplication, MemberInfo, lookupButtonEdit, ListEditor.FocusedObject);
                            GridView.RefreshRow(GridView.FocusedRowHandle);
                            HandleButtonsAvailability();
                        } else if(GridView.IsFilterRow(GridView.FocusedRowHandle)) {
                            ObjectEdit.EditValue = null;
                        }
                    } else if(buttonKey == "CREATE_BUTTON") {
                        // The row is refreshed afterwards so the grid shows the newly created
                        // aggregated object, and the button states are recomputed.
                        XafEditorButtonHelper.CreateAggregatedObject(objectSpace, ListEditor.XafApplication, MemberInfo, lookupButtonEdit, ListEditor.FocusedObject);
                        GridView.RefreshRow(GridView.FocusedRowHandle);
                        HandleButtonsAvailability();
                    }
                }
            }
        }
    }

    private void LookupEdit_EditValueChanged(object sender, System.EventArgs e) {
        HandleButtonsAvailability();
    }

    private void HandleButtonsAvailability() {
        var objectSpace = ListEditor.GetCurrentObjectSpace();
        bool isDataRow = GridView.IsDataRow(GridView.FocusedRowHandle);
        bool isFilterRow = GridView.IsFilterRow(GridView.FocusedRowHandle);

        if (DeleteObjectButton != null) {
            // && binds tighter than ||, so the filter row always shows and enables delete, while a
            // data row needs the helper checks. Any other row gives false.
            DeleteObjectButton.Visible = isFilterRow  || isDataRow && XafEditorButtonHelper.IsDeleteObjectVisible(objectSpace, MemberInfo, ObjectEdit);
            DeleteObjectButton.Enabled = isFilterRow || isDataRow && XafEditorButtonHelper.IsDeleteObjectEnabled(objectSpace, MemberInfo, ObjectEdit);
        }

        if(CreateObjectButton != null) {
            // Create and open are offered only on data rows, never on the filter row.
            CreateObjectButton.Visible = isDataRow && XafEditorButtonHelper.IsCreateObjectVisible(objectSpace, MemberInfo, ObjectEdit);
            CreateObjectButton.Enabled = isDataRow && XafEditorButtonHelper.IsCreateObjectEnabled(objectSpace, MemberInfo, ObjectEdit);
        }

        if(OpenObjectButton != null) {
            OpenObjectButton.Visible = isDataRow && XafEditorButtonHelper.IsOpenObjectButtonVisible(objectSpace, MemberInfo);
            OpenObjectButton.Enabled = isDataRow && XafEditorButtonHelper.IsOpenObjectButtonEnabled(objectSpace, ObjectEdit);
        }
    }

    public override void UpdateEditor(GridColumn focusedColumn) {
        if(!ButtonsCreated) {
            MemberInfo = FindMemberInfo(focusedColumn);
            ObjectEdit.Properties.BeginUpdate();
            // Mode None leaves the editor's existing buttons untouched. OneToOneAggregation adds
            // create, delete, then open in that order. Every other mode gets only the open button.
            ObjectPropertyEditorMode mode = XafEditorButtonHelper.GetObjectEditorMode(MemberInfo);
            if (mode != ObjectPropertyEditorMode.None) {
                ObjectEdit.Properties.Buttons.Clear();
                if(mode == ObjectPropertyEditorMode.OneToOneAggregation) {
                    DeleteObjectButton = XafEditorButtonHelper.CreateClearObjectButton();
                    XafEditorButtonHelper.UpdateClearButtonEnabledHandlers(DeleteObjectButton, ObjectEdit, MemberInfo);
                    CreateObjectButton = XafEditorButtonHelper.CreateAggregatedObjectButton();
                    ObjectEdit.Properties.Buttons.Add(CreateObjectButton);
                    ObjectEdit.Properties.Buttons.Add(DeleteObjectButton);
                }
                OpenObjectButton = XafEditorButtonHelper.CreateOpenObjectButton();
                ObjectEdit.Properties.Buttons.Add(OpenObjectButton);
            }
            ObjectEdit.Properties.EndUpdate();
            // Set after EndUpdate, and even when mode is None, so the mode is not looked up again.
            ButtonsCreated = true;
        }
        // Recomputed on every call so the button states follow the currently focused row.
        HandleButtonsAvailability();
    }
}
