/*
 * Provides extension methods on XAF views. One pushes validation failures into the view's error
 * messages, two find the master object behind a lookup or nested list view, and the rest read and
 * write metadata kept in the view's tag from ViewTagManager. The nested-view helper walks the
 * collection member's path from the collection source's master object and can map the result into
 * a caller-supplied object space. The metadata get and set methods throw on a null view, while
 * RemoveMetadataValue and HasMetadataValue return false instead.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Returns without doing anything when the view, its error messages or the result is
        /// missing, or when the view is disposed. Existing messages are cleared first, so the view
        /// shows only this result.
        /// </summary>
        public static void HighlightValidationResult(this View view, DevExpress.Persistent.Validation.RuleSetValidationResult validationResult)
        {
            if (view == null || view.IsDisposed || view.ErrorMessages == null || validationResult == null)
            {
                return;
            }

            // Locking makes the clear and all the adds reach listeners as one update; the finally
            // block unlocks even if adding a message throws.
            view.ErrorMessages.LockEvents();
            try
            {
                view.ErrorMessages.Clear();

                // Keyed by rule id so each failing rule contributes once: the first non-aggregate
                // failing item for an id is kept, and later ones are skipped.
                Dictionary<string, DevExpress.Persistent.Validation.RuleSetValidationResultItem> processedItems =
                    new Dictionary<string, DevExpress.Persistent.Validation.RuleSetValidationResultItem>();

                foreach (var resultItem in validationResult.Results)
                {
                    // Outcomes up to and including Valid in the enum order count as passed; only
                    // outcomes ordered after Valid go on.
                    if (resultItem.ValidationOutcome <= DevExpress.Persistent.Validation.ValidationOutcome.Valid)
                    {
                        continue;
                    }
                    if (resultItem.Rule == null)
                    {
                        continue;
                    }
                    if (resultItem.Rule.Id == null)
                    {
                        continue;
                    }
                    if (processedItems.ContainsKey(resultItem.Rule.Id))
                    {
                        continue;
                    }
                    if (resultItem is DevExpress.Persistent.Validation.RuleSetValidationResultItemAggregate)
                    {
                        continue;
                    }
                    processedItems[resultItem.Rule.Id] = resultItem;
                }

                if (processedItems.Count > 0)
                {
                    foreach (DevExpress.Persistent.Validation.RuleSetValidationResultItem resultItem in processedItems.Values)
                    {
                        if (resultItem.Rule == null)
                        {
                            continue;
                        }
                        if (resultItem.Rule.UsedProperties != null)
                        {
                            foreach (string property in resultItem.Rule.UsedProperties.Where(i => !string.IsNullOrWhiteSpace(i)))
                            {
                                if (string.IsNullOrWhiteSpace(property))
                                {
                                    continue;
                                }
                                // One message is added for each non-blank property the rule uses,
                                // so a rule on two properties marks both editors, each with the
                                // image for the rule's result type.
                                DevExpress.ExpressApp.Utils.ImageInfo image = ValidationImageHelper.FindImage(resultItem.Rule.Properties.ResultType);
                                view.ErrorMessages.AddMessage(property, resultItem.Target, resultItem.ErrorMessage, image);
                            }
                        }
                    }
                }
            }
            finally
            {
                view.ErrorMessages.UnlockEvents();
            }
        }

        /// <summary>
        /// Only works when the lookup's object space is owned by a detail view whose current object
        /// derives from ElrivioBaseObject; otherwise it returns null.
        /// </summary>
        public static ElrivioBaseObject FindMasterObjectFromLookupListView(this View view)
        {
            ElrivioBaseObject master = null;
            if (view.ObjectSpace != null)
            {
                if (view.ObjectSpace.Owner is DevExpress.ExpressApp.DetailView detailView)
                {
                    if (detailView.CurrentObject is ElrivioBaseObject part)
                    {
                        master = part;
                    }
                }
            }
            return master;
        }

        /// <summary>
        /// Only a ListView backed by a PropertyCollectionSource yields a master object; any other
        /// view returns null.
        /// </summary>
        public static object FindMasterObjectFromNestedListView(this View view, IElrivioObjectSpace objectSpace = null)
        {
            if (view is ListView listView)
            {
                if (listView.CollectionSource is PropertyCollectionSource collectionSource)
                    return FindMasterObject(collectionSource, objectSpace);
            }
            return null;
        }

        /// <summary>
        /// For a one-member path, the master is MasterObject itself. For longer paths, every member
        /// except the last is read in turn, starting from MasterObject, which gives the object that
        /// owns the collection. For example, for the path Customer.Addresses the loop reads
        /// Customer and returns that object.
        /// </summary>
        public static object FindMasterObject(this PropertyCollectionSource collectionSource, IElrivioObjectSpace objectSpace = null)
        {
            if (collectionSource == null)
                return null;

            object master = null;

            var path = collectionSource.MemberInfo.GetPath();
            if (path != null && path.Count > 1)
            {
                var current = collectionSource.MasterObject;
                for (int i = 0; i < path.Count - 1; i++)
                {
                    if (current == null)
                    {
                        // A null along the path ends the walk by pushing i past the loop bound, so
                        // the master becomes null.
                        i = path.Count;
                    }
                    else
                    {
                        current = path[i].GetValue(current);
                    }
                }
                master = current;
            }
            else
            {
                master = collectionSource.MasterObject;
            }

            // The result, which may be null, is passed through the given object space's GetObject.
            if (objectSpace != null)
                master = objectSpace.GetObject(master);

            return master;
        }

        public static IViewTag GetViewTag(this View view)
        {
            return ViewTagManager.GetTag(view);
        }

        public static void SetMetadataValue(this View view, string key, object value = null)
        {
            ElrivioArgumentException.ThrowIfNull(view, nameof(view));
            GetViewTag(view).SetMetadataValue(key, value);
        }

        public static T GetMetadataValue<T>(this View view, string key, T defaultValue = default, bool addDefaultValueIfNotFound = false)
        {
            ElrivioArgumentException.ThrowIfNull(view, nameof(view));

            return GetViewTag(view).GetMetadataValue<T>(key, defaultValue, addDefaultValueIfNotFound);
        }

        public static bool TryGetMetadataValue<T>(this View view, string key, out T value)
        {
            ElrivioArgumentException.ThrowIfNull(view, nameof(view));

            return GetViewTag(view).TryGetMetadataValue(key, out value);
        }

        public static bool RemoveMetadataValue(this View view, string key)
        {
            if (view == null)
            {
                return false;
            }
            // Returns false when the view has no tag or the tag reports that nothing was removed.
            return GetViewTag(view)?.RemoveMetadataValue(key) ?? false;

        }

        public static bool HasMetadataValue(this View view, string key)
        {
            if (view == null)
            {
                return false;
            }
            return GetViewTag(view)?.HasMetadataValue(key) ?? false;
        }
    }
}
