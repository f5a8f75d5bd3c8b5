/*
 * Tracks XAF navigation items, storing each key only once, and sorts the views they open into
 * visible and hidden id sets at the moment each item is added. Each add wraps an action item or
 * model node in an ElrivioNavigationItem, whose constructor derives the key and the
 * default-category flag that AddCore then uses. IsVisible is evaluated live, so
 * GetVisibleNavigationItems can differ from the id sets if item states change after adding.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Code.Navigation {
    public class CachedBaseReport {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Type DataType { get; set; }
        /// <summary>
        /// Loads the report through the given session by its stored Id alone; the cached name and
        /// type play no part in the lookup.
        /// </summary>
        public BaseReport GetReport(IElrivioSession session) {
            return session.GetObjectByIdentifier<BaseReport>(this.Id);
        }
    }
    public class ElrivioNavigationItem {
        public ChoiceActionItem ChoiceActionItem { get; }
        public IModelNavigationItem Model { get; }
        /// <summary>
        /// Items under the default category are never visible, and an item built without a
        /// ChoiceActionItem is never visible either.
        /// </summary>
        public bool IsVisible => Model != null && ChoiceActionItem != null && Model.Visible && Model.View != null &&
            ChoiceActionItem.Active && ChoiceActionItem.Enabled && !this.InDefaultcategory;
        public string ItemPath { get; }
        public string InMemoryKey { get; }
        public bool InDefaultcategory { get; }
        public ElrivioNavigationItem(ChoiceActionItem actionItem, IModelNavigationItem model) : this(model) {
            ChoiceActionItem = actionItem;
        }
        public ElrivioNavigationItem(IModelNavigationItem model) {
            Model = model;
            // Only path-aware models get a stable key; any other model, including null, gets a
            // fresh Guid, so such items are never treated as duplicates.
            if (model is IModelNavigationItemPath xx) {
                ItemPath = xx.ItemPath;
                this.InMemoryKey = ItemPath;
                InDefaultcategory = ItemPath?.StartsWith("Application/NavigationItems/Items/Default/Items") ?? false;
            }
            else { 
                InMemoryKey = Guid.NewGuid().ToString(); 
            }
        }
    }
    public class NavigationShapshot {
        public Dictionary<string, ElrivioNavigationItem> NavigationItems { get; } = new Dictionary<string, ElrivioNavigationItem>(20);
        public HashSet<string> VisibleViewIds { get; } = new HashSet<string>(20);
        public HashSet<string> HiddenViewIds { get; } = new HashSet<string>(20);
        public IEnumerable<ElrivioNavigationItem> GetVisibleNavigationItems() {
            foreach (var item in NavigationItems.Values.Where(x => x.IsVisible)) {
                yield return item;
            }
        }
        internal void AddIfNotExist(ChoiceActionItem item) {
            AddCore(new ElrivioNavigationItem(item, item.Model as IModelNavigationItem));
        }
        internal void AddIfNotExist(IModelNavigationItem model) {
            AddCore(new ElrivioNavigationItem(model));
        }
        private void AddCore(ElrivioNavigationItem item) {
            // TryAdd keeps the first item for a key, and a rejected duplicate leaves the view id
            // sets untouched.
            if (NavigationItems.TryAdd(item.InMemoryKey, item)) {
                if (item.Model?.View != null && !item.InDefaultcategory) {
                    if (item.IsVisible) {
                        VisibleViewIds.Add(item.Model.View.Id);
                    }
                    else {
                        HiddenViewIds.Add(item.Model.View.Id);
                    }
                }
            }
        }
    }
}
