/*
 * Makes the Select Current Person action of PersonViewController put the signed-in user's person
 * into the lookup it was used from. On activation it subscribes to that action's Execute event,
 * and on deactivation it unsubscribes, keeping the controller in a field between the two. The
 * handler acts only inside a nested frame whose template is a lookup popup. It writes the person
 * through the lookup property editor, or, when the editor has no current object, sets the popup's
 * owner edit directly and closes the popup.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class PersonWinViewLogic : ElrivioWinViewLogic
    {
        /// <summary>
        /// Kept so OnDeactivated detaches from the same controller instance it attached to.
        /// </summary>
        PersonViewController personViewController;
        public PersonWinViewLogic()
        {
            this.TargetObjectType = typeof(IPerson);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            personViewController = Frame.GetController<PersonViewController>();
            if(personViewController != null && personViewController.SelectCurrentPersonAction != null)
            {
                personViewController.SelectCurrentPersonAction.Execute += SelectCurrentPersonAction_Execute;
            }
        }

        void SelectCurrentPersonAction_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
        {
            // A user whose type does not implement IElrivioUserWithPerson, or who has no person,
            // gives null, and the handler then does nothing.
            IPerson person = (SecuritySystem.CurrentUser as IElrivioUserWithPerson)?.Person;
            if (person != null)
            {
                if (Frame is NestedFrame fr && Frame.Template is ILookupPopupFrameTemplate)
                {
                    LookupPropertyEditor editor = fr.ViewItem as LookupPropertyEditor;
                    if (editor?.CurrentObject != null)
                    {
                        // Fetches the person in this view's object space, so the assigned value
                        // belongs to the same space as the edited object. The comparison below is
                        // against that instance.
                        person = ObjectSpace.GetObject<IPerson>(person);
                        if(editor.ControlValue != person)
                        {
                            editor.PropertyValue = person;
                        }
                        // ReadValue refreshes the editor control from the property, even when no
                        // assignment was made.
                        editor.ReadValue();
                    }

                    else if (editor != null)
                    {
                        // Without a current object, the value is set on the popup form's owner
                        // edit instead, and the form is closed to end the lookup.
                        var picker = Frame.Template as ILookupControlTemplate;
                        if (picker != null && picker.ParentForm is LookupEditPopupForm form)
                            {
                            person = ObjectSpace.GetObject<IPerson>(person);
                            if (form.OwnerEdit.EditValue != person)
                            {
                                form.OwnerEdit.EditValue = person; 
                                if (form.OwnerEdit.EditValue == null)
                                    form.OwnerEdit.EditValue = person;
                            }
                            form.Close();
                        }
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (personViewController != null && personViewController.SelectCurrentPersonAction != null)
            {
                personViewController.SelectCurrentPersonAction.Execute -= SelectCurrentPersonAction_Execute;
            }
        }
    }
}
