/*
 * Holds the serializable permissions for one target type: type-wide create, read, write, delete
 * and navigate states, plus lists of criteria-based object permissions and member permissions.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer
{
    public class SerializablePermissionType
    {
        public string? TargetType { get; set; }

        public List<SerializablePermissionsObject> ObjectPermissions { get; set; }

        public List<SerializableMemberPermissionsObject> MemberPermissions { get; set; }

        public ElrivioPermissionState? CreateState { get; set; }
        public ElrivioPermissionState? ReadState { get; set; }
        public ElrivioPermissionState? WriteState { get; set; }
        public ElrivioPermissionState? DeleteState { get; set; }
        public ElrivioPermissionState? NavigateState { get; set; }

        public SerializablePermissionType()
        {
            ObjectPermissions = new List<SerializablePermissionsObject>();
            MemberPermissions = new List<SerializableMemberPermissionsObject>();
        }
    }
}
