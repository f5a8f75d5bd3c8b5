using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise;

public static class ICommentsSupportedExtension {
    /// <summary>
    /// Registers calculation whether the owner has any comments.
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="predicate">Filter for the owner's comments found in memory.</param>
    /// <param name="property">Property whose update action is set.</param>
    public static void InitializeHasCommentsUpdateFunction<T>(this ICommentsSupported owner, Func<T, bool> predicate, CalculatedProperty property) where T : Comment {
        // The lambda captures owner and predicate, so it recomputes from current session state on
        // every update rather than once.
        property.UpdateAction = () =>
        {
            bool hasComments = owner.ElrivioSession.FindObjectInMemory(predicate) != null;
            // A new object has nothing in the database, so the in-memory result is final for it.
            if (!hasComments && !owner.IsNewObject) {
                // Comments were not in memory. They might have just been added (saved in DB) or deleted (not saved in DB).
                // We are expecting the data saved in DB (fresh), we need to exclude deleted comments.
                // There may also be a case where the entire graph was loaded (nested objects), so I check if changes are not in memory.
                List<int> deletedComments = new List<int>(3);
                // A comment whose owner property still holds this owner as its old value has been
                // moved away and must not be counted.
                foreach (T item in owner.ElrivioSession.FindObjectsInMemory<T>(true)) {
                    // In fact these changes were committed but are still in memory so far.
                    if (!item.IsNewObject && item.IsPropertyChanged(item.GetOwnerPropertyName(), out IPropertyChange val) &&
                        val.OldValue == owner // Owner change (was and now) should not match, so compare old value for equality with owner
                        ) {
                        // Record is deleted and it is going to be saved in DB.
                        deletedComments.Add(item.Id);
                    }
                }
                // A single excluded id gives the simplest database filter.
                if (deletedComments.Count == 1) {
                    hasComments = owner.CommentsQuery(false).Any(x => x.Id != deletedComments[0]);
                } else if (deletedComments.Count <= 2000) {
                    // Up to 2000 ids are sent as a list filter in the query; larger lists are
                    // compared in memory below.
                    hasComments = owner.CommentsQuery(false).Any(x => !deletedComments.Contains(x.Id));
                } else {
                    // Loads every comment id of the owner and filters locally, avoiding an
                    // oversized parameter list.
                    hasComments = owner.CommentsQuery(false).Select(x => x.Id).ToArray().Any(x => !deletedComments.Contains(x));
                }
            }
            return hasComments;
        };
    }
}
