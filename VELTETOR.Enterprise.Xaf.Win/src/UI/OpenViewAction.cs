/*
 * Defines an action that opens a view through the application's Elrivio Win extension and keeps
 * the view it gets back. The target is given either as a view id or as an object type plus a
 * detail or list view kind. For the latter, the id is looked up in the application model on the
 * first execution and then kept. ObjectId travels with the id to OpenView, and OpenedView exposes
 * the last view opened.
 */
using System;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.UI
{
    public class OpenViewAction : SimpleAction
    {
        /// <summary>
        /// Nullable because the view-id constructor never assigns it. It is only read when no view
        /// id is known at execution time.
        /// </summary>
        private readonly ViewType? ViewType;

        /// <summary>
        /// Not readonly, because the execute handler fills it in when the type-based constructor
        /// was used.
        /// </summary>
        private string viewId;
        public string ViewId
        {
            get
            {
                return this.viewId;
            }
        }

        private readonly Type viewObjectType;
        public Type ViewObjectType
        {
            get
            {
                return this.viewObjectType;
            }
        }

        /// <summary>
        /// Has a public setter, so callers can point the action at another object before each
        /// execution. It is read only at the moment the view is opened.
        /// </summary>
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Overwritten on every execution with the value returned by OpenView.
        /// </summary>
        private View openedView;
        public View OpenedView
        {
            get
            {
                return this.openedView;
            }
        }

        /// <summary>
        /// Constructor of the OpenViewAction class
        /// </summary>
        /// <param name="owner">The owner of the action</param>
        /// <param name="actionId">The action identifier</param>
        /// <param name="category">Category of the action</param>
        /// <param name="viewId">The View identifier that need to be opened</param>
        public OpenViewAction(Controller owner, string actionId, string category, string viewId)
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

            this.viewId = viewId;
            this.SetDefaultParameters();
        }

        /// <summary>
        /// Constructor of the OpenViewAction class
        /// </summary>
        /// <param name="owner">The owner of the action.</param>
        /// <param name="actionId">The action identifier.</param>
        /// <param name="category">Category of the action.</param>
        /// <param name="viewObjectType">The view object type.</param>
        /// <param name="viewType">The view Type.</param>
        /// <exception cref="System.ArgumentException">
        /// 
        /// A valid OpenViewAction action identifier is not specified.
        /// or
        /// ViewObjectType is set as null !
        /// </exception>
        public OpenViewAction(Controller owner, string actionId, string category, Type viewObjectType, ViewType viewType)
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
            if (viewObjectType == null)
            {
                throw new ArgumentException("ViewObjectType is set as null !");
            }

            this.ViewType = viewType;
            this.viewObjectType = viewObjectType;
            this.SetDefaultParameters();
        }

        private void SetDefaultParameters()
        {
            this.Execute += this.OpenViewAction_Execute;
        }

        private void OpenViewAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The lookup runs only while the id is empty, so the id resolved on the first run is
            // reused on later runs. With the view-id constructor and an empty id, ViewType is
            // null, which reaches the default branch and throws.
            if (string.IsNullOrWhiteSpace(this.ViewId))
            {
                switch (this.ViewType)
                {
                    case DevExpress.ExpressApp.ViewType.DetailView:
                        // Takes the detail view id the application model gives for the object
                        // type. After this assignment, ViewId returns it on every later execution.
                        this.viewId = base.Application.FindDetailViewId(this.ViewObjectType);
                        break;
                    case DevExpress.ExpressApp.ViewType.ListView:
                        this.viewId = base.Application.FindListViewId(this.ViewObjectType);
                        break;
                    default:
                        // Any other view kind, including a null ViewType, is rejected before
                        // OpenView is reached, so OpenedView keeps its previous value.
                        throw new InvalidOperationException("Only ViewType: DetailView and ListView are supported.");
                }
            }

            // The application is first passed through ToElrivioXafWinApplication. Its OpenView
            // then receives the resolved id and the current ObjectId, and the result becomes
            // OpenedView.
            this.openedView = this.Application.ToElrivioXafWinApplication().OpenView(this.ViewId, this.ObjectId);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Removes the handler attached in SetDefaultParameters.
            this.Execute -= this.OpenViewAction_Execute;
        }
    }
}
