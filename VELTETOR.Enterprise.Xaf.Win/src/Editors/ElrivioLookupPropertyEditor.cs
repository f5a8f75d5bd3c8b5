/*
 * Provides a WinForms lookup property editor whose drop-down is extended with clear and open
 * buttons and a context image for the selected object. OnControlCreated rebuilds the button set
 * and hooks the control events. From then on, every edit-value change, read-only flip, AllowEdit
 * change or object space commit runs UpdateEditorButtonsAvailability. That method recomputes
 * button visibility and the strikeout font from the shared button properties, LookupEdit,
 * ObjectSpace and ElrivioMemberInfo. SetupCore stores the application and object space that
 * OpenObject and the helper checks depend on. Dispose and Control_Disposed remove the
 * subscriptions made by setup and control creation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    public class ElrivioLookupPropertyEditor : LookupPropertyEditor, IComplexViewItem, IElrivioMemberInfoProvider
    {
        /// <summary>
        /// Last ReadOnly value for which buttons were recomputed; null until the first
        /// PropertiesChanged, so the first event always triggers an update.
        /// </summary>
        private System.Nullable<bool> LastReadOnlyHandledState { get; set; }

        public BaseWinApplication XafApplication { get; private set; }

        public IElrivioObjectSpace ObjectSpace { get; private set; }

        public ElrivioLookupEdit LookupEdit { get; private set; }
        public ElrivioMemberInfo ElrivioMemberInfo { get; }

        protected EditorButton OpenObjectButton { get; set; }
        protected EditorButton ClearObjectButton { get; set; }
        protected EditorButton DropDownButton { get; set; }

        private LookupRefreshHelper _lookupRefreshHelper;

        /// <summary>
        /// Created lazily on first access; Dispose reads the backing field instead, so disposing
        /// never creates a helper just to unregister it.
        /// </summary>
        private LookupRefreshHelper LookupRefreshHelper => _lookupRefreshHelper ?? (_lookupRefreshHelper = new LookupRefreshHelper(this, this.ElrivioMemberInfo));

        public ElrivioRepositoryItemLookupEdit RepositoryItem { get; private set; }

        public ElrivioLookupPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
        {
            // The IsRegistered check lets every editor instance call this, while registration
            // itself runs only when the flag is not yet set.
            if (!ElrivioRepositoryItemLookupEdit.IsRegistered)
            {
                ElrivioRepositoryItemLookupEdit.Register();
            }

            // Falls back to the XPO type cache when the base MemberInfo is not already an
            // ElrivioMemberInfo.
            this.ElrivioMemberInfo = this.MemberInfo as ElrivioMemberInfo ?? VELTETOR.Enterprise.Xpo.XpoCache.FindTypeInfo(this.MemberInfo.Owner.Type).FindMember(this.MemberInfo.Name);
        }

        protected override object CreateControlCore()
        {
            // Kept as a typed reference so the mouse, button and change handlers can reach the
            // custom lookup edit without casting Control.
            this.LookupEdit = new ElrivioLookupEdit(this.ElrivioMemberInfo, this);
            return this.LookupEdit;
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            this.RepositoryItem = new ElrivioRepositoryItemLookupEdit(this);

            return this.RepositoryItem;
        }

        protected override void OnControlCreated()
        {
            base.OnControlCreated();

            // All button removal, insertion and index changes below are batched between
            // BeginUpdate and EndUpdate.
            this.Control.Properties.BeginUpdate();

            this.DropDownButton = this.Control.ClearAllButtonsAndReturnDropDownButton();

            this.Control.EditValueChanged += this.Control_EditValueChanged;
            this.Control.ButtonClick += this.Control_ButtonClick;
            this.Control.MouseClick += this.Control_MouseClick;
            this.Control.Disposed += this.Control_Disposed;
            this.Control.PropertiesChanged += this.Control_PropertiesChanged;

            // The drop-down button is re-added after clear and open, so the order becomes clear,
            // open, drop-down.
            this.CreateEditorButtons(this.LookupEdit);
            this.UpdateEditorButtonsAvailability(this.LookupEdit);

            // With clear at 0, open at 1 and drop-down at 2, ActionButtonIndex becomes 2; it stays
            // -1 when no drop-down button was found.
            int dropDownIndex = -1;
            if (this.DropDownButton != null)
            {
                dropDownIndex = this.Control.Properties.Buttons.IndexOf(this.DropDownButton);
            }

            this.Control.Properties.ActionButtonIndex = dropDownIndex;

            this.LookupRefreshHelper.RegisterRefresh();

            this.Control.Properties.EndUpdate();
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Middle-click opens the object under the same conditions as the open button, so it
            // cannot bypass a hidden or disabled button.
            if (this.LookupEdit != null && e.Button == MouseButtons.Middle && this.OpenObjectButton != null && this.OpenObjectButton.Visible && this.OpenObjectButton.Enabled)
            {
                this.LookupEdit.Focus();
                this.OpenObject(this.LookupEdit);
            }
        }

        private void Control_PropertiesChanged(object sender, EventArgs e)
        {
            if (this.LookupEdit != null)
            {
                // PropertiesChanged fires for many property changes; buttons are recomputed only
                // when ReadOnly actually differs from the last handled value.
                if (!this.LastReadOnlyHandledState.HasValue || this.LastReadOnlyHandledState.Value != this.LookupEdit.ReadOnly)
                {
                    this.LastReadOnlyHandledState = this.LookupEdit.ReadOnly;

                    this.UpdateEditorButtonsAvailability(this.LookupEdit);
                }
            }
        }

        /// <summary>
        /// Virtual so derived editors can add more buttons; their clicks reach
        /// ProcessEditorButtonClick with the button's tag text.
        /// </summary>
        protected virtual void CreateEditorButtons(ElrivioLookupEdit lookupEdit)
        {
            this.OpenObjectButton = XafEditorButtonHelper.CreateOpenObjectButton();
            this.ClearObjectButton = XafEditorButtonHelper.CreateClearObjectButton();

            this.Control.Properties.Buttons.Add(this.ClearObjectButton);
            this.Control.Properties.Buttons.Add(this.OpenObjectButton);

            if (this.DropDownButton != null)
            {
                lookupEdit.Properties.Buttons.Add(this.DropDownButton);
            }
        }

        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();

            this.UpdateEditorButtonsAvailability(this.LookupEdit);
        }

        private void Control_Disposed(object sender, EventArgs e)
        {
            // The cast assumes this handler is attached only to the ElrivioLookupEdit created in
            // CreateControlCore.
            var control = (ElrivioLookupEdit)sender;
            // Detaches all five handlers attached in OnControlCreated so the disposed control
            // keeps no reference to this editor.
            control.Disposed -= this.Control_Disposed;
            control.EditValueChanged -= this.Control_EditValueChanged;
            control.ButtonClick -= this.Control_ButtonClick;
            control.PropertiesChanged -= this.Control_PropertiesChanged;
            control.MouseClick -= this.Control_MouseClick;
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            // The open-button checks take ObjectSpace as input, so their result is re-evaluated
            // after each commit.
            this.UpdateEditorButtonsAvailability(this.LookupEdit);
        }

        private void Control_EditValueChanged(object sender, EventArgs e)
        {
            var lookupEdit = (ElrivioLookupEdit)sender;
            this.UpdateEditorButtonsAvailability(lookupEdit);
            this.UpdateControlImageCore(lookupEdit);
        }

        private void UpdateControlImageCore(ElrivioLookupEdit lookupEdit)
        {
            // A null edit value, or one that does not implement IControlImageSupported, yields a
            // null image, which clears the image below.
            var image = (lookupEdit?.EditValue as IControlImageSupported)?.GetControlImage();
            var properties = lookupEdit.Properties as ElrivioRepositoryItemLookupEdit;

            AssignControlImage(properties, image);

            var padding = lookupEdit.Properties.TextPadding;
        }

        public static void AssignControlImage(ElrivioRepositoryItemLookupEdit properties, KnownImage image)
        {
            // An image yields a 16x16 SVG with 2 pixels of left text padding; a null image or a
            // null SVG removes the image and resets the padding to zero.
            var svgImage = image?.CreateSvgImage();

            if (svgImage != null)
            {
                properties.ContextImageOptions.SvgImage = svgImage;
                properties.ContextImageOptions.SvgImageSize = new Size(16, 16);
                properties.TextPadding = new Padding(2, 0, 0, 0);
            }
            else
            {
                properties.ContextImageOptions.SvgImage = null;
                properties.TextPadding = new Padding();
            }
        }

        protected void UpdateEditorButtonsAvailability(ElrivioLookupEdit lookupEdit)
        {
            // Design mode skips all updates; a null lookupEdit still proceeds and is passed to the
            // helper checks.
            if (lookupEdit != null && lookupEdit.IsDesignMode)
            {
                return;
            }

            // OpenObjectButton
            if (this.OpenObjectButton != null)
            {
                this.OpenObjectButton.Enabled = XafEditorButtonHelper.IsOpenObjectButtonEnabled(this.ObjectSpace, lookupEdit);
                // The open button is never visible while disabled; both conditions must hold.
                this.OpenObjectButton.Visible = this.OpenObjectButton.Enabled && XafEditorButtonHelper.IsOpenObjectButtonVisible(this.ObjectSpace, this.ElrivioMemberInfo);
            }

            // ClearObjectButton
            if (this.ClearObjectButton != null)
            {
                this.ClearObjectButton.Enabled = XafEditorButtonHelper.IsClearObjectButtonEnabled(lookupEdit, this.ElrivioMemberInfo, this.AllowEdit);
                // The clear button is shown exactly when it is enabled.
                this.ClearObjectButton.Visible = this.ClearObjectButton.Enabled;
            }

            // DropDownButton
            if (this.DropDownButton != null)
            {
                // The drop-down is hidden when the control is read-only or when AllowEdit is
                // false.
                this.DropDownButton.Visible = !lookupEdit.ReadOnly && this.AllowEdit;
            }

            this.UpdateEditorButtonsAvailabilityCore(lookupEdit);
        }

        protected virtual void UpdateEditorButtonsAvailabilityCore(ElrivioLookupEdit lookupEdit)
        {
            if (lookupEdit != null)
            {
                if (lookupEdit.EditValue is IXpoPersistentObject persistentObject)
                {
                    // A deleted object, or a safe-deleting object with a DateSafelyDeleted value,
                    // is shown struck out; the early return keeps the reset below from undoing it.
                    if (persistentObject.IsDeleted || (persistentObject is IBaseSafeDeleting safeDeleting && safeDeleting.DateSafelyDeleted.HasValue))
                    {
                        lookupEdit.Properties.Appearance.FontStyleDelta = FontStyle.Strikeout;
                        return;
                    }
                }

                // Resets the style only when it differs, so a non-deleted value clears any
                // strikeout left from a previous value.
                if (lookupEdit.Properties.Appearance.FontStyleDelta != FontStyle.Regular)
                {
                    lookupEdit.Properties.Appearance.FontStyleDelta = FontStyle.Regular;
                }
            }
        }

        protected virtual void ProcessEditorButtonClick(ElrivioLookupEdit lookupEdit, EditorButton button, string buttonTag)
        {
            // Tags are matched exactly and case-sensitively; any other or null tag is ignored.
            if (buttonTag == "OPEN_BUTTON")
            {
                OpenObject(lookupEdit);
            }
            else if (buttonTag == "CLEAR_BUTTON")
            {
                // Setting EditValue to null raises EditValueChanged, which recomputes the buttons
                // and clears the context image.
                lookupEdit.EditValue = null;
            }
        }

        private void OpenObject(ElrivioLookupEdit lookupEdit)
        {
            Frame parentFrame = null;
            // The parent frame is the first shown window displaying this editor's view; it stays
            // null without a view or a matching window.
            if (this.View != null)
            {
                parentFrame = this.XafApplication.ShowViewStrategy.Windows.FirstOrDefault(x => x.View == this.View);
            }

            XafEditorButtonHelper.OpenObject(this.ObjectSpace, this.XafApplication, lookupEdit, false, parentFrame);
        }

        private void Control_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button != null)
            {
                if (sender is ElrivioLookupEdit lookupEdit)
                {
                    // A button without a tag produces a null string and therefore matches no
                    // action.
                    string tag = e.Button?.Tag?.ToString();
                    this.ProcessEditorButtonClick(lookupEdit, e.Button, tag);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs regardless of the disposing flag: the Committed subscription from
            // SetupCore is removed and the refresh helper is unregistered only if it was ever
            // created.
            if (this.ObjectSpace != null)
            {
                this.ObjectSpace.Committed -= this.ObjectSpace_Committed;
            }

            this._lookupRefreshHelper?.UnRegisterRefresh();
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the current object with this whole hierarchy: <br/>
        /// 1. <see cref="PropertyEditor.CurrentObject"/>
        /// 2. <see cref="ElrivioRepositoryItemLookupEdit.CurrentObjectFromParentListView"/> (retrieved by <see cref="PropertyEditor.CurrentObject"/> 
        /// when the view is an <see cref="ListView"/> without an selected object or an <see cref="DetailView"/>
        /// 3. If the above options are null null is returned
        /// </summary>
        /// <returns></returns>
        public object GetCurrentObject()
        {
            if (this.CurrentObject != null)
            {
                return this.CurrentObject;
            }
            else if (this.RepositoryItem != null)
            {
                return this.RepositoryItem.CurrentObjectFromParentListView;
            }

            return null;
        }

        protected virtual void SetupCore(IElrivioObjectSpace objectSpace, BaseWinApplication application)
        {
            // The base setup receives the converted object space; the same instance is kept in
            // ObjectSpace for the button checks.
            base.Setup(objectSpace, application);

            this.XafApplication = application;
            this.ObjectSpace = objectSpace;

            if (this.ObjectSpace != null)
            {
                this.ObjectSpace.Committed += this.ObjectSpace_Committed;
            }

            // The module restrictions apply only when the object space's current user is not a
            // system account; this cast requires the object space to implement
            // ICurrentUserProvider.
            if (this.MemberInfo?.MemberType != null && !((ICurrentUserProvider)this.ObjectSpace).HasCurrentUserSystemAccount())
            {
                // Only the first matching module list applies; when that module is inactive, the
                // keyed AllowEdit entry is false and editing is blocked.
                if (WorkflowXpoHelper.ModuleTypes.Contains(this.MemberInfo.MemberType))
                {
                    this.AllowEdit[$"Workflow module is active"] = this.XafApplication.ElrivioModules.Workflow.IsActive;
                }
                else if (CustomPropertiesXpoHelper.ModuleTypes.Contains(this.MemberInfo.MemberType))
                {
                    this.AllowEdit[$"CustomProperties module is active"] = this.XafApplication.ElrivioModules.CustomProperties.IsActive;
                }
            }
        }

        #region IComplexViewItem Members

        void IComplexViewItem.Setup(IObjectSpace objectSpace, XafApplication application)
        {
            // Any application that is not a BaseWinApplication throws here, before the object
            // space is converted or setup runs.
            var elrivioApplication = ElrivioInvalidOperationException.ThrowIfNotType<BaseWinApplication>(application, nameof(application));
            var elrivioObjectSpace = objectSpace.ToElrivioObjectSpace();

            this.SetupCore(elrivioObjectSpace, elrivioApplication);
        }

        #endregion
    }

}
