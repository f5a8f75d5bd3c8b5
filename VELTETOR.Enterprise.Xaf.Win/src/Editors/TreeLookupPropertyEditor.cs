/*
 * Extends the lookup editor for IHierarchySupported references with a "choose from tree" button,
 * placed before the drop-down when the model member enables it and a tree configuration exists for
 * the member type. SetupCore finds that configuration and the tree's parent property; without them
 * CreateEditorButtons adds no tree button. When the bound member is the owner's own parent
 * property, picking a value is a move: the popup list is filtered to valid parents, drop-down
 * changes ask for confirmation, and the tree button moves through the tree helper. Otherwise the
 * button opens a chooser tree and assigns the single chosen object.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.XtraEditors.Controls;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.TreeView;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Editors.Tree;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
	[PropertyEditor(typeof(IHierarchySupported), true)]
	public class TreeLookupPropertyEditor : ElrivioLookupPropertyEditor
	{
		/// <summary>
		/// Stays null when the model member is not an ITreeModelProperty, which keeps the tree
		/// button from being added.
		/// </summary>
		private readonly ITreeModelProperty _modelProperty;


		private EditorButton SelectFromTreeButton { get; set; }

		private ElrivioMemberInfo _parentMemberInfo;

		private XafTreeTypeConfiguration _treeConfiguration;


		/// <param name="objectType">The object type containing the bound property name.</param>
		/// <param name="model">The Model of the List View Column.</param>
		public TreeLookupPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
		{
			// Editing is switched off through a keyed AllowEdit entry for members with a
			// one-to-one association.
			if (ElrivioMemberInfo?.OneToOneAssociationAttribute != null)
			{
				AllowEdit["1:1 association"] = false;
			}

			if (model.ModelMember is ITreeModelProperty modelProperty)
			{
				_modelProperty = modelProperty;
			}
		}

		protected override void CreateEditorButtons(ElrivioLookupEdit lookupEdit)
		{
			base.CreateEditorButtons(lookupEdit);

			if (DropDownButton != null)
			{
				if (_modelProperty?.ShowTreeChooser == true && _treeConfiguration != null)
				{
					ImageInfo chooseFromTreeImageInfo = ImageLoader.Instance.GetImageInfo("Action_ShowInHierarchy");

					SelectFromTreeButton = new EditorButton(ButtonPredefines.Glyph, LocalizationResource.ChooseFromTree);
					SelectFromTreeButton.ImageOptions.AssignImage(chooseFromTreeImageInfo, 14);
					SelectFromTreeButton.Appearance.Font = new Font(SelectFromTreeButton.Appearance.Font.FontFamily, 10, FontStyle.Underline);
					SelectFromTreeButton.Tag = "SelectFromTreeButton";

					// Inserting at the drop-down's index places the tree button just before it in
					// the button collection.
					int dropDownButtonIndex = lookupEdit.Properties.Buttons.IndexOf(DropDownButton);
					lookupEdit.Properties.Buttons.Insert(dropDownButtonIndex, SelectFromTreeButton);

					// The move handlers are hooked only when this editor edits the parent property
					// of a hierarchical owner, where changing the value moves the current object
					// in its tree.
					if (MemberInfo.Name == _parentMemberInfo.Name && MemberInfo.Owner.Implements<IHierarchySupported>())
					{
						lookupEdit.EditValueChanging += LookupEdit_EditValueChanging;

						lookupEdit.CustomizeLookupForm += LookupEdit_CustomizeLookupForm;
					}
				}
			}
		}

		/// <summary>
		/// Set while the editor assigns a value itself, so EditValueChanging does not prompt for
		/// it.
		/// </summary>
		private bool _valueIsChangingInternally;
		private void LookupEdit_EditValueChanging(object sender, ChangingEventArgs e)
		{
			// A user-driven parent change is cancelled unless the confirmation returns true, so a
			// null or negative answer vetoes it. Values loaded by ReadValue and values set by the
			// tree button skip the prompt.
			if (IsValueReading == false && _valueIsChangingInternally == false && _parentMemberInfo != null && MemberInfo.Name == _parentMemberInfo.Name && MemberInfo.Owner.Implements<IHierarchySupported>())
			{
				if (GetCurrentObject() is IHierarchySupported newParent)
				{
					e.Cancel = ElrivioTreeHelper.AskMoveConfirmationWhenNeeded(XafApplication, newParent.ToEnumerable().ToArray()) != true;
				}
			}
		}

		private void LookupEdit_CustomizeLookupForm(object sender, CustomizeLookupFormEventArgs e)
		{
			if (_parentMemberInfo != null && MemberInfo.Name == _parentMemberInfo.Name && MemberInfo.Owner.Implements<IHierarchySupported>())
			{
				if (e.Form?.ListView != null)
				{
					var newParent = GetCurrentObject() as IHierarchySupported;
					// The criteria go under the "Hierarchy" key of the popup's collection source,
					// so each popup replaces the previous filter under that key instead of adding
					// to it.
					var criteria = ElrivioTreeHelper.CreateMoveCriteria(_parentMemberInfo, e.Form.ListView.ObjectSpace.ToElrivioObjectSpace(), newParent?.ToEnumerable().ToArray() ?? Array.Empty<IHierarchySupported>(), true);
					e.Form.ListView.CollectionSource.Criteria["Hierarchy"] = criteria;
				}
			}
		}

		protected override void UpdateEditorButtonsAvailabilityCore(ElrivioLookupEdit lookupEdit)
		{
			base.UpdateEditorButtonsAvailabilityCore(lookupEdit);

			// The tree button's visibility follows the drop-down button's.
			if (SelectFromTreeButton != null && DropDownButton != null)
			{
				if (_parentMemberInfo != null && _treeConfiguration != null)
				{
					SelectFromTreeButton.Visible = DropDownButton.Visible;
				}
			}
		}

		protected override void ProcessEditorButtonClick(ElrivioLookupEdit lookupEdit, EditorButton button, string buttonTag)
		{
			base.ProcessEditorButtonClick(lookupEdit, button, buttonTag);

			if (button == SelectFromTreeButton)
			{
				// Any open drop-down popup is closed before the tree dialog is shown.
				LookupEdit.PopupForm?.Close();


                HashSet<Guid> newParentIds = [];

                // In the parent-property case the helper performs the move and returns the chosen
                // ids; otherwise the chooser tree is limited by data source criteria built for the
                // current object.
                if (MemberInfo.Name == _parentMemberInfo.Name && MemberInfo.Owner.Implements<IHierarchySupported>())
				{
					var newParent = GetCurrentObject() as IHierarchySupported;

					var moveCriteria = ElrivioTreeHelper.CreateMoveCriteria(_parentMemberInfo, ObjectSpace, newParent?.ToEnumerable().ToArray() ?? Array.Empty<IHierarchySupported>(), false);

                    newParentIds = ElrivioTreeHelper.Move(XafApplication, _treeConfiguration, _parentMemberInfo, newParent, newParent?.ToEnumerable().ToArray() ?? Array.Empty<IHierarchySupported>(), moveCriteria);
                }
				else
				{
					var currentObject = GetCurrentObject() as IElrivioObject;
					var currentObjects = currentObject?.ToEnumerable().ToArray() ?? Array.Empty<IElrivioObject>();

					var dataSourceCriteria = ElrivioTreeHelper.CreateDataSourceCriteria(ElrivioMemberInfo, ((IElrivioSessionProvider)ObjectSpace).ElrivioSession, currentObjects);
					var treeOptions = new TreeMemberOptions(ElrivioMemberInfo, currentObjects);

					var selectedItem = lookupEdit.EditValue as IHierarchySupported;

                    newParentIds = ElrivioTreeHelper.ShowInTree(XafApplication, _treeConfiguration, selectedItem, TreeMode.Choose, dataSourceCriteria, null, null, treeOptions);
				}


				// Only exactly one returned id assigns a value; null, empty or multiple ids leave
				// it unchanged. The finally clears the flag even if the assignment throws.
				if (newParentIds?.Count == 1)
				{
					try
					{
						_valueIsChangingInternally = true;
						
                        // If the id resolves to nothing, or to an object that is not
                        // IHierarchySupported, the value becomes null.
                        lookupEdit.EditValue = ObjectSpace.GetObjectByIdentifier(MemberInfo.MemberType, newParentIds.First()) as IHierarchySupported;
					}
					finally
					{
						_valueIsChangingInternally = false;
					}
				}
			}
		}

		protected override void SetupCore(IElrivioObjectSpace objectSpace, BaseWinApplication application)
		{
			base.SetupCore(objectSpace, application);

			// _parentMemberInfo is looked up only when a configuration exists; otherwise both stay
			// null.
			_treeConfiguration = application.XafTreeConfiguration.FindTypeConfiguration(MemberInfo.MemberType);
			if (_treeConfiguration != null)
			{
				_parentMemberInfo = XpoCache.FindTypeInfo(_treeConfiguration.Type).FindMember(_treeConfiguration.ParentPropertyName, false);
			}
		}
	}
}
