/*
 * Release kind stored as a byte starting at 1. Test is an alias that carries TestRelease's value
 * 2.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ReleaseMode : byte
    {
        [ImageName("Enum_ReleaseMode_ProductionRelease")]
        ProductionRelease = 1,
        [ImageName("Enum_ReleaseMode_TestRelease")]
        TestRelease = 2,
        Test = TestRelease
    }
}
