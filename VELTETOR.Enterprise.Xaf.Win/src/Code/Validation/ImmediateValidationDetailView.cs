/*
 * Runs immediate validation for a WinForms detail view. The current object and its members flagged
 * for immediate validation are validated in the "Save" context when the controls are created, when
 * the current object changes, when a shown property changes, and when the object space or a nested
 * one commits. ReloadVisiblePropertyEditorsForValidation maps member names to the property editors
 * that show them. The object-change handler uses that map to ignore irrelevant changes, and the
 * RulesValidated handler uses it to find an editor showing a failing rule. When no such editor is
 * visible, it registers a deferred action that scrolls a hidden editor into view and focuses it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win;
using DevExpress.Persistent.Validation;
using DevExpress.XtraLayout;

using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Validation
{
    /// <summary>
    /// Stellt die sofortige Validierung für eine <see cref="DevExpress.ExpressApp.DetailView"/> bereit.
    /// </summary>
    public class ImmediateValidationDetailView : ImmediateValidation
    {      
        /// <summary>
        /// Die <see cref="DevExpress.ExpressApp.DetailView"/> für die das Event-Handling aktiviert oder deaktiviert werden kann.
        /// </summary>
        public DetailView DetailView
        {
            get;
        }

        /// <summary>
        /// Maps a member name to every property editor bound to it, each paired with the owner type
        /// it belongs to, so one name can collect editors of several owner types.
        /// ReloadVisiblePropertyEditorsForValidation rebuilds it, and the object-changed and
        /// rules-validated handlers read it.
        /// </summary>
        private Dictionary<string, List<ImmediatePropertyEditor>> RelevantPropertiesForValidation
        {
            get;
        }


        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ImmediateValidationDetailView"/> Klasse.
        /// </summary>
        /// <param name="detailView">Die <see cref="DevExpress.ExpressApp.DetailView"/> für die die Validierung aktiviert wird.</param>
        public ImmediateValidationDetailView(DetailView detailView) : base(detailView)
        {
            ElrivioArgumentException.ThrowIfNull(detailView, nameof(detailView));
            DetailView = detailView;
            RelevantPropertiesForValidation = [];
            ConstructorCompleted();
        }

        /// <summary>
        /// Prüft, ob eine Validation aktiviert werden soll.
        /// </summary>
        protected override bool CheckIfViewIsForImmediateValidation() {
            // Objects that are neither ElrivioBaseObject nor IBaseSafeDeleting are always validated.
            // Deleted or safely deleted objects never are.
            var ret = true;
            if (DetailView.CurrentObject is ElrivioBaseObject elrivioBaseObject) {
                ret = !elrivioBaseObject.IsDeleted;
            }
            if (ret) {
                if (DetailView.CurrentObject is IBaseSafeDeleting safeDeleting) {
                    ret = !safeDeleting.DateSafelyDeleted.HasValue;
                }
            }
            return ret;
        }

        /// <summary>
        /// HandleOnDeactivatedInternal removes the handlers added here. Nested object spaces are
        /// subscribed separately as they are created, and they unsubscribe themselves on disposal.
        /// Nothing is subscribed when DetailView or ObjectSpace is null.
        /// </summary>
        protected override void HandleOnActivatedEventInternal()
        {
            if (DetailView != null && ObjectSpace != null)
            {
                DetailView.CurrentObjectChanged += DetailView_CurrentObjectChanged;
                ObjectSpace.ElrivioObjectChanged += ElrivioUnitOfWork_ElrivioObjectChanged;
                ObjectSpace.RulesValidated += ElrivioUnitOfWork_Validated;
                ObjectSpace.NestedObjectSpaceCreated += ObjectSpace_NestedObjectSpaceCreated;
                ObjectSpace.Committed += ObjectSpace_Committed;
            }
        }

        private void ObjectSpace_Committed(object sender, System.EventArgs e) {
            Validate("Save");
        }

        /// <summary>
        /// Commits in every nested object space created from this one also trigger a revalidation
        /// of the detail view's objects.
        /// </summary>
        private void ObjectSpace_NestedObjectSpaceCreated(object sender, NestedObjectSpaceArgs e) {
            e.NestedObjectSpace.Committed += NestedObjectSpace_Committed;
            e.NestedObjectSpace.Disposed += NestedObjectSpace_Disposed;
        }

        /// <summary>
        /// The sender is cast to IElrivioNestedObjectSpace, and both handlers added in
        /// ObjectSpace_NestedObjectSpaceCreated are removed, so the disposed nested space no longer
        /// calls into this validator.
        /// </summary>
        private void NestedObjectSpace_Disposed(object sender, System.EventArgs e) {
            var nestedObjectSpace = (IElrivioNestedObjectSpace)sender;
            nestedObjectSpace.Committed -= NestedObjectSpace_Committed;
            nestedObjectSpace.Disposed -= NestedObjectSpace_Disposed;
        }

        private void NestedObjectSpace_Committed(object sender, System.EventArgs e) {
            Validate("Save");
        }

        /// <summary>
        /// Revalidates only when the changed member is shown in the view. Its name must be a key of
        /// RelevantPropertiesForValidation, and at least one of its editors must belong to the
        /// changed object's type or a base type and have a WinForms control. Example: changing City
        /// on an Address whose editor was registered with owner type Address triggers Validate,
        /// while changing a member no editor shows does not.
        /// </summary>
        private void ElrivioUnitOfWork_ElrivioObjectChanged(object sender, ElrivioObjectChangeArgs e)
        {
            // Changes raised while the session is saving objects are ignored, as are changes to
            // deleted persistent objects.
            if (!e.ElrivioSession.Session.IsObjectsSaving) {
                if (e.PersistentObject == null || !e.PersistentObject.IsDeleted) {
                    if (RelevantPropertiesForValidation.TryGetValue(e.MemberInfo.Name, out var editors)) {
                        // When PersistentObject is null, the type is taken from
                        // NonPersistentObject.
                        var objectType = e.PersistentObject?.TypeInfo.Type ?? e.NonPersistentObject.TypeInfo.Type;
                        if (editors.Any(x => (x.OwnerType == objectType || x.OwnerType.IsAssignableFrom(objectType)) && x.PropertyEditor.Control is Control)) {
                            Validate("Save");
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Acts only while this validator is validating and only for the BeforeTransactionCommit
        /// trigger. A null result clears the highlighted errors. Otherwise the result is
        /// highlighted, and if no earlier handler has already shown an error and the outcome is
        /// Error, the failing rules are matched against the registered editors.
        /// </summary>
        private void ElrivioUnitOfWork_Validated(object sender, SessionValidatedArgs e)
        {
            if (IsValidating)
            {
                if (e.Trigger == ValidationRequestTrigger.BeforeTransactionCommit) {
                    if (e.Result != null) {
                        DetailView.HighlightValidationResult(e.Result);
                        if (!e.VisibleRulesHandled && e.Result.ValidationOutcome == ValidationOutcome.Error) {
                            var editorErrorFound = false;
                            var editorErrors = new List<ImmediatePropertyEditor>();
                            // Collects every editor that shows a property used by an error rule,
                            // whose member has an immediate validation rule and whose owner type
                            // can hold the rule's target. As soon as one of them has a visible
                            // control, the user can already see the error, so the search stops.
                            for (var i = 0; i < e.Result.Results.Count; i++) {
                                var item = e.Result.Results[i];
                                if (item.ValidationOutcome == ValidationOutcome.Error) {
                                    var targetType = item.Target.GetType();
                                    var usedProperties = item.Rule.UsedProperties.Where(i => !string.IsNullOrWhiteSpace(i)).ToArray();
                                    for (var j = 0; j < usedProperties.Length; j++) {
                                        var usedProperty = usedProperties[j];
                                        if (RelevantPropertiesForValidation.TryGetValue(usedProperty, out var editors)) {
                                            for (var ii = 0; ii < editors.Count; ii++ ) {
                                                var editor = editors[ii];
                                                if (editor.MemberInfo.HasImmediateValidationRule && editor.OwnerType.IsAssignableFrom(targetType)) {
                                                    editorErrors.Add(editor);
                                                    if (editor.PropertyEditor.Control is Control editorControl) {
                                                        if (editorControl.Visible) {
                                                            editorErrorFound = true;
                                                            // Setting all three counters to their bounds leaves
                                                            // the editor, property and result loops at once.
                                                            ii = editors.Count;
                                                            j = usedProperties.Length;
                                                            i = e.Result.Results.Count;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A visible matching editor marks the args handled. Otherwise the
                            // first collected editor that sits inside a LayoutControl gets a
                            // deferred action, and the rest are skipped by setting i to the list's
                            // end.
                            if (editorErrorFound) {
                                e.VisibleRulesHandled = true;
                            } else {
                                if (!editorErrorFound) {
                                    for (var i = 0; i < editorErrors.Count; i++) {
                                        
                                        var editor = editorErrors[i];
                                        var control = editor.PropertyEditor.Control;
                                        if (control is Control editorControl) {
                                            var found = false;
                                            Control currentControl = editorControl;
                                            while (!found && currentControl.Parent != null) {
                                                currentControl = currentControl.Parent;
                                                if (currentControl is LayoutControl parentLayoutControl) {
                                                    found = true;
                                                    // The action runs later with its own args and does
                                                    // nothing if an action that ran before it already
                                                    // marked the visible rules as handled. Otherwise it
                                                    // brings the editor's layout item into view inside
                                                    // suspended layout and update blocks, sets focus and
                                                    // marks the args handled.
                                                    var action = new ValidatedAction((innerArgs) => {
                                                        if (!innerArgs.VisibleRulesHandled) {                                                        
                                                            parentLayoutControl.SuspendLayout();
                                                            parentLayoutControl.BeginUpdate();
                                                            var item = parentLayoutControl.GetItemByControl(editorControl);
                                                            parentLayoutControl.FocusHelper.PlaceItemIntoView(item);
                                                            currentControl.Focus();
                                                            parentLayoutControl.EndUpdate();
                                                            parentLayoutControl.ResumeLayout();
                                                            innerArgs.VisibleRulesHandled = true;
                                                        }
                                                    }) {
                                                        // The detail-view order slot defined on
                                                        // ImmediateValidation; the list view registers its
                                                        // actions with ListViewValidationIndex instead.
                                                        OrderIndex = ImmediateValidation.DetailViewValidationIndex
                                                    };
                                                    e.RegisterAction(action);
                                                    i = editorErrors.Count;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        DetailView.ClearValidationResult();
                    }
                }
            }
        }

        /// <summary>
        /// Lädt die relevanten Propertyeditors und validiert beim Erstellen der Controls.
        /// </summary>
        protected override void HandleOnControlsCreatedInternal()
        {
            // The editor map is rebuilt before validating, so the RulesValidated handler can match
            // rules to the editors of the newly created controls.
            ReloadVisiblePropertyEditorsForValidation();
            Validate("Save");
        }

        /// <summary>
        /// Deaktiviert das Event-Handling.
        /// </summary>
        protected override void HandleOnDeactivatedInternal()
        {
            // Removes the handlers added in HandleOnActivatedEventInternal; nested object space
            // handlers are removed by their own Disposed handler.
            if (ObjectSpace != null) {
                ObjectSpace.RulesValidated -= ElrivioUnitOfWork_Validated;
                ObjectSpace.ElrivioObjectChanged -= ElrivioUnitOfWork_ElrivioObjectChanged;
                ObjectSpace.NestedObjectSpaceCreated -= ObjectSpace_NestedObjectSpaceCreated;
                ObjectSpace.Committed -= ObjectSpace_Committed;
            }
            if (DetailView != null)
            {
                DetailView.CurrentObjectChanged -= DetailView_CurrentObjectChanged;
            }
        }

        /// <summary>
        /// Validiert das gesamte CurrentObject.
        /// </summary>
        protected override void ValidateInternal(string validationContext) 
        {
            // Nothing is validated when there is no current object or object space, or when
            // GetObjectsToValidate gives an empty list, for example for a deleted current object.
            List<object> objectsToValidate = null;
            if (DetailView.CurrentObject != null && ObjectSpace != null)
            {                
                objectsToValidate = GetObjectsToValidate(DetailView.CurrentObject);
                if (objectsToValidate?.Count > 0)
                {
                    // The args are read again after OnBeforeImmediateValidation, so Cancel,
                    // Targets and ValidationContext set during that call take effect. A blank
                    // context falls back to args.DefaultContext.
                    var args = new ImmediateValidationArgs(ObjectSpace, objectsToValidate, validationContext);
                    OnBeforeImmediateValidation(args);
                    if (!args.Cancel) {
                        ObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects(args.Targets, !string.IsNullOrWhiteSpace(args.ValidationContext) ? args.ValidationContext : args.DefaultContext, false, false, false, ValidationResultType.SimpleMessage);
                    }
                }
            }
        }
        
        private void DetailView_CurrentObjectChanged(object sender, System.EventArgs e)
        {
            Validate("Save");
        }

        /// <summary>
        /// Lädt die Propertyeditors neu, die relevant für die User-Input-Validier sind.
        /// </summary>
        public void ReloadVisiblePropertyEditorsForValidation()
        {
            // Clearing first means a disposed view leaves the map empty and repeated calls do not
            // pile up duplicate entries.
            RelevantPropertiesForValidation.Clear();
            if (!DetailView.IsDisposed)
            {
                foreach (var editor in DetailView.GetItems<DevExpress.ExpressApp.Editors.PropertyEditor>())
                {
                    // Editors without a property name and list property editors are not
                    // registered, and members that the owner's type info cannot find are skipped.
                    if (!string.IsNullOrWhiteSpace(editor.PropertyName) && editor is not ListPropertyEditor) {
                        var xpoTypeInfo = XpoCache.FindTypeInfo(editor.MemberInfo.Owner.Type);
                        var targetElrivioMember = xpoTypeInfo.FindMember(editor.PropertyName, false);
                        if (targetElrivioMember != null) {
                            // For a path member, the key is the last member of the path and the
                            // owner type is the type of the member before it. Example: an editor
                            // for Address.City is stored under City with the Address member's type
                            // as owner, so a change to City on an Address object matches it.
                            if (targetElrivioMember.IsPathMember) {
                                var memberPath = targetElrivioMember.Source.GetPath();
                                var newOwner = memberPath[memberPath.Count - 2];
                                var newMember = memberPath[memberPath.Count - 1];
                                if (!RelevantPropertiesForValidation.TryGetValue(newMember.Name, out var propertyEditorsPerMemeberName)) {
                                    propertyEditorsPerMemeberName = [];
                                    RelevantPropertiesForValidation[newMember.Name] = propertyEditorsPerMemeberName;
                                }
                                propertyEditorsPerMemeberName.Add(new ImmediatePropertyEditor(editor, newOwner.MemberType, targetElrivioMember));
                            } else {
                                // A plain member is stored under its source name, with the source
                                // member's declaring type as owner.
                                if (!RelevantPropertiesForValidation.TryGetValue(targetElrivioMember.Source.Name, out var propertyEditorsPerMemeberName)) {
                                    propertyEditorsPerMemeberName = [];
                                    RelevantPropertiesForValidation[targetElrivioMember.Source.Name] = propertyEditorsPerMemeberName;
                                }
                                propertyEditorsPerMemeberName.Add(new ImmediatePropertyEditor(editor, targetElrivioMember.Source.Owner.Type, targetElrivioMember));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current object plus the non-null, non-deleted values of members marked
        /// IsImmediateValidationSupported. A deleted persistent current object, or one that is not
        /// IElrivioObject, gives an empty list.
        /// </summary>
        private List<object> GetObjectsToValidate(object objectToValidate)
        {
            var ret = new List<object>();
            if (objectToValidate is IElrivioObject elrivioObject)
            {
                var typeInfo = elrivioObject.TypeInfo;
                if (elrivioObject is IXpoPersistentObject)
                {
                    if (((IPersistentObjectBase)elrivioObject).IsDeleted)
                    {
                        return ret;
                    }

                    ret.Add(objectToValidate);
                }
                else
                {
                    ret.Add(objectToValidate);
                }

                // Subobjekte validieren
                var members = new List<ElrivioMemberInfo>(typeInfo.GetMembers().Where(x => x.IsImmediateValidationSupported));
                // Members are followed only one level deep; values found here are not searched for
                // further members.
                foreach (var member in members)
                {
                    var memberObject = member.GetValue(objectToValidate);                
                    if (memberObject != null)
                    {
                        if (memberObject is not IXpoPersistentObject persistentObject || !persistentObject.IsDeleted)
                        {
                            ret.Add(memberObject);
                        }
                    }
                }
            }
            return ret;
        }
    }
}
