/*
 * Numbering starts at 1, so default(ProxyObjectMode), which is 0, matches no named member.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.ServiceModel.ServiceObjectProxy
{
    public enum ProxyObjectMode
    {
        KeepIntact = 1,
        UpdateOrCreate = 2,
        Link = 3,
        Unlink = 4
    }
}
