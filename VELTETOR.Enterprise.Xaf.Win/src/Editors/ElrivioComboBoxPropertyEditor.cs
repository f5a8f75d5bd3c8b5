/*
 * Edits a property whose value is an IElrivioComboBoxObject by showing its items in an image combo
 * box and keeping both sides in sync. ReadValueCore detaches from any previous object, rebuilds
 * the list from GetItems and selects the entry matching SelectedItem. Only then does it attach the
 * two change handlers. A user selection sets the object's SelectedItem. Any PropertyChanged on the
 * object marks the current object modified in the object space from Setup and rereads the list.
 * Read-only state follows AllowEdit with the "MemberIsNotReadOnly" key removed, so a read-only
 * member alone does not lock the control.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using VELTETOR.Enterprise.BusinessModelling.NonPersistent;
using VELTETOR.Enterprise.Xaf.Win.Editors.ComboBox;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    /// <summary>
    /// Represents the property editor for the <see cref="IElrivioComboBoxObject"/> object.
    /// </summary>
    [PropertyEditor(typeof(IElrivioComboBoxObject), true)]
    public class ElrivioComboBoxPropertyEditor : PropertyEditor, IComplexViewItem {
        #region Properties
        /// <summary>
        /// Provides access to the Win Forms image combo box control.
        /// </summary>
        private ElrivioImageComboBoxEdit ComboBoxEdit { get; set; }

        /// <summary>
        /// Provides access to a object.
        /// </summary>
        private IElrivioComboBoxObject ComboBoxObject { get; set; }

        /// <summary>
        /// Provides access to an object space.
        /// </summary>
        private IElrivioObjectSpace ObjectSpace { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ElrivioComboBoxPropertyEditor"/> class.
        /// </summary>
        /// <param name="objectType">A type of an object that will be supplied as a DataSource for an editor declaring this property.</param>
        public ElrivioComboBoxPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        #endregion

        #region PropertyEditor
        /// <summary>
        /// Creates a control based on 'ComboBoxEdit' property.
        /// </summary>
        /// <returns>A control based on 'ComboBoxEdit' property.</returns>
        protected override object CreateControlCore() {
            ComboBoxEdit = new ElrivioImageComboBoxEdit();
            // The displayed text is the selected item's SelectedItemCaption, while the dropdown
            // list shows each item's Caption.
            ComboBoxEdit.CustomDisplayText += ComboBoxEdit_CustomDisplayText;

            // The key is removed before UpdateReadOnlyState, so the control's ReadOnly reflects
            // only the remaining AllowEdit entries.
            if (AllowEdit.Contains("MemberIsNotReadOnly"))
                AllowEdit.RemoveItem("MemberIsNotReadOnly");

            UpdateReadOnlyState();

            return ComboBoxEdit;
        }
        #endregion

        #region Events
        void ComboBoxEdit_CustomDisplayText(object sender, CustomDisplayTextEventArgs e) {
            if (ComboBoxObject?.SelectedItem != null)
                e.DisplayText = ComboBoxObject.SelectedItem.SelectedItemCaption;
        }

        protected override void OnControlCreated() {
            base.OnControlCreated();

            // The list is filled once the control exists, because ReadValueCore works directly on
            // ComboBoxEdit.
            ReadValue();
        }
        #endregion

        #region Methods
        protected override void ReadValueCore() {
            if (ComboBoxObject != null) {
                // The handlers are detached from the previous object first, so a selection in the
                // control no longer writes into it and its changes no longer trigger a reread.
                ComboBoxEdit.EditValueChanged -= ComboBoxEdit_EditValueChanged;
                ComboBoxObject.PropertyChanged -= ComboBoxObject_PropertyChanged;
                ComboBoxObject = null;
            }

            // Clear runs even when nothing is loaded, so a null current object or a value of
            // another type leaves an empty list.
            ComboBoxEdit.Properties.BeginUpdate();
            ComboBoxEdit.Properties.Items.Clear();

            if (MemberInfo != null) {
                if (CurrentObject != null) {
                    ComboBoxObject = MemberInfo.GetValue(CurrentObject) as IElrivioComboBoxObject;

                    if (ComboBoxObject != null) {
                        // Detaching an unattached handler does nothing. This keeps exactly one
                        // subscription per object and stops the selection set inside the loop from
                        // writing back through ComboBoxEdit_EditValueChanged.
                        ComboBoxEdit.EditValueChanged -= ComboBoxEdit_EditValueChanged;
                        ComboBoxObject.PropertyChanged -= ComboBoxObject_PropertyChanged;

                        foreach (IElrivioComboBoxItemObject item in ComboBoxObject.GetItems()) {
                            ImageComboBoxItem comboBoxItem = new ImageComboBoxItem(item.Caption, item);
                            ComboBoxEdit.Properties.Items.Add(comboBoxItem);

                            // Matching uses reference equality, so an item is selected only if
                            // SelectedItem is the same instance that GetItems returned.
                            if (ComboBoxObject.SelectedItem == item)
                                ComboBoxEdit.SelectedItem = comboBoxItem;
                        }

                        ComboBoxEdit.EditValueChanged += ComboBoxEdit_EditValueChanged;
                        ComboBoxObject.PropertyChanged += ComboBoxObject_PropertyChanged;
                    }
                }
            }

            ComboBoxEdit.Properties.EndUpdate();
        }

        private void ComboBoxEdit_EditValueChanged(object sender, EventArgs e) {
            if (ComboBoxObject != null) {
                // A cleared or non-item selection sets SelectedItem to null.
                if (ComboBoxEdit.SelectedItem is ImageComboBoxItem comboBoxItem && comboBoxItem.Value is IElrivioComboBoxItemObject selectedItem)
                    ComboBoxObject.SelectedItem = selectedItem;
                else
                    ComboBoxObject.SelectedItem = null;
            }
        }

        private void ComboBoxObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // ObjectSpace is null when Setup received an object space that is not an
            // IElrivioObjectSpace, and then nothing is marked modified. The reread rebuilds the
            // list, including after a change the control itself made.
            ObjectSpace?.SetModified(CurrentObject);
            ReadValue();
        }

        protected override void OnAllowEditChanged() {
            base.OnAllowEditChanged();

            // The key is removed again on every AllowEdit change so it stays excluded.
            if (AllowEdit.Contains("MemberIsNotReadOnly"))
                AllowEdit.RemoveItem("MemberIsNotReadOnly");

            UpdateReadOnlyState();
        }

        private void UpdateReadOnlyState() {
            if (ComboBoxEdit != null)
                ComboBoxEdit.ReadOnly = !AllowEdit;
        }

        /// <summary>
        /// The control value is the combo object itself, and selections reach the model through its
        /// SelectedItem.
        /// </summary>
        protected override object GetControlValueCore() => ComboBoxObject;
        #endregion

        #region IComplexViewItem members
        public void Setup(IObjectSpace objectSpace, XafApplication application) {
            // The as-cast yields null for other object space types.
            ObjectSpace = objectSpace as IElrivioObjectSpace;
        }
        #endregion
    }
}
