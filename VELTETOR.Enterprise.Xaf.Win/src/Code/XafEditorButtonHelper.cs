/*
 * Builds and governs the extra buttons that DevExpress ButtonEdit editors show for a reference to
 * another business object: open, clear, create (plus) and delete. Factory methods return
 * EditorButtons marked with string tags so click handling can tell them apart. Paired Is...Visible
 * and Is...Enabled predicates combine the member's lookup options attribute, the editor's state
 * and permission checks on the object space. The clear button's enabled state is refreshed from
 * the editor's PropertiesChanged event through a handler recorded per button, and the create and
 * delete operations both work inside a nested object space.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.ObjectEditor;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public static class XafEditorButtonHelper
    {
        /// <summary>
        /// The factory methods put these IDs into EditorButton.Tag, so code handling a click can
        /// identify a button by its tag rather than by its kind or position.
        /// </summary>
        public const string OPEN_BUTTON_ID = "OPEN_BUTTON";
        public const string CLEAR_BUTTON_ID = "CLEAR_BUTTON";
        public const string CREATE_BUTTON_ID = "CREATE_BUTTON";

        /// <summary>
        /// The caption is read from the localization resource on each access rather than once at
        /// type initialization.
        /// </summary>
        public static string OPEN_BUTTON_CAPTION => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_OpenRelatedObjectViewController_OpenRelatedRecordCaption;

        /// <summary>
        /// Maps each clear button to the PropertiesChanged handler subscribed for it;
        /// ConditionalWeakTable holds its keys weakly, so an entry does not keep its button alive.
        /// </summary>
        private static readonly ConditionalWeakTable<EditorButton, EventHandler> clearButtonHandlers = new ConditionalWeakTable<EditorButton, EventHandler>();

        public static EditorButton CreateOpenObjectButton()
        {
            // The Glyph kind shows the localized caption as its content.
            return new EditorButton(ButtonPredefines.Glyph, OPEN_BUTTON_CAPTION, new DevExpress.Utils.SuperToolTip()) { Tag = OPEN_BUTTON_ID };
        }

        public static EditorButton CreateClearObjectButton()
        {
            // The Combo kind draws its own predefined glyph, so the caption is left empty.
            return new EditorButton(ButtonPredefines.Combo, string.Empty, new DevExpress.Utils.SuperToolTip()) { Tag = CLEAR_BUTTON_ID };
        }

        /// <summary>
        /// A missing lookup options attribute counts as allowing opening; otherwise its AllowOpen
        /// flag decides, and the member's type info must be known.
        /// </summary>
        public static bool IsOpenObjectButtonVisible(IElrivioObjectSpace objectSpace, ElrivioMemberInfo memberInfo)
        {
            if (objectSpace != null && memberInfo != null && (memberInfo.LookupEditorOptionsAttribute == null || memberInfo.LookupEditorOptionsAttribute.AllowOpen) && memberInfo.MemberTypeInfo != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enabled only at runtime and only for a current value that is an IXpoPersistentObject the
        /// user may read; a null or non-persistent value disables the button.
        /// </summary>
        public static bool IsOpenObjectButtonEnabled(IElrivioObjectSpace objectSpace, ButtonEdit edit)
        {
            if (objectSpace != null && edit != null && !edit.IsDesignMode)
            {
                if (edit.EditValue is IXpoPersistentObject xpoObject)
                {
                    return PermissionHelper.HasReadPermission(objectSpace, xpoObject);
                }
            }
            return false;
        }

        /// <summary>
        /// additionalAllowEdit is not consulted here; visibility depends only on a live editor
        /// outside design mode, member info and the attribute's AllowDelete flag, with a missing
        /// attribute counting as allowed.
        /// </summary>
        public static bool IsClearObjectButtonVisible(ButtonEdit buttonEdit, ElrivioMemberInfo memberInfo, bool? additionalAllowEdit = null)
        {
            return buttonEdit != null && memberInfo != null && !buttonEdit.IsDesignMode && (memberInfo.LookupEditorOptionsAttribute == null || memberInfo.LookupEditorOptionsAttribute.AllowDelete);
        }

        /// <summary>
        /// With register true, records a fresh handler for this button and subscribes it to the
        /// editor's PropertiesChanged; with register false, unsubscribes the recorded handler, if
        /// any, and forgets it. The table is what lets the unregister path find the exact delegate
        /// instance that was subscribed.
        /// </summary>
        public static void UpdateClearButtonEnabledHandlers(EditorButton clearButton, ButtonEdit buttonOwner, ElrivioMemberInfo memberInfo, bool register = true, bool? additionalAllowEdit = null)
        {
            if (register)
            {
                EventHandler newHandler = OnProperitesChanged;
                // ConditionalWeakTable.Add throws when the key is already present, so any earlier
                // entry is removed first.
                clearButtonHandlers.Remove(clearButton);
                clearButtonHandlers.Add(clearButton, newHandler);
                buttonOwner.Properties.PropertiesChanged += newHandler;
            }
            else if (clearButtonHandlers.TryGetValue(clearButton, out var registeredHandler))
            {
                buttonOwner.Properties.PropertiesChanged -= registeredHandler;
                clearButtonHandlers.Remove(clearButton);
            }

            // The handler is a local function, so each call creates a new delegate; the
            // registered one is kept per clear button so that unsubscribing removes it.
            void OnProperitesChanged(object sender, EventArgs e)
            {
                // Property changes can still arrive while the editor is being torn down; a
                // disposed editor is left untouched.
                if (!buttonOwner.IsDisposed)
                {
                    clearButton.Enabled = IsClearObjectButtonEnabled(buttonOwner, memberInfo, additionalAllowEdit);
                }
            }
        }

        public static bool IsClearObjectButtonEnabled(ButtonEdit buttonOwner, ElrivioMemberInfo memberInfo, bool? additionalAllowEdit = null)
        {
            // Builds on the visibility check, then also needs a value to clear and an editor that
            // is neither read-only nor disabled. A null additionalAllowEdit adds no restriction:
            // with a value set and the editor editable, null gives true while false gives false.
            return IsClearObjectButtonVisible(buttonOwner, memberInfo, additionalAllowEdit) && buttonOwner != null && buttonOwner.EditValue != null && !buttonOwner.IsDesignMode && !buttonOwner.ReadOnly && buttonOwner.Enabled && (!additionalAllowEdit.HasValue || additionalAllowEdit.Value);
        }

        public static bool IsCreateObjectVisible(IElrivioObjectSpace objectSpace, ElrivioMemberInfo memberInfo, ButtonEdit editor)
        {
            // The editor is dereferenced before any null check, so callers must pass one. The
            // button is offered only while the reference is empty and the member type is an
            // ElrivioBaseObject.
            if (objectSpace != null && editor.EditValue == null && memberInfo != null
                && (memberInfo.LookupEditorOptionsAttribute == null || memberInfo.LookupEditorOptionsAttribute.AllowNew) && memberInfo.MemberTypeInfo != null)
            {
                return memberInfo.MemberTypeInfo.IsElrivioBaseObject;
            }
            return false;
        }

        public static bool IsCreateObjectEnabled(IElrivioObjectSpace objectSpace, ElrivioMemberInfo memberInfo, ButtonEdit editor, bool? additionalAllowEdit = null)
        {
            // AllowNew is left to the visibility check; here an empty, editable, enabled editor is
            // required, and create permission is asked only after read permission on the member
            // type succeeds.
            if (objectSpace != null && editor.EditValue == null && memberInfo != null && !editor.ReadOnly && editor.Enabled)
            {
                if (!additionalAllowEdit.HasValue || additionalAllowEdit.Value)
                {
                    if (PermissionHelper.HasReadPermission(objectSpace, memberInfo.MemberType))
                    {
                        return PermissionHelper.HasCreatePermission(objectSpace, memberInfo.MemberType);
                    }
                }
            }
            return false;
        }

        public static bool IsDeleteObjectVisible(IElrivioObjectSpace objectSpace, ElrivioMemberInfo memberInfo, ButtonEdit editor)
        {
            // Unlike the clear button, visibility ignores design mode and permissions: it needs
            // only the attribute's AllowDelete (or no attribute) and a persistent object as the
            // value.
            if (objectSpace != null && memberInfo != null)
            {
                if (memberInfo.LookupEditorOptionsAttribute == null || memberInfo.LookupEditorOptionsAttribute.AllowDelete)
                {
                    if (editor.EditValue is IXpoPersistentObject xpoObject)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsDeleteObjectEnabled(IElrivioObjectSpace objectSpace, ElrivioMemberInfo memberInfo, ButtonEdit editor, bool? additionalAllowEdit = null)
        {
            // The attribute's AllowDelete flag is not rechecked here; the result is the delete
            // permission for the referenced object once additionalAllowEdit is not false.
            if (objectSpace != null && memberInfo != null)
            {
                if (!additionalAllowEdit.HasValue || additionalAllowEdit.Value)
                {
                    if (editor.EditValue is IXpoPersistentObject xpoObject)
                    {
                        return PermissionHelper.HasDeletePermission(objectSpace, xpoObject);
                    }
                }
            }
            return false;
        }

        public static void OpenObject(IElrivioObjectSpace objectSpace, BaseWinApplication application, ButtonEdit buttonEdit, bool forceNestedObjectSpace = false, Frame sourceFrame = null)
        {
            // The editor is focused even when it has no value; only a non-null value is passed on
            // to OpenRelatedObject with the nested-space flag and source frame.
            buttonEdit.Focus();
            if (buttonEdit.EditValue != null)
            {
                application.OpenRelatedObject(objectSpace, buttonEdit.EditValue, forceNestedObjectSpace, sourceFrame);
            }
        }

        public static void DeleteObject(IElrivioObjectSpace objectSpace, XafApplication application, IMemberInfo memberInfo, ButtonEdit buttonEdit, object currentObject)
        {
            // Nothing happens unless the value is a persistent object, an owner object is given
            // and the user answers Yes to the delete confirmation. The nested object space is
            // disposed at the end of the block after its commit.
            if (buttonEdit.EditValue is IXpoPersistentObject elrivioObject && currentObject != null && XafConfirmationHelper.AskConfirmationToDelete(application, elrivioObject) == GeneralDialogResult.Yes)
            {
                using var nestedObjectSpace = objectSpace.CreateNestedObjectSpace();

                // Both objects are fetched again in the nested space so that the delete and the
                // cleared reference are tracked there rather than in the outer space.
                var parentXpoObject = nestedObjectSpace.GetObject(currentObject);
                var childXpoObject = nestedObjectSpace.GetObject<IXpoPersistentObject>(elrivioObject);
                childXpoObject.Delete();
                // After the referenced object is deleted, the owner's reference to it is set to
                // null in the same nested space, and both changes go out in the single
                // CommitChanges below.
                memberInfo.SetValue(parentXpoObject, null);

                nestedObjectSpace.CommitChanges();
            }
        }

        public static EditorButton CreateAggregatedObjectButton()
        {
            // The Plus kind marks the create button; it carries no caption.
            return new EditorButton(ButtonPredefines.Plus, string.Empty, new DevExpress.Utils.SuperToolTip()) { Tag = CREATE_BUTTON_ID };
        }

        public static void CreateAggregatedObject(IElrivioObjectSpace objectSpace, XafApplication application, ElrivioMemberInfo memberInfo, ButtonEdit buttonEdit, object currentObject)
        {
            if (currentObject != null && memberInfo != null)
            {
                // The owner must pass the Save validation context with errors only; any error
                // shows a warning and returns before any nested space or object is created.
                if (objectSpace.ElrivioUnitOfWork.ValidateTargetObjects([currentObject], "Save", false, true, true, DevExpress.Persistent.Validation.ValidationResultType.Error).ValidationOutcome == DevExpress.Persistent.Validation.ValidationOutcome.Error)
                {
                    var message = XafConfirmationHelper.GetTryOpenNotValidNestedViewMessage();
                    var caption = XafConfirmationHelper.GetTryOpenNotValidNestedViewCaption();
                    application.ShowWarning(message, caption);
                    return;
                }

                // Stays null when no candidate type is found or the type dialog yields no type,
                // and in that case nothing is created.
                ITypeInfo? selectedTypeInfo = null;
                // A type prompt is needed when the attribute names a property supplying candidate
                // types or when the declared member type is abstract; otherwise the declared type
                // is used directly.
                if ((memberInfo.LookupEditorOptionsAttribute != null && !string.IsNullOrWhiteSpace(memberInfo.LookupEditorOptionsAttribute.TypesToCreateDataSourcePropertyName)) || (memberInfo.MemberTypeInfo?.Source.IsAbstract ?? false))
                {
                    List<ITypeInfo> typeInfos = new List<ITypeInfo>();

                    if (memberInfo.LookupEditorOptionsAttribute != null && !string.IsNullOrWhiteSpace(memberInfo.LookupEditorOptionsAttribute.TypesToCreateDataSourcePropertyName))
                    {
                        // The named member is looked up on the owning type and read from
                        // currentObject, so the name must match a member of that type and its
                        // value must be an IEnumerable<Type>.
                        var dataSourcePropertyInfo = memberInfo.Owner.FindMember(memberInfo.LookupEditorOptionsAttribute.TypesToCreateDataSourcePropertyName, true);
                        var dataSourcePropertyReturnedValue = dataSourcePropertyInfo.GetValue(currentObject) as IEnumerable<Type>;
                        if (dataSourcePropertyReturnedValue == null)
                        {
                            throw new InvalidOperationException($"Member {dataSourcePropertyInfo.Owner.Source.Name}.{dataSourcePropertyInfo.Name} must return value of type IEnumerable<Type>! Returned value: {dataSourcePropertyReturnedValue}");
                        }

                        foreach (Type type in dataSourcePropertyReturnedValue)
                        {
                            var typeInfo = ElrivioTypesInfo.Instance.FindTypeInfo(type);
                            // Each listed type must be concrete, a persistent ElrivioBaseObject; any
                            // other type aborts with an exception and no dialog is shown.
                            if (typeInfo.Source.IsAbstract)
                            {
                                throw new InvalidOperationException($"Member {dataSourcePropertyInfo.Owner.Source.Name}.{dataSourcePropertyInfo.Name} returned Abstract type! Value: {typeInfo.Type}");
                            }
                            else if (!typeInfo.IsElrivioBaseObject || !typeInfo.IsPersistent)
                            {
                                throw new InvalidOperationException($"Member {dataSourcePropertyInfo.Owner.Source.Name}.{dataSourcePropertyInfo.Name} does not returned persistent {nameof(ElrivioBaseObject)}! Value: {typeInfo.Type}");
                            }

                            typeInfos.Add(typeInfo);
                        }
                    }
                    else
                    {
                        // Walks the hierarchy level by level: each pass adds the persistent types
                        // of the current level and gathers their Descendants as the next level,
                        // stopping once a level is empty.
                        var directDescendantTypes = memberInfo.MemberTypeInfo.Source.Descendants.ToArray();
                        while (directDescendantTypes.Length > 0)
                        {
                            List<ITypeInfo> secondLevelChildTypeInfos = new List<ITypeInfo>();

                            foreach (ITypeInfo directDescendant in directDescendantTypes)
                            {
                                if (directDescendant.Descendants != null)
                                {
                                    secondLevelChildTypeInfos.AddRange(directDescendant.Descendants);
                                }

                                // Non-persistent types are not offered, yet their descendants
                                // still go into the next level, so a persistent type below an
                                // abstract one is reached.
                                if (directDescendant.IsPersistent)
                                {
                                    typeInfos.Add(directDescendant);
                                }
                            }

                            directDescendantTypes = secondLevelChildTypeInfos.ToArray();
                        }
                    }

                    // With no candidate types no dialog is shown and selectedTypeInfo stays null.
                    if (typeInfos.Count > 0)
                    {
                        var checkEdit = new ImageComboBoxEdit();

                        var collection = new ImageCollection();
                        checkEdit.Properties.SmallImages = collection;

                        // Each type is paired with its translated name from XpoCache, and the
                        // items are added sorted by that name, with the ITypeInfo kept as the
                        // item's value.
                        List<(ITypeInfo, string)> typeInfosWithCaption = new List<(ITypeInfo, string)>();
                        foreach (var typeInfo in typeInfos)
                        {
                            var translation = XpoCache.FindTranslation(typeInfo.Type);
                            typeInfosWithCaption.Add((typeInfo, translation));
                        }
                        foreach (var (typeInfo, translated) in typeInfosWithCaption.OrderBy(x => x.Item2))
                        {
                            // Looks for an image named "BO_" plus the type name; if none is found
                            // the index stays -1 and the item has no image. Images are appended
                            // one at a time, so Count - 1 is the index of the one just added.
                            var image = $"BO_{typeInfo.Name}";
                            var imageInfo = ImageLoader.Instance.GetImageInfo(image);

                            var currentIndex = -1;

                            if (!imageInfo.IsEmpty)
                            {
                                collection.AddImage(imageInfo.Image);
                                currentIndex = collection.Images.Count - 1;
                            }

                            var imageItem = new ImageComboBoxItem(translated, typeInfo, currentIndex);
                            checkEdit.Properties.Items.Add(imageItem);
                        }

                        checkEdit.Margin = new Padding(0);
                        checkEdit.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
                        // Preselects the first item, the type with the alphabetically first
                        // caption.
                        checkEdit.EditValue = checkEdit.Properties.Items[0];
                        // The handler detaches itself on the first focus and selects the first
                        // item again, so it acts only once.
                        checkEdit.GotFocus += CheckEdit_GotFocus;

                        void CheckEdit_GotFocus(object sender, EventArgs e)
                        {
                            checkEdit.GotFocus -= CheckEdit_GotFocus;
                            checkEdit.SelectedItem = checkEdit.Properties.Items[0];
                        }

                        var parentForm = buttonEdit.FindForm();
                        // The input box uses the editor's look and feel and its form as owner, and
                        // shows the application name as caption with the localized type selection
                        // prompt.
                        XtraInputBoxArgs xtraInputBoxArgs = new XtraInputBoxArgs(buttonEdit.LookAndFeel, parentForm, null, null, null, null, 0, DefaultBoolean.Default, MessageBeepSound.Default);
                        xtraInputBoxArgs.Caption = application.ApplicationName;
                        xtraInputBoxArgs.Editor = checkEdit;
                        xtraInputBoxArgs.Prompt = LocalizationResource.VELTETOR_Enterprise_Xaf_Modules_General_Win_Editors_ObjectPropertyEditor_TypeSelection;

                        // Only an ITypeInfo result is accepted; any other result, such as from a
                        // cancelled dialog, leaves selectedTypeInfo null.
                        if (XtraInputBox.Show(xtraInputBoxArgs) is ITypeInfo selected)
                        {
                            selectedTypeInfo = selected;
                        }
                    }
                }
                else
                {
                    selectedTypeInfo = memberInfo.MemberTypeInfo;
                }

                if (selectedTypeInfo != null)
                {
                    var nestedObjectSpace = objectSpace.CreateNestedObjectSpace();

                    // The owner is fetched in the nested space so the new object and the reference
                    // assignment are both made there; the outer space sees them only through that
                    // space's commit.
                    var parentXpoObject = nestedObjectSpace.GetObject(currentObject);
                    var newXpoObject = nestedObjectSpace.CreateObject(selectedTypeInfo.Type);
                    memberInfo.SetValue(parentXpoObject, newXpoObject);

                    // The nested object space is owned by the root detail view and is disposed
                    // when that view closes.
                    var createdView = application.CreateDetailView(nestedObjectSpace, newXpoObject, true);
                    ShowViewParameters showViewParameters = new ShowViewParameters
                    {
                        CreatedView = createdView,
                        TargetWindow = TargetWindow.Current,
                        CreateAllControllers = true
                    };
                    // The view is shown in the current window from a source with neither frame nor
                    // action.
                    ShowViewSource showViewSource = new ShowViewSource(null, null);
                    application.ShowViewStrategy.ShowView(showViewParameters, showViewSource);
                }
            }
        }

        /// <summary>
        /// Removes every button, walking backwards so RemoveAt does not shift indices still to be
        /// visited. Each Ellipsis button met is tagged "DropDown" and kept as the result, so with
        /// several the one at the lowest index is returned; it is removed as well and must be added
        /// back by the caller.
        /// </summary>
        public static EditorButton? ClearAllButtonsAndReturnDropDownButton(this ButtonEdit buttonEdit)
        {
            EditorButton? result = null;
            for (var i = buttonEdit.Properties.Buttons.Count - 1; i >= 0; i--)
            {
                var buttonItem = buttonEdit.Properties.Buttons[i];
                if (buttonItem.Kind == ButtonPredefines.Ellipsis)
                {
                    result = buttonItem;
                    result.Tag = "DropDown";
                }
                buttonEdit.Properties.Buttons.RemoveAt(i);
            }
            return result;
        }

        /// <summary>
        /// Default unless the member has a OneToOneAssociationAttribute. Then an aggregated member
        /// is InfoExtender when it is an info extender or its owner and OneToOneAggregation
        /// otherwise, while a non-aggregated member is OneToOneAssociation.
        /// </summary>
        public static ObjectPropertyEditorMode GetObjectEditorMode(ElrivioMemberInfo memberInfo)
        {
            ObjectPropertyEditorMode result = ObjectPropertyEditorMode.Default;
            if (memberInfo != null && memberInfo.OneToOneAssociationAttribute != null)
            {
                if (memberInfo.IsAggregated)
                {
                    if (memberInfo.IsInfoExtender || memberInfo.IsInfoExtenderOwner)
                    {
                        result = ObjectPropertyEditorMode.InfoExtender;
                    }
                    else
                    {
                        result = ObjectPropertyEditorMode.OneToOneAggregation;
                    }
                }
                else
                {
                    result = ObjectPropertyEditorMode.OneToOneAssociation;
                }
            }

            return result;
        }
    }
}
