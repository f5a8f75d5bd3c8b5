using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Base;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public sealed partial class Tag
    {
    }
}
