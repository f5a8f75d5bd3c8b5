using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Extensions for persistent objects.
    /// </summary>
    public static class PersistentObjectBaseExtension
    {
        /// <summary>
        /// True for a missing object and for one deleted in its unit of work.
        /// </summary>
        public static bool IsNullOrDeleted(this IPersistentObjectBase obj)
        {
            return obj == null || obj.IsDeleted;
        }
    }
}
