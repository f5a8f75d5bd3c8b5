/*
 * Holds a serializable navigation permission: an item path and an optional navigate state, both
 * null until assigned.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer
{
    public class SerializableNavigationPermission
    {
        public SerializableNavigationPermission() 
        {
        }


        public string? ItemPath { get; set; }

        public ElrivioPermissionState? NavigateState { get; set; }
    }
}
