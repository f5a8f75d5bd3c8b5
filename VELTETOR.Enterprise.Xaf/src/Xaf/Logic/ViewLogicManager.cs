/*
 * Selects and creates the view logic objects for each view. On the first request, every module
 * implementing IViewLogicProvider is asked for factory delegates. Each delegate is called once to
 * get a prototype, and the prototypes are frozen into a registry keyed by logic type. For each
 * pair of target type and view type, the prototypes whose ViewType and TargetObjectType fit are
 * cached in an array. Each request filters that array by IsRelevant and calls the factories for
 * fresh instances, and the Raise methods and Dispose forward lifecycle calls to those instances.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Logic.Base;
using VELTETOR.Enterprise.Xaf.Localization;

using VELTETOR.Utils;
using System.Collections.Frozen;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// Cache key pairing the view's object type, which is null when the view has no type info, with
    /// its view type. Two keys are equal when both parts match, and the hash combines the same two
    /// parts.
    /// </summary>
    internal sealed class LogicKey : IEquatable<LogicKey>
    {
        public System.Type TargetType { get; }
        public XafViewType ViewType { get; }

        public LogicKey(ViewHolder viewHolder)
        {
            TargetType = viewHolder.TypeInfo?.Type;
            ViewType = viewHolder.ViewType;
        }
        private bool Equals(LogicKey key)
        {
            return key.ViewType == ViewType && key.TargetType == TargetType;
        }
        public override int GetHashCode()
        {
            return 0 ^ ViewType.GetHashCode() ^ ((TargetType != null) ? TargetType.GetHashCode() : 0);
        }
        public override bool Equals(object obj)
        {
            LogicKey key = obj as LogicKey;
            if (key == null)
            {
                return false;
            }
            return this == obj || Equals(key);
        }
        bool IEquatable<LogicKey>.Equals(LogicKey other)
        {
            return other is not null && other.ViewType == ViewType && other.TargetType == TargetType;
        }

        /// <summary>
        /// ViewType.Any on the logic side fits every key. Otherwise the key's view type must match
        /// exactly, and a key view type other than Detail, List or Dashboard throws.
        /// </summary>
        internal bool IsApplicable(DevExpress.ExpressApp.ViewType viewType)
        {
            if (viewType == DevExpress.ExpressApp.ViewType.Any)
            {
                return true;
            }
            return ViewType switch
            {
                XafViewType.DetailView => viewType == DevExpress.ExpressApp.ViewType.DetailView,
                XafViewType.ListView => viewType == DevExpress.ExpressApp.ViewType.ListView,
                XafViewType.DashboardView => viewType == DevExpress.ExpressApp.ViewType.DashboardView,
                _ => throw VELTETOR.ElrivioNotSupportedException.Create(ViewType),
            };
        }

        /// <summary>
        /// A logic applies when either side has no type, or when the view's type can be assigned to
        /// the logic's target. For example, logic targeting IDocumentLink applies to a view of
        /// DocumentLink if that class implements it.
        /// </summary>
        internal bool IsApplicable(System.Type targetObjectType)
        {
            return targetObjectType == null || TargetType == null || targetObjectType.IsAssignableFrom(TargetType);
        }
    }

    internal static class ViewLogicManager
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<LogicKey, ViewLogicCache[]> _controllersDictionary = new Dictionary<LogicKey, ViewLogicCache[]>(100);
        private static FrozenDictionary<System.Type, ViewLogicCache> _viewLogicControllers;

        public static Dictionary<System.Type, ElrivioViewLogic> GetControllers(GeneralViewController generalController, ViewHolder viewHolder)
        {
            // Double-checked initialization: the registry is built once under _lock, and later
            // calls skip the lock once it is set.
            if (_viewLogicControllers == null)
            {
                lock (_lock)
                {
                    if (_viewLogicControllers == null)
                    {
                        InitializeControllers(generalController.Application);
                    }
                }
            }

            LogicKey key = new LogicKey(viewHolder);
            // The first lookup takes the lock only briefly. Entries are only ever added under the
            // lock and never removed or replaced, so a hit always returns a complete array.
            if (!TryGetCached(key, out ViewLogicCache[]? controllers))
            {
                lock (_lock)
                {
                    if (!_controllersDictionary.TryGetValue(key, out controllers))
                    {
                        // The filter uses only the prototype's ViewType and TargetObjectType, so
                        // the cached array is valid for every view with the same key. Per-view
                        // conditions are left to IsRelevant below.
                        controllers = _viewLogicControllers.Values
                            .Where(x => key.IsApplicable(x.ViewLogic.ViewType) && key.IsApplicable(x.ViewLogic.TargetObjectType))
                            .ToArray();
                        _controllersDictionary[key] = controllers;
                    }
                }
            }

            Dictionary<System.Type, ElrivioViewLogic> theControllers = new Dictionary<System.Type, ElrivioViewLogic>(controllers.Length);
            foreach (ViewLogicCache controller in controllers)
            {
                // IsRelevant is asked of the shared prototype, but each match gets a new instance
                // from its factory, wired to this general controller. Keying by logic type keeps
                // at most one instance of each type per view.
                if (controller.ViewLogic.IsRelevant(viewHolder))
                {
                    ElrivioViewLogic vl = controller.Delegate();
                    vl.GeneralController = generalController;
                    theControllers[controller.ViewLogicType] = vl;
                }
            }

            return theControllers;
        }

        private static bool TryGetCached(LogicKey key, out ViewLogicCache[]? controllers)
        {
            lock (_lock)
            {
                return _controllersDictionary.TryGetValue(key, out controllers);
            }
        }

        private static void InitializeControllers(DevExpress.ExpressApp.XafApplication application)
        {
            ViewLogicCache? viewLogicCache = null;
            Dictionary<System.Type, ViewLogicCache> localViewLogicControllers = new Dictionary<System.Type, ViewLogicCache>(100);

            foreach (IViewLogicProvider module in application.Modules.OfType<IViewLogicProvider>())
            {
                foreach (System.Func<ElrivioViewLogic> viewLogicDelegates in module.GetViewLogicDelegates())
                {
                    // Calling the delegate here creates the prototype used only for filtering and
                    // relevance checks. If two modules register the same logic type, the later
                    // registration replaces the earlier one.
                    viewLogicCache = new ViewLogicCache(viewLogicDelegates(), viewLogicDelegates);
                    localViewLogicControllers[viewLogicCache.ViewLogicType] = viewLogicCache;
                }
            }

            _viewLogicControllers = localViewLogicControllers.ToFrozenDictionary();
        }

        /// <summary>
        /// The Raise methods and Dispose do nothing when given null. Otherwise each calls the
        /// matching hook on every instance, in the order the sequence yields them.
        /// </summary>
        internal static void RaiseOnDeactivated(IEnumerable<ElrivioViewLogic> controllers)
        {
            if (controllers != null)
            {
                foreach (ElrivioViewLogic controller in controllers)
                {
                    controller.ExecuteOnDeactivated();
                }
            }
        }
        internal static void RaiseOnActivated(IEnumerable<ElrivioViewLogic> controllers)
        {
            if (controllers != null)
            {
                foreach (ElrivioViewLogic controller in controllers)
                {
                    controller.ExecuteOnActivated();
                }
            }
        }
        internal static void RaiseOnViewControllersActivated(IEnumerable<ElrivioViewLogic> controllers)
        {
            if (controllers != null)
            {
                foreach (ElrivioViewLogic controller in controllers)
                {
                    controller.ExecuteOnViewControllersActivated();
                }
            }
        }
        public static void RaiseViewControlsCreated(IEnumerable<ElrivioViewLogic> controllers)
        {
            if (controllers != null)
            {
                foreach (ElrivioViewLogic controller in controllers)
                {
                    controller.ExecuteOnViewControlsCreated();
                }
            }
        }
        public static void Dispose(IEnumerable<ElrivioViewLogic> controllers)
        {
            if (controllers != null)
            {
                foreach (ElrivioViewLogic controller in controllers)
                {
                    controller.Dispose();
                }
            }
        }
    }
}
