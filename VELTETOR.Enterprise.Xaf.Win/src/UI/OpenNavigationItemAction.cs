/*
 * Defines an action that, when run, asks the frame's ShowNavigationItemController to open a
 * navigation item found by a stored representation and search type. Each constructor checks the
 * action id, stores the search settings and only then subscribes the execute handler. The second
 * constructor also requires and keeps a view object type.
 */
using System;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;

using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.UI
{
    public class OpenNavigationItemAction : SimpleAction
    {
        /// <summary>
        /// Passed to OpenNavigationItem together with NavigationItemRepresentation. Both values are
        /// fixed at construction.
        /// </summary>
        private NavigationSearchType NavigationSearchType { get; }

        private string NavigationItemRepresentation { get; }

        private Type viewObjectType;
        public Type ViewObjectType
        {
            get
            {
                return this.viewObjectType;
            }
            set
            {
                this.viewObjectType = value;
            }
        }

        public OpenNavigationItemAction(Controller owner, string actionId, string category, string navigationItemRepresentation, NavigationSearchType navigationSearchType)
            : base(owner, actionId, category)
        {
            if (string.IsNullOrWhiteSpace(actionId))
            {
                throw new ArgumentException("A valid OpenViewAction action identifier is not specified.", nameof(actionId));
            }
            // Ids must end with "Action". For example, "OpenOrdersAction" passes, while
            // "OpenOrders" throws with the localized message built around the rejected id.
            if (!actionId.EndsWith("Action"))
            {
                throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_UI_OpenViewAction_OpenViewAction_InvalidIdentifier, actionId), nameof(actionId));
            }

            this.NavigationSearchType = navigationSearchType;
            this.NavigationItemRepresentation = navigationItemRepresentation;
            // Subscribing last means the handler is attached only after every argument check has
            // passed. A constructor that throws leaves no handler behind.
            this.SetDefaultParameters();
        }

        public OpenNavigationItemAction(Controller owner, Type viewObjectType, string actionId, string category, string navigationItemRepresentation, NavigationSearchType navigationSearchType)
            : base(owner, actionId, category)
        {
            if (string.IsNullOrWhiteSpace(actionId))
            {
                throw new ArgumentException("A valid OpenViewAction action identifier is not specified.", nameof(actionId));
            }
            if (!actionId.EndsWith("Action"))
            {
                throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_UI_OpenViewAction_OpenViewAction_InvalidIdentifier, actionId), nameof(actionId));
            }
            // Only this overload demands a type. The check runs after the id checks, so an invalid
            // id is reported first.
            if (viewObjectType == null)
            {
                throw new ArgumentException("ViewObjectType is set as null !");
            }

            this.NavigationSearchType = navigationSearchType;
            this.NavigationItemRepresentation = navigationItemRepresentation;
            this.viewObjectType = viewObjectType;
            this.SetDefaultParameters();
        }

        private void SetDefaultParameters()
        {
            this.Execute += this.OpenViewAction_Execute;
        }

        private void OpenViewAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The controller is fetched from the owning controller's frame on each execution, not
            // cached. The lookup therefore follows whatever frame is current when the action runs.
            ShowNavigationItemController controller = this.Controller.Frame.GetController<ShowNavigationItemController>();

            controller.OpenNavigationItem(this.NavigationItemRepresentation, this.NavigationSearchType);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Detaches the handler that SetDefaultParameters attached, pairing the subscription
            // made by either constructor.
            this.Execute -= this.OpenViewAction_Execute;
        }
    }
}
