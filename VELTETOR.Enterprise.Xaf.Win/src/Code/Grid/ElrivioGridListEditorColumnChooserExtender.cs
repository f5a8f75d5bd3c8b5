/*
 * Extends the XAF grid column chooser. When its model browser is created, the popup is resized to
 * three quarters of the primary screen height. For list views whose class supports tagging, or
 * lookup list views not in client mode, some field nodes are greyed out and cannot be checked.
 * CanUpdateNodes sets the two flags that every node handler reads, so it runs before those
 * handlers are attached. Tree list handlers are removed when the tree list is disposed, and
 * ModelBrowserCreated is unhooked in DisposeCore.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Controls;
using DevExpress.XtraTreeList;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Grid
{
    public class ElrivioGridListEditorColumnChooserExtender : GridListEditorColumnChooserExtender
    {
        private bool _isTagging;
        private bool _isLookupInServerMode;

        public ElrivioGridListEditorColumnChooserExtender(IModelListView listViewModel, WinColumnsListEditor listEditor, ITypeInfo objectTypeInfo, GridView gridView) 
            : base(listViewModel, listEditor, objectTypeInfo, gridView)
        {
            ModelBrowserCreated += ElrivioGridListEditorColumnChooserExtender_ModelBrowserCreated;
        }

        private void ElrivioGridListEditorColumnChooserExtender_ModelBrowserCreated(object sender, ModelBrowserCreatedEventArgs e)
        {
            if (e.ModelBrowser != null && e.ModelBrowser.FieldsTreeList != null)
            {
                // The popup is reached two parents up from the fields tree; its width is kept and
                // only the height changes.
                if (e.ModelBrowser.FieldsTreeList.Parent.Parent is PopupForm popupFrom)
                {
                    var widthOfTheForm = popupFrom.Size.Width;

                    // Falls back to 900 pixels when there is no primary screen; a 1080-pixel-high
                    // screen gives 810.
                    var heightOfTheForm = 900;
                    if (Screen.PrimaryScreen != null)
                    {
                        heightOfTheForm = (int)(Screen.PrimaryScreen?.Bounds.Height * 0.75);
                    }
                    popupFrom.Size = new Size(widthOfTheForm, heightOfTheForm);
                }

                // Handlers are attached only when some node can be disabled, so other views keep
                // the default drawing and checking.
                if (CanUpdateNodes())
                {
                    e.ModelBrowser.FieldsTreeList.CustomDrawNodeCell += FieldsTreeList_CustomDrawNodeCell;
                    e.ModelBrowser.FieldsTreeList.BeforeCheckNode += FieldsTreeList_BeforeCheckNode; ;
                    e.ModelBrowser.FieldsTreeList.CustomDrawNodeCheckBox += FieldsTreeList_CustomDrawNodeCheckBox;
                    e.ModelBrowser.FieldsTreeList.Disposed += FieldsTreeList_Disposed;
                }
            }
        }

        /// <summary>
        /// Removes every handler this class attached, including this one, so the disposed tree list
        /// no longer references the extender.
        /// </summary>
        private void FieldsTreeList_Disposed(object? sender, EventArgs e)
        {
            var fieldsTreeList = (TreeList)sender;
            fieldsTreeList.CustomDrawNodeCell -= FieldsTreeList_CustomDrawNodeCell;
            fieldsTreeList.BeforeCheckNode -= FieldsTreeList_BeforeCheckNode; ;
            fieldsTreeList.CustomDrawNodeCheckBox -= FieldsTreeList_CustomDrawNodeCheckBox;
            fieldsTreeList.Disposed -= FieldsTreeList_Disposed;
        }

        /// <summary>
        /// Draws the checkbox of a disabled member in the disabled state, matching the refusal in
        /// BeforeCheckNode.
        /// </summary>
        private void FieldsTreeList_CustomDrawNodeCheckBox(object sender, DevExpress.XtraTreeList.CustomDrawNodeCheckBoxEventArgs e)
        {
            if (IsNodeDisabled(e.Node))
            {
                e.ObjectArgs.State = ObjectState.Disabled;
            }
        }

        /// <summary>
        /// Setting CanCheck to false stops the user from checking a disabled member.
        /// </summary>
        private void FieldsTreeList_BeforeCheckNode(object sender, DevExpress.XtraTreeList.CheckNodeEventArgs e)
        {
            if (IsNodeDisabled(e.Node))
            {
                e.CanCheck = false;
            }
        }

        /// <summary>
        /// Greys the text of a disabled member, using the system colour under the XP theme and the
        /// current skin's grey text colour otherwise.
        /// </summary>
        private void FieldsTreeList_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            if (IsNodeDisabled(e.Node))
            {
                e.Appearance.ForeColor = UserLookAndFeel.Default.UseWindowsXPTheme ?
                    System.Drawing.SystemColors.GrayText :
                    CommonSkins.GetSkin(UserLookAndFeel.Default).GetSystemColor(System.Drawing.SystemColors.GrayText);
            }
        }

        private bool CanUpdateNodes()
        {
            // Counts as a server-mode lookup when the view id contains "LookupListView" and the
            // data access mode is anything other than Client.
            _isLookupInServerMode = ListViewModel?.Id.Contains("LookupListView") == true && ListViewModel.DataAccessMode != CollectionSourceDataAccessMode.Client;
            // Tagging applies when the view's class implements ITaggingSupported.
            _isTagging = ListViewModel?.ModelClass?.TypeInfo != null && typeof(ITaggingSupported).IsAssignableFrom(ListViewModel.ModelClass.TypeInfo.Type);
            return _isTagging || _isLookupInServerMode;
        }

        /// <summary>
        /// Only nodes that carry an IMemberInfo can be disabled; every other node stays enabled.
        /// </summary>
        private bool IsNodeDisabled (TreeListNode node)
        {
            if(node is ObjectTreeListNode objNode)
            {
                if(objNode.Object is IMemberInfo memberInfo)
                {
                    return IsNodeDisabled(memberInfo);
                }
            }
            return false;
        }

        /// <summary>
        /// For tagged classes the "Tags" member is always disabled. In a server-mode lookup, a
        /// member that is neither persistent nor aliased is disabled, while a persistent one stays
        /// enabled.
        /// </summary>
        private bool IsNodeDisabled(IMemberInfo memberInfo)
        {
            if (_isTagging && "Tags".Equals(memberInfo.Name))
            {
                return true;
            }
            return _isLookupInServerMode && !(memberInfo.IsPersistent || memberInfo.IsAliased);
        }

        /// <summary>
        /// Unhooks from ModelBrowserCreated before base disposal so no later browser creation
        /// reaches this instance.
        /// </summary>
        protected override void DisposeCore()
        {
            ModelBrowserCreated -= ElrivioGridListEditorColumnChooserExtender_ModelBrowserCreated;
            base.DisposeCore();
        }
    }
}
