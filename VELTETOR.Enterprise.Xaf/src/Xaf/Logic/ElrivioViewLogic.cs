/*
 * Base for per-view UI logic whose Frame, View and ObjectSpace all come from an assigned
 * GeneralViewController, so members that read them fail before GeneralController is set. Assigning
 * the controller builds a fresh ViewHolder for the current view and hooks the controller's
 * frame-assigned and disposed events; disposal of the controller unhooks them and disposes this
 * logic. The internal Execute methods subscribe to view, object space and frame events on
 * activation and remove the same handlers on deactivation. Each of those events ends in
 * UpdateActionAvailability with a value naming its source. Derived classes override the protected
 * hooks rather than the Execute methods.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// <para>Base class for UI logic attached to a view.</para>
    /// <para>
    /// The logic is triggered at the corresponding point in the lifecycle of the view
    /// through the assigned general view controller.
    /// </para>
    /// </summary>
    public abstract class ElrivioViewLogic : IDisposable
    {
        /// <summary>
        /// Raised from ExecuteOnDeactivated after the event handlers are removed and before
        /// OnDeactivated runs.
        /// </summary>
        public event EventHandler<EventArgs> Deactivated;

        public bool IsDisposed
        {
            get;
            private set;
        }
        /// <summary>
        /// Read by IsRelevant: Root matches only root views, Nested matches only non-root views,
        /// and any other value matches both.
        /// </summary>
        public Nesting TargetViewNesting { get; protected set; }
        public ViewType ViewType { get; protected set; }
        public Type TargetObjectType { get; protected set; }
        public Frame Frame
        {
            get { return GeneralController.Frame; }
        }
        public View View
        {
            get { return GeneralController.View; }
        }
        public IElrivioObjectSpace ObjectSpace
        {
            get { return GeneralController.ObjectSpace; }
        }
        public XafApplication Application => GeneralController.Application;
        /// <summary>
        /// Null before a controller is assigned and after disposal; IsListView, GetSelectedObjects
        /// and GetCurrentObject check for that and return false, an empty sequence or null.
        /// </summary>
        protected ViewHolder ViewHolder => ViewHolderInternal;
        private ViewHolder ViewHolderInternal { get; set; }
        /// <summary>
        /// Resolved from the current application on every read.
        /// </summary>
        public IUnitOfWorkFactory UnitOfWorkFactory => Application.ToElrivioXafApplication().UnitOfWorkFactory;
        private GeneralViewController generalController;
        public GeneralViewController GeneralController
        {
            get
            {
                return generalController;
            }
            set
            {
                // Every assignment reruns OnViewControllerAssigned, which replaces the ViewHolder
                // and subscribes to the new controller's events.
                generalController = value;
                OnViewControllerAssigned();
            }
        }
        public ElrivioViewLogic()
        {
        }

        protected virtual void OnViewControllerAssigned()
        {
            // The previous holder is disposed first, so reassigning the controller does not leave
            // the old holder alive.
            DisposeViewHolder();
            ViewHolderInternal = CreateViewHolder(View);

            GeneralController.FrameAssigned += GeneralController_FrameAssigned;
            GeneralController.Disposed += GeneralController_Disposed;
        }

        public virtual bool IsRelevant(ViewHolder viewHolder)
        {
            // A missing holder, or a holder without a view, is never relevant, whatever the
            // nesting.
            if (viewHolder == null || viewHolder.View == null)
            {
                return false;
            }
            switch (TargetViewNesting)
            {
                case Nesting.Root:
                    return viewHolder.View.IsRoot;
                case Nesting.Nested:
                    return !viewHolder.View.IsRoot;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Removes both controller handlers through the sender before disposing this logic.
        /// </summary>
        private void GeneralController_Disposed(object sender, EventArgs e)
        {
            (sender as GeneralViewController).FrameAssigned -= GeneralController_FrameAssigned;
            (sender as GeneralViewController).Disposed -= GeneralController_Disposed;
            Dispose();
        }

        private void GeneralController_FrameAssigned(object sender, EventArgs e)
        {
            OnFrameAssigned();
        }

        public T GetViewLogic<T>() where T : ElrivioViewLogic
        {
            // Delegates to the controller's FindViewLogic, so it needs GeneralController to be
            // set.
            return GeneralController.FindViewLogic<T>();
        }

        /// <summary>
        /// Overridable so a subclass can supply its own holder; called with the current View each
        /// time a controller is assigned.
        /// </summary>
        protected virtual ViewHolder CreateViewHolder(View view)
        {
            return new ViewHolder(view);
        }

        protected virtual void OnFrameAssigned()
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void ExecuteOnActivated()
        {
            // A view is tested as a detail view first, so only one of the two view events is
            // hooked; ExecuteOnDeactivated repeats the same test to remove that handler.
            if (IsDetailView(out DetailView dv))
            {
                dv.CurrentObjectChanged += DetailView_CurrentObjectChanged;
            }
            else if (IsListView(out ListView lv))
            {
                lv.SelectionChanged += ListView_SelectionChanged;
            }
            // ObjectSpace and Frame may be null here, so each subscription is guarded; the same
            // guards on deactivation keep subscribe and unsubscribe in step.
            if (ObjectSpace != null)
            {
                ObjectSpace.Committed += ObjectSpace_Committed;
            }
            if (Frame != null)
            {
                Frame.ViewChanged += Frame_ViewChanged;
            }

            // The hook runs after the subscriptions, so overrides start with availability updates
            // already wired up.
            OnActivated();
        }

        protected virtual void OnActivated()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void ExecuteOnDeactivated()
        {
            if (IsDetailView(out DetailView dv))
            {
                dv.CurrentObjectChanged -= DetailView_CurrentObjectChanged;
            }
            else if (IsListView(out ListView lv))
            {
                lv.SelectionChanged -= ListView_SelectionChanged;
            }
            if (ObjectSpace != null)
            {
                ObjectSpace.Committed -= ObjectSpace_Committed;
            }
            if (Frame != null)
            {
                Frame.ViewChanged -= Frame_ViewChanged;
            }

            Deactivated?.Invoke(sender: this, e: new EventArgs());
            OnDeactivated();
        }

        protected virtual void OnDeactivated()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void ExecuteOnViewControllersActivated()
        {
            OnViewControllersActivated();
        }

        protected virtual void OnViewControllersActivated()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void ExecuteOnViewControlsCreated()
        {
            // Availability is refreshed with the controls-created invoker value before the
            // override runs.
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.ControllerControlsCreated);
            OnViewControlsCreated();
        }

        protected virtual void OnViewControlsCreated()
        {
        }

        public void Dispose()
        {
            // The IsDisposed check lets DisposeCore run only once, even across repeated calls that
            // include the one from the controller's Disposed event.
            if (!IsDisposed)
            {
                DisposeCore();
                IsDisposed = true;
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void DisposeViewHolder()
        {
            if (ViewHolderInternal != null)
            {
                ViewHolderInternal.Dispose();
                ViewHolderInternal = null;
            }
        }
        /// <summary>
        /// Overrides should call this base method so that the ViewHolder is released.
        /// </summary>
        protected virtual void DisposeCore()
        {
            DisposeViewHolder();
        }
        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.ObjectSpaceCommited);
        }

        private void DetailView_CurrentObjectChanged(object sender, EventArgs e)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.DetailViewCurrentObjectChanged);
        }

        private void ListView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.ListViewSelectionChanged);
        }

        private void Frame_ViewChanged(object sender, ViewChangedEventArgs e)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.FrameViewChanged);
        }

        public bool IsListView()
        {
            return ViewHolder?.IsListView() ?? false;
        }

        public bool IsListView(out ListView listView)
        {
            if (ViewHolder == null)
            {
                listView = null;
                return false;
            }
            return ViewHolder.IsListView(out listView);
        }

        public bool IsDetailView()
        {
            return ViewHolder.IsDetailView();
        }

        public bool IsDetailView(out DetailView detailView)
        {
            return ViewHolder.IsDetailView(out detailView);
        }

        public IEnumerable<T> GetSelectedObjects<T>()
        {
            return GetSelectedObjects<T>(ObjectSpace);
        }

        public IEnumerable<T> GetSelectedObjects<T>(IObjectSpace objectSpace)
        {
            if (ViewHolder == null)
            {
                return Enumerable.Empty<T>();
            }
            return ViewHolder.GetSelectedObjects<T>(objectSpace);
        }

        public object GetCurrentObject()
        {
            return GetCurrentObject(ObjectSpace);
        }

        public object GetCurrentObject(IObjectSpace objectSpace)
        {
            if (ViewHolder == null)
            {
                return null;
            }
            return ViewHolder.GetCurrentObject(objectSpace);
        }

        public T GetCurrentObject<T>() where T : class 
        {
            return GetCurrentObject<T>(ObjectSpace);
        }

        public T GetCurrentObject<T>(IObjectSpace objectSpace) where T : class 
        {
            // A direct cast: a current object of another type throws InvalidCastException, while a
            // null object or a missing holder yields null.
            return (T)GetCurrentObject(objectSpace);
        }

        /// <summary>
        /// Empty by default; the event handlers above and ExecuteOnViewControlsCreated all call it,
        /// so an override receives one call per triggering event.
        /// </summary>
        protected virtual void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
        }
    }
}
