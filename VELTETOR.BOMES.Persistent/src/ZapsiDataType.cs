using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Byte-backed; stored numbers must stay stable.
/// </summary>
public enum ZapsiDataType : byte
{

    [ImageName("Enum_ZapsiDataType_AnalogFile")]
    AnalogFile = 0,
    [ImageName("Enum_ZapsiDataType_DigitalFile")]
    DigitalFile = 1,
    /// <summary>The name the connectors use for AnalogFile.</summary>
    Analog = AnalogFile,
    /// <summary>The name the connectors use for DigitalFile.</summary>
    Digital = DigitalFile,
}
