/*
 * Byte-backed SNMP version starting at 1, so default(SnmpVersion), which is 0, matches no member.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;
public enum SnmpVersion : byte
{
    [ImageName("Enum_SnmpVersion_V1")]
    V1 = 1,
    [ImageName("Enum_SnmpVersion_V2")]
    V2 = 2
}
