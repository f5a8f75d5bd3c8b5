// Stands in for DevExpress.Utils.IBatchUpdateable and BatchUpdateHelper (grouping changes of an object into one
// update), written from this project's callers.
namespace DevExpress.Utils
{
    /// <summary>Counts nested BeginUpdate/EndUpdate calls: an update is locked while the count is above zero.</summary>
    public class BatchUpdateHelper
    {
        private int lockCount;

        public bool IsUpdateLocked => lockCount > 0;

        public void BeginUpdate() => lockCount++;

        /// <summary>Ends one level; true when this ended the outermost update.</summary>
        public bool EndUpdate()
        {
            if (lockCount > 0)
            {
                lockCount--;
            }

            return lockCount == 0;
        }

        public void CancelUpdate() => EndUpdate();
    }

    public interface IBatchUpdateable
    {
        BatchUpdateHelper BatchUpdateHelper { get; }

        bool IsUpdateLocked { get; }

        void BeginUpdate();

        void EndUpdate();

        void CancelUpdate();
    }
}
