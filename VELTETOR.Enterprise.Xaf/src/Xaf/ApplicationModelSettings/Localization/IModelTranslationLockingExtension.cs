/*
 * Reads whether a model node's translation is locked, and decides on which model nodes the lock
 * setting is shown.
 */
using System.Security.AccessControl;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Localization
{
    public static class IModelTranslationLockingExtension
    {
        #region Methods

        /// <summary>
        /// Only the exact string "1" means locked; a null node or any other value gives false.
        /// </summary>
        public static bool IsLocked(this IModelTranslationLocking obj)
        {
            return obj?.LockTranslation == "1";
        }

        #endregion

    }
    public class IModelTranslationLockingVisibility : IModelIsVisible
    {
        /// <summary>
        /// Nodes that don't implement IModelTranslationLocking are hidden, and other locking nodes
        /// are shown. The exception is localization groups, which show only when their parent group
        /// has Id Enums and they implement IModelNodeInternal.
        /// </summary>
        public bool IsVisible(IModelNode node, string propertyName)
        {
            if (node is IModelTranslationLocking)
            {
                if (node is IModelLocalizationGroup imlg)
                {
                    if (imlg.Parent is IModelLocalizationGroup parent)
                    {
                        if (parent is IModelNodeInternal internalNode)
                        {
                            if (internalNode.Id == "Enums")
                            {
                                return imlg is IModelNodeInternal;
                            }
                        }
                    }
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
