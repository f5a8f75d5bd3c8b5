/*
 * Holds a serializable permission entry for a set of members: optional read and write states, plus
 * member and criteria text that start empty rather than null.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer
{
    public class SerializableMemberPermissionsObject
    {
        public ElrivioPermissionState? ReadState { get; set; }
        public ElrivioPermissionState? WriteState { get; set; }
        public string Members { get; set; }
        public string Criteria { get; set; }

        public SerializableMemberPermissionsObject() 
        {
            Members = string.Empty;
            Criteria = string.Empty;
        }
    }
}
