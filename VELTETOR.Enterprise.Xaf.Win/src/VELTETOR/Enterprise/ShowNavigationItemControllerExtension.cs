/*
 * Finds an XAF navigation item by exact id or by id suffix and executes the navigation action on
 * it. OpenNavigationItem walks the top-level items of ShowNavigationItemAction in order and hands
 * each one to a recursive depth-first search; the first match wins, and a miss throws
 * InvalidOperationException.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.Win.UI;

namespace VELTETOR.Enterprise
{
    public static class ShowNavigationItemControllerExtension
    {
        public static void OpenNavigationItem(this ShowNavigationItemController controller, string navigationItemRepresentation, NavigationSearchType navigationSearchType)
        {
            ChoiceActionItem itemById = null;

            // A null or blank representation skips the search and so ends in the exception below.
            if (!string.IsNullOrWhiteSpace(navigationItemRepresentation))
            {
                foreach (ChoiceActionItem parentItem in controller.ShowNavigationItemAction.Items)
                {
                    itemById = FindNavigationItemInternal(parentItem, navigationItemRepresentation, navigationSearchType);
                    if (itemById != null)
                    {
                        break;
                    }
                }
            }

            if (itemById != null)
            {
                // For a stored-filter item the parent navigation item is executed first, and then
                // the filter item itself.
                if (navigationItemRepresentation.StartsWith("|StoredFilter_") && itemById.ParentItem != null)
                {
                    controller.ShowNavigationItemAction.DoExecute(itemById.ParentItem);
                }
                controller.ShowNavigationItemAction.DoExecute(itemById);

                return;
            }

            // The message names the id for NavigationSearchType.Id and the id suffix for any other
            // search type.
            throw new System.InvalidOperationException(
                navigationSearchType == NavigationSearchType.Id ? "Navigation item was not found by Id. NavigationItemId: '" + navigationItemRepresentation + "'" : "Navigation item was not found by Id suffix. NavigationItemIdSuffix: '" + navigationItemRepresentation + "'");
        }

        /// <summary>
        /// Checks the item itself before its children, so a matching parent wins over matching
        /// descendants; with IdSuffix, an id such as "Sales_Invoice_ListView" matches
        /// "Invoice_ListView". A search type other than Id or IdSuffix matches nothing and only
        /// walks the whole subtree.
        /// </summary>
        private static ChoiceActionItem FindNavigationItemInternal(ChoiceActionItem parentItem, string navigationItemRepresentation, NavigationSearchType navigationSearchType)
        {
            switch (navigationSearchType)
            {
                case NavigationSearchType.Id:
                    if (parentItem.Id == navigationItemRepresentation)
                    {
                        return parentItem;
                    }
                    break;
                case NavigationSearchType.IdSuffix:
                    if (parentItem.Id.EndsWith(navigationItemRepresentation))
                    {
                        return parentItem;
                    }
                    break;
            }

            if (parentItem.Items.Count > 0)
            {
                foreach (ChoiceActionItem currentItem in parentItem.Items)
                {
                    ChoiceActionItem item = FindNavigationItemInternal(currentItem, navigationItemRepresentation, navigationSearchType);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }

            return null;
        }
    }
}
