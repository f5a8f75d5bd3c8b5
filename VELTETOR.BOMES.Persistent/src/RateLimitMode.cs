/*
 * Byte-backed rate-limit mode: Value (0) or Push (1).
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RateLimitMode : byte
{
    [ImageName("Enum_RateLimitMode_Value")]
    Value = 0,
    [ImageName("Enum_RateLimitMode_Push")]
    Push = 1,
}
