/*
 * Provides a WinForms property editor for a string property that stores an action id, shown as a
 * lookup of the application's actions. The constructor checks the bound member, Setup supplies the
 * application and object space, CreateControlCore builds the lookup, and OnControlCreated loads
 * the stored value before hooking change and validation handlers. Rows are rebuilt from the
 * application's actions, filtered by ControllerPredicate and optionally reshaped by the static
 * CustomizeDataSource event, whenever the current object changes and each time the popup opens.
 * Choosing a row writes its ActionId back to the member. A stored id with no matching row still
 * shows, under its own id as caption, and gets an error image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors.Actions;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors;

[PropertyEditor(typeof(string), "ELRIVIO XafActionPropertyEditor", false)]
public class XafActionPropertyEditor : PropertyEditor, IComplexViewItem, IInplaceEditSupport, IAppearanceFormat, IAppearanceBase, ISupportToolTip {
    /// <summary>
    /// Static, so one handler sees every instance's reload. A handler may replace args.DataSource,
    /// and a null replacement becomes an empty set.
    /// </summary>
    public static event EventHandler<CustomizeDataSourceXafActionArgs> CustomizeDataSource;

    public IElrivioXafApplication XafApplication { get; private set; }

    public IElrivioObjectSpace ObjectSpace { get; private set; }

    public XafActionLookupEdit LookupEdit { get; private set; }

    private ElrivioMemberInfo ElrivioMemberInfo { get; set; }

    /// <summary>
    /// Shared row buffer, cleared and refilled on each reload. Most callers hand the control a copy
    /// made with the spread syntax.
    /// </summary>
    private List<XafActionRow> DataSource { get; } = new(300);

    /// <summary>
    /// A path member is reduced to its last member. Any data-source criteria or data-source
    /// property attribute makes construction throw InvalidOperationException, since the rows come
    /// from application actions and not from object data.
    /// </summary>
    public XafActionPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) {
        ElrivioMemberInfo = MemberInfo.ToElrivioMemberInfo(true);
        if (ElrivioMemberInfo.IsPathMember) {
            ElrivioMemberInfo = ElrivioMemberInfo.LastMember;
        }
        if (ElrivioMemberInfo.DataSourceCriteriaAttribute != null) {
            throw new InvalidOperationException($"Property of type XafAction cannot have DataSourceCriteria attribute! Member: {MemberInfo}");
        }
        if (ElrivioMemberInfo.DataSourceCriteriaPropertyAttribute != null) {
            throw new InvalidOperationException($"Property of type XafAction cannot have DataSourceCriteriaProperty attribute! Member: {MemberInfo}");
        }
        if (ElrivioMemberInfo.FindAttribute<DataSourcePropertyAttribute>() != null) {
            throw new InvalidOperationException($"Property of type XafAction cannot have DataSourceProperty attribute! Member: {MemberInfo}");
        }
    }

    /// <summary>
    /// ReloadDataSource reads XafApplication once a current object is set, so this must run before
    /// that happens.
    /// </summary>
    public void Setup(IObjectSpace objectSpace, XafApplication application) {
        XafApplication = application.ToElrivioXafApplication();
        ObjectSpace = objectSpace.ToElrivioObjectSpace();
    }

    /// <summary>
    /// Rows are rebuilt before the base handler runs, and ValidateValue runs afterwards, so the
    /// error image is checked against the fresh list.
    /// </summary>
    protected override void OnCurrentObjectChanged() {
        ReloadDataSource();
        LookupEdit?.Properties.ChangeRows([.. DataSource]);
        base.OnCurrentObjectChanged();
        ValidateValue();
        UpdateLookupEditBySecurity();
    }

    /// <summary>
    /// Uses whatever rows the last reload left, which is none if no current object was set yet.
    /// </summary>
    protected override object CreateControlCore() {
        LookupEdit = new XafActionLookupEdit();
        LookupEdit.Properties.ChangeRows(DataSource);
        LookupEdit.QueryPopUp += LookupEdit_QueryPopUp;
        UpdateLookupEditBySecurity();
        return LookupEdit;
    }

    /// <summary>
    /// Rebuilding on every popup picks up rows that handlers or the application changed since the
    /// last reload.
    /// </summary>
    private void LookupEdit_QueryPopUp(object sender, CancelEventArgs e) {
        ReloadDataSource();
        LookupEdit.Properties.ChangeRows([.. DataSource]);
    }

    /// <summary>
    /// Copies the editor's current message and icon onto the control when WinForms validation runs.
    /// </summary>
    private void Control_Validating(object sender, CancelEventArgs e) {
        if (!string.IsNullOrEmpty(ErrorMessage) && LookupEdit != null) {
            LookupEdit.ErrorText = ErrorMessage;
            LookupEdit.ErrorImageOptions.AssignSmallImage(ErrorIcon);
        }
    }

    /// <summary>
    /// Removes the two handlers that OnControlCreated attached.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && LookupEdit != null) {
            LookupEdit.EditValueChanged -= LookupEdit_EditValueChanged;
            LookupEdit.Validating -= Control_Validating;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The value is read before EditValueChanged is hooked, so the initial load cannot write back
    /// to the object.
    /// </summary>
    protected override void OnControlCreated() {
        base.OnControlCreated();
        ReadValue();
        LookupEdit.EditValueChanged += LookupEdit_EditValueChanged;
        LookupEdit.Validating += Control_Validating;
    }

    /// <summary>
    /// The editor is read-only when editing is denied or there is no object. The clear button
    /// shows, and is enabled, only when it is editable, has a value and has an object.
    /// </summary>
    private void UpdateLookupEditBySecurity() {
        if (LookupEdit != null) {
            LookupEdit.ReadOnly = !AllowEdit || CurrentObject == null;
            if (LookupEdit.ClearButton != null) {
                LookupEdit.ClearButton.Visible = AllowEdit && LookupEdit.EditValue != null && CurrentObject != null;
                LookupEdit.ClearButton.Enabled = LookupEdit.ClearButton.Visible;
            }
        }
    }

    [Description("Specifies the message about validation rules broken because of the current Property Editor’s bound property.")]
    public override string ErrorMessage {
        get => base.ErrorMessage;
        set {
            if (LookupEdit != null) {
                LookupEdit.ErrorText = value;
            }
            base.ErrorMessage = value;
        }
    }

    [Description("Specifies the error icon displayed within the DXPropertyEditor when an error is associated with the editor.")]
    public override ImageInfo ErrorIcon {
        get => base.ErrorIcon;
        set {
            LookupEdit?.ErrorImageOptions.AssignSmallImage(value);
            base.ErrorIcon = value;
        }
    }

    /// <summary>
    /// In list views the cell is a read-only plain string editor, so the grid shows the raw stored
    /// id, and editing is turned off under a named key.
    /// </summary>
    public RepositoryItem CreateRepositoryItem() {
        AllowEdit["Disabled in listview (in ESENT property editor)"] = false;
        return new RepositoryItemStringEdit { ReadOnly = true };
    }

    /// <summary>
    /// ReadValueCore sets EditValue and so raises this event; the IsValueReading check keeps that
    /// programmatic set from being written back. A cleared selection stores null, and the icon and
    /// button state are refreshed in either case.
    /// </summary>
    private void LookupEdit_EditValueChanged(object sender, EventArgs e) {
        if (!IsValueReading) {
            OnControlValueChanged();
            var value = (LookupEdit.EditValue as XafAction)?.ActionId ?? null;
            MemberInfo.SetValue(CurrentObject, value);
        }
        ValidateValue();
        UpdateLookupEditBySecurity();
    }

    protected override void OnAllowEditChanged() {
        base.OnAllowEditChanged();
        UpdateLookupEditBySecurity();
    }

    protected override object GetControlValueCore() => LookupEdit.EditValue;

    protected override void ReadValueCore() {
        XafAction action = null;
        if (CurrentObject != null) {
            var actionId = MemberInfo.GetValue(CurrentObject) as string;
            if (!string.IsNullOrWhiteSpace(actionId)) {
                action = LookupEdit.Properties.XafActionRows.FirstOrDefault(x => x.Id == actionId)?.XafAction;
                action ??= new XafAction {
                    ActionId = actionId,
                    Caption = actionId,
                };
                if (string.IsNullOrWhiteSpace(action.Caption)) {
                    action.Caption = action.ActionId;
                }
            }
        }
        LookupEdit.EditValue = action;
    }

    private string DefaultNullValuePrompt { get; set; }
    private void ValidateValue() {
        if (LookupEdit == null) {
            return;
        }
        if (LookupEdit.EditValue is XafAction value && !LookupEdit.Properties.XafActionRows.Any(x => x.Id == value.ActionId)) {
            LookupEdit.Properties.ContextImageOptions.AssignImage("Alert_Error", 12);
        } else {
            LookupEdit.Properties.ContextImageOptions.SvgImage = null;
        }
    }

    /// <summary>
    /// With no current object the row list stays empty. Otherwise the application's actions go
    /// through the event, and each value in the result becomes one row.
    /// </summary>
    private void ReloadDataSource() {
        DataSource.Clear();
        if (CurrentObject == null) {
            return;
        }
        var args = new CustomizeDataSourceXafActionArgs(ElrivioMemberInfo) {
            DataSource = XafApplication.GetXafActions(ControllerPredicate),
        };
        if (CustomizeDataSource != null) {
            CustomizeDataSource(this, args);
            args.DataSource ??= [];
        }
        foreach (var info in args.DataSource.Values) {
            DataSource.Add(new XafActionRow(info));
        }
    }

    /// <summary>
    /// The project's own controllers are included unless they are marked only for system
    /// administrators or excluded from the application. Other controllers are dropped when their
    /// name starts with "DevExpress." and kept otherwise.
    /// </summary>
    private static bool ControllerPredicate(Controller controller) {
        if (controller is IElrivioController elrivioController) {
            return !elrivioController.OnlyForSysAdmin && !elrivioController.IsExcludedFromApplication;
        }
        if (controller.Name.StartsWith("DevExpress.")) {
            return false;
        }

        return true;
    }
    #region IAppearanceFormat
    /// <summary>
    /// Without a control the getter reports the default appearance font's style. The style values
    /// are cast directly between the two enum types.
    /// </summary>
    DevExpress.Drawing.DXFontStyle IAppearanceFormat.FontStyle {
        get => LookupEdit != null ? (DevExpress.Drawing.DXFontStyle)LookupEdit.Font.Style : (DevExpress.Drawing.DXFontStyle)DevExpress.Utils.AppearanceObject.DefaultFont.Style;
        set {
            if (Control != null) {
                LookupEdit.Font = new Font(LookupEdit.Font, (System.Drawing.FontStyle)value);
            }
        }
    }

    /// <summary>
    /// Color.Empty stands for "no color" when there is no control yet.
    /// </summary>
    Color IAppearanceFormat.FontColor {
        get => LookupEdit != null ? LookupEdit.ForeColor : Color.Empty;
        set {
            if (LookupEdit != null) {
                LookupEdit.ForeColor = value;
            }
        }
    }

    Color IAppearanceFormat.BackColor {
        get => LookupEdit != null ? LookupEdit.BackColor : Color.Empty;
        set {
            if (LookupEdit != null) {
                LookupEdit.BackColor = value;
            }
        }
    }

    #endregion
    #region ISupportToolTip

    /// <summary>
    /// Only non-empty text and title and a non-None icon are applied, so blank model entries leave
    /// the control's current tooltip settings untouched.
    /// </summary>
    void ISupportToolTip.SetToolTip(object element, IModelToolTip model) {
        if (model is not IModelToolTip toolTip || element is not BaseControl control) {
            return;
        }
        if (!string.IsNullOrEmpty(toolTip.ToolTip)) {
            control.ToolTip = toolTip.ToolTip;
        }
        if (toolTip is IModelToolTipOptions options) {
            if (!string.IsNullOrEmpty(options.ToolTipTitle)) {
                control.ToolTipTitle = options.ToolTipTitle;
            }
            if (options.ToolTipIconType != DevExpress.Persistent.Base.ToolTipIconType.None) {
                control.ToolTipIconType = (DevExpress.Utils.ToolTipIconType)options.ToolTipIconType;
            }
        }
    }
    #endregion
    #region IAppearanceBase methods
    /// <summary>
    /// Font style is reset by resetting the whole repository appearance, while the two color resets
    /// clear a single property each.
    /// </summary>
    public void ResetFontStyle() {
        LookupEdit.Properties.Appearance.Reset();
    }

    public void ResetFontColor() {
        LookupEdit.ForeColor = Color.Empty;
    }

    public void ResetBackColor() {
        LookupEdit.BackColor = Color.Empty;
    }
    #endregion
}
