/*
 * Shows one related object in a WinForms object edit and gives it open, create and clear buttons,
 * depending on how the member stores its object. The constructor resolves the member info and
 * editor mode once. OnControlCreated wires the control events and builds the buttons, and
 * IComplexViewItem.Setup supplies the application and object space that the availability checks
 * and button actions use. UpdateEditorButtonsAvailability recomputes button state whenever the
 * edit value changes, the read-only state flips, AllowEdit changes or the object space commits.
 * Button clicks, double clicks and middle clicks all end in ProcessEditorButtonClick or
 * OpenObject, which hand the actual work to XafEditorButtonHelper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.ObjectEditor;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using ListView = DevExpress.ExpressApp.ListView;

namespace VELTETOR.Enterprise.Xaf.Win.Editors;

/// <summary>
/// Diese Klasse stellt OneToOneAggregations und "normale" OneToOne-Beziehungen als PropertyEditor dar.
/// </summary>
public class ElrivioObjectPropertyEditor : ObjectPropertyEditor, IElrivioMemberInfoProvider, IComplexViewItem
{
    protected BaseWinApplication XafApplication { get; private set; }

    protected IElrivioObjectSpace ObjectSpace { get; private set; }

    public ElrivioMemberInfo ElrivioMemberInfo { get; }

    /// <summary>
    /// Holds the ReadOnly value last handled by Control_PropertiesChanged; null means none has been
    /// handled yet, so the first PropertiesChanged event always refreshes the buttons.
    /// </summary>
    bool? _lastReadOnlyHandledState;

    /// <summary>
    /// Fixed at construction from the member info; decides which buttons CreateEditorButtons adds
    /// and whether OnControlCreated blocks editing.
    /// </summary>
    private ObjectPropertyEditorMode Mode { get; }

    private EditorButton OpenObjectButton { get; set; }

    private EditorButton CreateObjectButton { get; set; }

    private EditorButton DeleteObjectButton { get; set; }

    public ElrivioObjectPropertyEditor(System.Type objectType, IModelMemberViewItem model) : base(objectType, model)
    {
        // Prefer the member info when it is already an ElrivioMemberInfo; otherwise look the member up
        // by name in the cached type info of its owner type.
        ElrivioMemberInfo = MemberInfo as ElrivioMemberInfo ?? XpoCache.FindTypeInfo(MemberInfo.Owner.Type).FindMember(MemberInfo.Name, false);
        Mode = XafEditorButtonHelper.GetObjectEditorMode(ElrivioMemberInfo);
    }

    protected override object CreateControlCore()
    {
        // The control is kept in ObjectEdit as well as returned, so OpenObject and the mouse
        // handler can use the concrete ElrivioObjectEdit type.
        ObjectEdit = new ElrivioObjectEdit();
        return ObjectEdit;
    }

    private ElrivioObjectEdit ObjectEdit { get; set; }

    protected override void OnControlCreated()
    {
        base.OnControlCreated();

        // BeginUpdate and EndUpdate bracket the handler wiring and button changes, so the
        // properties apply the new button list and its enabled and visible state in one update.
        Control.Properties.BeginUpdate();
        Control.EditValueChanged += Control_EditValueChanged;
        Control.ButtonClick += Control_ButtonClick;
        Control.Disposed += Control_Disposed;
        Control.DoubleClick += Control_DoubleClick;
        Control.PropertiesChanged += Control_PropertiesChanged;
        Control.MouseClick += Control_MouseClick;
        CreateEditorButtons(Control);
        UpdateEditorButtonsAvailability(Control);
        Control.Properties.EndUpdate();

        // AllowEdit is a BoolList that is true only when all its entries are true, so one named
        // false entry keeps association and info-extender members read-only whatever other entries
        // say.
        if (Mode == ObjectPropertyEditorMode.OneToOneAssociation)
        {
            AllowEdit["One to one association without aggregation"] = false;
        }
        else if (Mode == ObjectPropertyEditorMode.InfoExtender)
        {
            AllowEdit["Is InfoExtender or InfoExtenderOwner"] = false;
        }
    }

    private void Control_PropertiesChanged(object sender, EventArgs e)
    {
        if (Control != null)
        {
            // Buttons are recomputed only when ReadOnly differs from the last handled value, so
            // repeated PropertiesChanged events with an unchanged ReadOnly state cost nothing.
            if (_lastReadOnlyHandledState is null || _lastReadOnlyHandledState.Value != Control.ReadOnly)
            {
                _lastReadOnlyHandledState = Control.ReadOnly;
                UpdateEditorButtonsAvailability(Control);
            }
        }
    }

    private void Control_DoubleClick(object sender, EventArgs e)
    {
        // Double click is a shortcut for the create button and fires only while that button
        // exists, is visible and enabled; passing its Tag text makes ProcessEditorButtonClick
        // route it like a real click.
        if (CreateObjectButton != null && Control != null && !Control.IsDisposed && CreateObjectButton.Visible && CreateObjectButton.Enabled)
        {
            this.ProcessEditorButtonClick(this.Control, this.CreateObjectButton, this.CreateObjectButton.Tag.ToString());
        }
    }

    protected virtual void CreateEditorButtons(ObjectEdit lookupEdit)
    {
        // NoObjectStorage members keep the control's default buttons untouched. Every other mode
        // clears them. Aggregations get create and then clear, and all storing modes end with the
        // open button.
        if (Mode != ObjectPropertyEditorMode.NoObjectStorage)
        {
            Control.Properties.Buttons.Clear();
            if (Mode == ObjectPropertyEditorMode.OneToOneAggregation)
            {
                DeleteObjectButton = XafEditorButtonHelper.CreateClearObjectButton();
                CreateObjectButton = XafEditorButtonHelper.CreateAggregatedObjectButton();
                Control.Properties.Buttons.Add(CreateObjectButton);
                Control.Properties.Buttons.Add(DeleteObjectButton);
            }

            OpenObjectButton = XafEditorButtonHelper.CreateOpenObjectButton();
            Control.Properties.Buttons.Add(OpenObjectButton);
        }
    }

    protected override void OnAllowEditChanged()
    {
        // The create and delete checks take AllowEdit as input, so a change to it must re-evaluate
        // the buttons.
        base.OnAllowEditChanged();
        UpdateEditorButtonsAvailability(Control);
    }

    private void Control_Disposed(object sender, EventArgs e)
    {
        // Removes every handler attached in OnControlCreated, using the sender rather than the
        // Control property.
        var editor = (ObjectEdit)sender;
        editor.Disposed -= Control_Disposed;
        editor.DoubleClick -= Control_DoubleClick;
        editor.EditValueChanged -= Control_EditValueChanged;
        editor.ButtonClick -= Control_ButtonClick;
        editor.PropertiesChanged -= Control_PropertiesChanged;
        editor.MouseClick -= Control_MouseClick;
    }

    private void Control_MouseClick(object sender, MouseEventArgs e)
    {
        // A middle click opens the referenced object under the same visibility and enabled
        // conditions as the open button.
        if (ObjectEdit != null && e.Button == MouseButtons.Middle && OpenObjectButton != null && OpenObjectButton.Visible && OpenObjectButton.Enabled)
        {
            ObjectEdit.Focus();
            this.OpenObject(ObjectEdit);
        }
    }

    private void ObjectSpace_Committed(object sender, EventArgs e)
    {
        // A commit can change what the helper allows for the stored object, so button state is
        // recomputed against the current control.
        UpdateEditorButtonsAvailability(Control);
    }

    private void Control_EditValueChanged(object sender, EventArgs e)
    {
        var editValue = (ObjectEdit)sender;
        UpdateEditorButtonsAvailability(editValue);
    }

    protected void UpdateEditorButtonsAvailability(ObjectEdit objectEdit)
    {
        // Each button's Visible follows its Enabled value, so a disabled button is hidden. The
        // open button also needs IsOpenObjectButtonVisible to be shown.
        if (OpenObjectButton != null)
        {
            OpenObjectButton.Enabled = XafEditorButtonHelper.IsOpenObjectButtonEnabled(ObjectSpace, objectEdit);
            OpenObjectButton.Visible = OpenObjectButton.Enabled && XafEditorButtonHelper.IsOpenObjectButtonVisible(ObjectSpace, ElrivioMemberInfo);
        }
        if (CreateObjectButton != null)
        {
            CreateObjectButton.Enabled = XafEditorButtonHelper.IsCreateObjectEnabled(ObjectSpace, ElrivioMemberInfo, objectEdit, (bool)AllowEdit);
            CreateObjectButton.Visible = CreateObjectButton.Enabled;
        }

        // DeleteObjectButton
        if (DeleteObjectButton != null)
        {
            DeleteObjectButton.Enabled = XafEditorButtonHelper.IsDeleteObjectEnabled(ObjectSpace, ElrivioMemberInfo, objectEdit, (bool)AllowEdit);
            DeleteObjectButton.Visible = DeleteObjectButton.Enabled;
        }

        // A value that is deleted, or safe-deleted because DateSafelyDeleted has a value, is drawn
        // struck out and the method returns early. Otherwise the font is reset to Regular, so a
        // struck-out look clears once the value changes.
        if (objectEdit != null && objectEdit.EditValue is IXpoPersistentObject obj)
        {
            if (obj.IsDeleted || obj is IBaseSafeDeleting objSafeDelete && objSafeDelete.DateSafelyDeleted.HasValue)
            {
                objectEdit.Properties.Appearance.FontStyleDelta = FontStyle.Strikeout;
                return;
            }
        }

        if (objectEdit != null && objectEdit.Properties.Appearance.FontStyleDelta != FontStyle.Regular)
        {
            objectEdit.Properties.Appearance.FontStyleDelta = FontStyle.Regular;
        }
    }

    private void Control_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
        if (e.Button != null)
        {
            var control = (ObjectEdit)sender;
            // A button without a Tag yields a null tag, which matches no case in
            // ProcessEditorButtonClick and so does nothing.
            var buttonTag = e.Button.Tag?.ToString();
            this.ProcessEditorButtonClick(control, e.Button, buttonTag);
        }
    }

    protected virtual void ProcessEditorButtonClick(ObjectEdit objectEdit, EditorButton button, string buttonTag)
    {
        // The button's Tag text selects the action, and unknown tags are ignored. Derived editors
        // can override this to handle their own buttons.
        switch (buttonTag)
        {
            case "OPEN_BUTTON":
                OpenObject(ObjectEdit);
                break;
            case "CREATE_BUTTON":
                XafEditorButtonHelper.CreateAggregatedObject(ObjectSpace, XafApplication, ElrivioMemberInfo, Control, CurrentObject);
                break;
            case "CLEAR_BUTTON":
                XafEditorButtonHelper.DeleteObject(ObjectSpace, XafApplication, ElrivioMemberInfo, Control, CurrentObject);
                break;
        }
    }

    private void OpenObject(ElrivioObjectEdit objectEdit)
    {
        // Opens the current edit value through the helper, using the object space and application
        // stored by Setup.
        XafEditorButtonHelper.OpenObject(ObjectSpace, XafApplication, objectEdit, true, null);
    }

    protected override void Dispose(bool disposing)
    {
        if (ObjectSpace != null)
        {
            // Removes the Committed subscription made in Setup, so the object space no longer
            // calls into a disposed editor.
            ObjectSpace.Committed -= ObjectSpace_Committed;
        }

        base.Dispose(disposing);
    }
    
    void IComplexViewItem.Setup(IObjectSpace objectSpace, XafApplication application)
    {
        base.Setup(objectSpace, application);
        // The application must be a BaseWinApplication, which ThrowIfNotType checks, because the
        // module flags below are read from it.
        this.XafApplication = ElrivioInvalidOperationException.ThrowIfNotType<BaseWinApplication>(application, nameof(application));
        this.ObjectSpace = objectSpace.ToElrivioObjectSpace();
        
        if (this.ObjectSpace != null)
        {
            this.ObjectSpace.Committed += this.ObjectSpace_Committed;
        }

        // The owner type of MemberInfo is null when property have the ObjectTypeAttribute and MemberInfo was crated manually
        if (this.MemberInfo?.MemberType != null && !this.ObjectSpace.HasCurrentUserSystemAccount())
        {
            // For users without the system account, members whose type belongs to the Workflow or
            // CustomProperties module are editable only while that module is active.
            if (WorkflowXpoHelper.ModuleTypes.Contains(this.MemberInfo.MemberType))
            {
                AllowEdit["Workflow module is active"] = XafApplication.ElrivioModules.Workflow.IsActive;
            }
            else if (CustomPropertiesXpoHelper.ModuleTypes.Contains(this.MemberInfo.MemberType))
            {
                AllowEdit["CustomProperties module is active"] = XafApplication.ElrivioModules.CustomProperties.IsActive;
            }
        }
    }
}
