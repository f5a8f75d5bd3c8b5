/*
 * Makes property editors of system objects read-only for users without the system account. Once
 * the detail view's controls exist, every editor of a system object is checked, except when the
 * user is an administrator. For other objects, only the IsSystemObject editor is checked, so
 * ordinary users cannot change it unless its member allows it. Editors whose controls are not
 * created yet get a one-time ControlCreated handler, which is also removed when the logic
 * deactivates.
 */
using System;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// This class controls changing of properties in system objects
    /// </summary>
    public class SystemObjectViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Key in each editor's AllowEdit list, so that this restriction can be told apart from
        /// others.
        /// </summary>
        public const string SYSTEM_OBJECT_EDIT_KEY = "Only SysAdmin can edit system object";

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemObjectViewLogic()
        {
            // Restricts this logic to views of ISystemObject types.
            TargetObjectType = typeof(ISystemObject);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // Only detail views are handled; list views are left unchanged.
            if (IsDetailView(out var detailView))
            {
                DisableSystemObjectPropertyEditors(detailView);
            }
        }
        /// <summary>
        /// Disables EDIT operation for single property and prepares for aggregated property
        /// </summary>
        /// <param name="detailView">Single object DetailView</param>
        private void DisableSystemObjectPropertyEditors(DetailView detailView)
        {
            // Null when the current object is not an ISystemObject, which leads to the else
            // branch.
            var isSysObject = (detailView.CurrentObject as ISystemObject)?.IsSystemObject;

            if (isSysObject == true)
            {
                var isLoggedUserAdmin = ObjectSpace.HasCurrentUserSystemAccount();
                // Administrators skip the loop, so editors of a system object keep whatever
                // AllowEdit state they already had.
                if (!isLoggedUserAdmin)
                {
                    var propertyEditors = detailView.GetItems<PropertyEditor>();
                    foreach (var propertyEditor in propertyEditors)
                    {
                        SetPropertyEditorAccordingToSystemObject(propertyEditor, isLoggedUserAdmin);
                    }
                }
            }
            else
            {
                // Null when the view has no IsSystemObject editor; the call below then does
                // nothing.
                var property = detailView.FindItem(nameof(ISystemObject.IsSystemObject)) as PropertyEditor;
                var isLoggedUserAdmin = ObjectSpace.HasCurrentUserSystemAccount();
                SetPropertyEditorAccordingToSystemObject(property, isLoggedUserAdmin);
            }
        }

        /// <summary>
        /// Handles SYSTEM OBJECT, sets PropertyEditor according to IgnoreSystemObject attribute 
        /// </summary>
        /// <param name="propertyEditor">PropertyEditor of DetailView</param>
        /// <param name="isSystemAdministrator">user can edit if he is system administrator</param>
        private void SetPropertyEditorAccordingToSystemObject(PropertyEditor propertyEditor, bool isSystemAdministrator)
        {
            if (propertyEditor != null)
            {
                // Before the control exists, AllowEdit is set only after creation, through a
                // handler that removes itself after its first run.
                if (propertyEditor.Control == null)
                {
                    EventHandler<EventArgs> controlsCreated = null;
                    controlsCreated = (sender, e) =>
                    {
                        var propEditor = sender as PropertyEditor;

                        HandlePropertyEditorAllowEdit(propEditor, isSystemAdministrator);
                        propEditor.ControlCreated -= controlsCreated;
                    };

                    EventHandler<EventArgs> onDeactivatedHandler = null;
                    // Removes the pending handler if the logic deactivates before the control is
                    // ever created, so that a stale closure is not left on the editor.
                    onDeactivatedHandler = (sender, e) =>
                    {
                        propertyEditor.ControlCreated -= controlsCreated;
                        Deactivated -= onDeactivatedHandler;
                    };

                    propertyEditor.ControlCreated += controlsCreated;
                    Deactivated += onDeactivatedHandler;
                }
                else
                {
                    HandlePropertyEditorAllowEdit(propertyEditor, isSystemAdministrator);
                }
            }
        }

        /// <summary>
        /// Verifies and sets the allow edit option of the property editor
        /// </summary>
        private void HandlePropertyEditorAllowEdit(PropertyEditor propertyEditor, bool isSystemAdministrator)
        {
            // Administrators may always edit. For others, the result stays false unless a member
            // rule below allows editing.
            var isAllowEdit = isSystemAdministrator;
            if (!isSystemAdministrator && propertyEditor.MemberInfo != null)
            {
                // Looks up the member in the XPO type info; if the member or its info is not
                // found, editing stays off for non-admins.
                var memberInfo = XpoCache.FindTypeInfo(propertyEditor.ObjectTypeInfo.Type).FindMember(propertyEditor.MemberInfo.Name, false);
                if (memberInfo != null)
                {
                    if (memberInfo.IsAggregated)
                    {
                        // Aggregated members, which are edited as part of the object, open only
                        // with IgnoreSystemObjectValidation.
                        isAllowEdit = memberInfo.IgnoreSystemObjectValidation;
                    }
                    else
                    {
                        // List editors stay editable for non-aggregated members; for example, a
                        // plain text field is locked unless it is marked
                        // IgnoreSystemObjectValidation.
                        isAllowEdit = propertyEditor is ListPropertyEditor || memberInfo.IgnoreSystemObjectValidation;
                    }
                }
            }

            propertyEditor.AllowEdit[SYSTEM_OBJECT_EDIT_KEY] = isAllowEdit;
        }
    }
}
