/*
 * Edits enum-typed properties in Windows Forms views. For enums marked with FlagsAttribute it uses
 * a checked combo box. Every enum value except the "none" value is listed there: the none value is
 * null for a nullable member and zero otherwise, and empty input is parsed back to it. For other
 * enums it uses ElrivioEnumEdit. When an EnumPropertyEditorOptionsAttribute names a data-source
 * method, the constructor resolves that method. UpdateRepositoryItemVisibility then calls it on
 * the object reached through the member path and hands the returned items to the enum edit. That
 * refresh runs after control creation, after each value read, and on object-space change events,
 * which Setup wires up.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.EnumEditor;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Utils;
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    /// <summary>
    /// Represents a editor that allows a user to edit properties of the enumeration type.
    /// </summary>
    [PropertyEditor(typeof(Enum), true)]
    public class ElrivioEnumPropertyEditor : EnumPropertyEditor, IComplexViewItem, IGridInplaceEdit
    {
        #region Privates/Properties

        /// <summary>
        /// Set only for flags enums; EnumEdit is set otherwise, and Control prefers EnumEdit.
        /// </summary>
        private CheckedComboBoxEdit CheckedComboBoxEdit { get; set; }
        private VELTETOR.Enterprise.Xaf.Win.Editors.EnumEditor.ElrivioEnumEdit EnumEdit { get; set; }

        /// <summary>
        /// Built only for flags enums in SetupRepositoryItem; CheckedItem_CustomDisplayText does
        /// nothing while it is null.
        /// </summary>
        private EnumDescriptor EnumDescriptor { get; set; }
        /// <summary>
        /// Null for a nullable member, a boxed zero of the enum otherwise. It is assigned before
        /// the items are filled because IsNoneValue reads it.
        /// </summary>
        private object NoneValue { get; set; }

        private EnumPropertyEditorOptionsAttribute EnumPropertyEditorOptions { get; }
        private MethodInfo DataSourcePropertyMethod { get; }

        /// <summary>
        /// Caches the nullability check so GetNoneValue evaluates the model chain once. A missing
        /// model chain is cached as false.
        /// </summary>
        private System.Nullable<bool> IsNullableCached { get; set; }

        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

        public IElrivioObjectSpace ObjectSpace { get; private set; }
        public BaseWinApplication Application { get; private set; }

        #endregion

        #region ConstructorProperties

        /// <summary>
        /// Initializes a new instance of the EnumPropertyEditor class with the specified parameters.
        /// </summary>
        /// <param name="objectType">The type of the object that contains the editable property.</param>
        /// <param name="model">The model of the Property Editor's view item (a ViewItem descendant).</param>
        public ElrivioEnumPropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
            // Registration is static, so the check stops each new editor instance from registering
            // again.
            if (!ElrivioRepositoryItemEnumEdit.IsRegistered)
            {
                ElrivioRepositoryItemEnumEdit.Register();
            }
            // A missing attribute is replaced with a default instance, so later code can read
            // DataSourceMethod without null checks.
            EnumPropertyEditorOptions = ((IBaseInfo)MemberInfo).FindAttribute<EnumPropertyEditorOptionsAttribute>() ?? new EnumPropertyEditorOptionsAttribute();

            if (!String.IsNullOrWhiteSpace(EnumPropertyEditorOptions.DataSourceMethod))
            {
                // Path is assigned only here, so it stays null without a data-source method.
                // UpdateRepositoryItemVisibility reads it only when the method was resolved.
                Path = MemberInfo.GetPath();
                // Non-public instance methods are searched first, then public ones, so static
                // methods are never found. The search uses the owner of the last path member: for
                // a member path Customer.Kind the method must be declared on Customer's type.
                DataSourcePropertyMethod = MemberInfo.LastMember.Owner.Type.GetMethod(EnumPropertyEditorOptions.DataSourceMethod, BindingFlags.NonPublic | BindingFlags.Instance);
                if (DataSourcePropertyMethod == null) DataSourcePropertyMethod = MemberInfo.LastMember.Owner.Type.GetMethod(EnumPropertyEditorOptions.DataSourceMethod, BindingFlags.Public | BindingFlags.Instance);
                if (DataSourcePropertyMethod == null) throw new InvalidOperationException($"Type '{MemberInfo.Owner.Type}' does not have method '{EnumPropertyEditorOptions.DataSourceMethod}' from {nameof(EnumPropertyEditorOptionsAttribute)}!");
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Null until CreateControlCore has run.
        /// </summary>
        public BaseEdit Control { get { return EnumEdit ?? (BaseEdit)CheckedComboBoxEdit; } }

        private void ObjectSpace_ElrivioObjectChanged(object sender, ElrivioObjectChangeArgs e)
        {
            UpdateRepositoryItemVisibility();
        }

        private bool TypeHasFlagsAttribute() => GetUnderlyingType().IsDefined(typeof(FlagsAttribute), false);

        protected override object CreateControlCore()
        {
            if (TypeHasFlagsAttribute())
            {
                CheckedComboBoxEdit = new CheckedComboBoxEdit();
                CheckedComboBoxEdit.EditValueChanging += CheckedEdit_EditValueChanging;
                return CheckedComboBoxEdit;
            }
            EnumEdit = new VELTETOR.Enterprise.Xaf.Win.Editors.EnumEditor.ElrivioEnumEdit(MemberInfo.MemberType);
            return EnumEdit;
        }

        private System.Collections.Generic.IList<DevExpress.ExpressApp.DC.IMemberInfo> Path { get; }

        /// <summary>
        /// Used as the target object when CurrentObject is null, so visibility can still be
        /// computed during grid in-place editing.
        /// </summary>
        public object GridEditingObject { get; set; }
        /// <summary>
        /// Null when the flags checked combo box is in use.
        /// </summary>
        public new ControlBindingsCollection DataBindings { get { return EnumEdit?.DataBindings; } }

        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            // Runs after the base call so that Control already exists.
            EditorRefreshHelper.OnControlCreated(Control, Model);

            UpdateRepositoryItemVisibility();
        }

        protected override void OnValueRead()
        {
            base.OnValueRead();
            UpdateRepositoryItemVisibility();
        }

        /// <summary>
        /// Visibility filtering applies only to the non-flags EnumEdit. The loop walks every path
        /// member except the last. For Path [Customer, Kind] on an Order, input becomes the order's
        /// Customer, and the method is invoked on it. A null anywhere along the path skips the
        /// update without error.
        /// </summary>
        private void UpdateRepositoryItemVisibility()
        {
            object currentObject = CurrentObject ?? this.GridEditingObject;
            VELTETOR.Enterprise.Xaf.Win.Editors.EnumEditor.ElrivioEnumEdit control = this.EnumEdit;

            if (control != null && !control.IsDisposed && currentObject != null && DataSourcePropertyMethod != null)
            {
                object input = currentObject;
                if (Path.Count > 1)
                {
                    for (int i = 0; i < Path.Count - 1; i++)
                    {
                        if (input != null) input = Path[i].GetValue(input);
                    }
                }

                if (input != null)
                {
                    // Any result that is not IEnumerable, including null, throws instead of
                    // clearing the items.
                    if (DataSourcePropertyMethod.Invoke(input, null) is not IEnumerable result) throw new InvalidOperationException($"Method '{EnumPropertyEditorOptions.DataSourceMethod}' returned null! Type: {MemberInfo.LastMember.Owner.Type}");
                    EnumEdit.UpdateItemVisibility(result, EnumPropertyEditorOptions);
                }
            }
        }

        /// <summary>
        /// Cancels the change when old and new values print the same text or are both null, so
        /// equal values raise no further change processing.
        /// </summary>
        private void CheckedEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            if (e.OldValue != null && e.NewValue != null && e.OldValue.ToString() == e.NewValue.ToString())
            {
                e.Cancel = true;
                return;
            }
            if (e.OldValue == null && e.NewValue == null)
            {
                e.Cancel = true;
                return;
            }
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            if (TypeHasFlagsAttribute())
            {
                EnumDescriptor = new EnumDescriptor(GetUnderlyingType());
                // The cast relies on CreateRepositoryItem returning a
                // RepositoryItemCheckedComboBoxEdit for flags enums.
                RepositoryItemCheckedComboBoxEdit repositoryItem = (RepositoryItemCheckedComboBoxEdit)item;
                repositoryItem.BeginUpdate();
                repositoryItem.Items.Clear();
                // Must come before the loop, because IsNoneValue compares against it.
                NoneValue = GetNoneValue();
                foreach (object value in EnumDescriptor.Values)
                {
                    // Example with None=0, Read=1, Write=2. For a non-nullable member NoneValue is
                    // 0, so only Read and Write are listed. For a nullable member NoneValue is
                    // null, IsNoneValue returns false for 0, and None is listed as a checkable
                    // item.
                    if (!IsNoneValue(value))
                    {
                        repositoryItem.Items.Add(value, EnumDescriptor.GetCaption(value), CheckState.Unchecked, true);
                    }
                }
                repositoryItem.EndUpdate();
                repositoryItem.ParseEditValue += CheckedEdit_ParseEditValue;
                repositoryItem.CustomDisplayText += CheckedItem_CustomDisplayText;
            }

            if (item is RepositoryItemButtonEdit editor)
            {
                // The predicate passed to the helper rejects buttons of kind Combo.
                EditorButtonHelper.SetupRepositoryButtonEdit(editor, x => x.Kind != ButtonPredefines.Combo);

                // Two specific enum types get a context image in the editor.
                if (this.MemberInfo?.MemberType?.GetUnderlyingType() == typeof(BusinessModelling.ElrivioLanguage))
                {
                    (editor.ContextImageOptions).AssignSmallImage("Editor_Language");
                }
                else if (this.MemberInfo?.MemberType?.GetUnderlyingType() == typeof(BusinessModelling.ElrivioRegionalFormat))
                {
                    (editor.ContextImageOptions).AssignSmallImage("Editor_RegionalFormat");
                }
            }
        }

        private void CheckedEdit_ParseEditValue(object sender, ConvertEditValueEventArgs e)
        {
            // Clearing every check yields empty text, which is stored as NoneValue: 0 for a
            // non-nullable member, null for a nullable one.
            if (String.IsNullOrEmpty(Convert.ToString(e.Value)))
            {
                e.Value = NoneValue;
                e.Handled = true;
            }
        }

        private void CheckedItem_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            // Only the none value gets its caption here; other values keep the checked combo box's
            // own text.
            if (!IsNoneValue(e.Value) || EnumDescriptor == null)
            {
                return;
            }
            e.DisplayText = EnumDescriptor.GetCaption(e.Value);
        }

        /// <summary>
        /// With a null NoneValue only null counts as none. Otherwise strings never count, and the
        /// value is converted to Int32. A null value converts to 0 and so counts as none. A
        /// conversion failure leaves Int32.MinValue, which is not zero, so the value does not count
        /// as none.
        /// </summary>
        private bool IsNoneValue(object value)
        {
            if (NoneValue == null)
            {
                return value == null;
            }
            else if (value is string)
            {
                return false;
            }
            int number = Int32.MinValue;
            try
            {
                number = Convert.ToInt32(value);
            }
            catch
            {
            }
            return 0.Equals(number);
        }

        private object GetNoneValue()
        {
            // The ??= stores the result on first use and reuses it afterwards.
            if ((IsNullableCached ??= this.Model?.ModelMember?.MemberInfo?.MemberType.IsNullable() ?? false))
            {
                return null;
            }
            return Enum.ToObject(GetUnderlyingType(), 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (CheckedComboBoxEdit != null)
            {
                // The handler is detached before the helpers and the base class are disposed.
                CheckedComboBoxEdit.EditValueChanging -= CheckedEdit_EditValueChanging;
            }
            EditorButtonHelper.ExecuteDispose();
            EditorRefreshHelper.ExecuteDispose();
            base.Dispose(disposing);
        }

        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            // Both arguments are checked by ThrowIfNotType against the expected types before being
            // stored.
            ObjectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
            this.Application = ElrivioArgumentException.ThrowIfNotType<BaseWinApplication>(application, nameof(application));

            EditorRefreshHelper.Setup(ObjectSpace, Application);

            // The subscriptions only drive the visibility refresh, so they are skipped when no
            // data-source method exists.
            if (DataSourcePropertyMethod != null)
            {
                ObjectSpace.ElrivioObjectChanged += ObjectSpace_ElrivioObjectChanged;
                ObjectSpace.Disposed += ObjectSpace_Disposed;
            }
        }

        /// <summary>
        /// Uses the sender to detach, so the change subscription does not outlive the object space.
        /// </summary>
        private void ObjectSpace_Disposed(object sender, EventArgs e)
        {
            ((IElrivioObjectSpace)sender).ElrivioObjectChanged -= ObjectSpace_ElrivioObjectChanged;
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            // Must stay in step with the cast in SetupRepositoryItem and the control chosen in
            // CreateControlCore.
            if (TypeHasFlagsAttribute())
            {
                return new RepositoryItemCheckedComboBoxEdit();
            }
            return base.CreateRepositoryItem();
        }

        #endregion
    }
}
