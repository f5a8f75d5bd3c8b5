/*
 * Holds one serializable criteria-based object permission: a criteria string with optional delete,
 * read and write states, all null until assigned.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer
{
    public class SerializablePermissionsObject
    {
        public string? Criteria { get; set; }
        public ElrivioPermissionState? DeleteState { get; set; }
        public ElrivioPermissionState? ReadState { get; set; }
        public ElrivioPermissionState? WriteState { get; set; }
    }
}
