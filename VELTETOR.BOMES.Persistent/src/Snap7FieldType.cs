using DevExpress.Persistent.Base;
using System;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Byte-backed; field sizes follow the doc comments, so a read of LWord, ULInt, LInt or LReal takes
/// eight bytes from the start byte.
/// </summary>
public enum Snap7FieldType : byte
{
    #region  BYTES

    /// <summary>
    /// 8 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_Byte")]
    Byte = 0,
    /// <summary>
    /// 16 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_Word")]
    Word = 1,
    /// <summary>
    /// 32 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_DWord")]
    DWord = 2,
    /// <summary>
    /// 64 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_LWord")]
    LWord = 3,

    /// <summary>
    /// 8 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_USInt")]
    USInt = 4,
    /// <summary>
    /// 16 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_UInt")]
    UInt = 5,
    /// <summary>
    /// 32 Bit unsigned integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_UDInt")]
    UDInt = 6,
    /// <summary>
    /// 64 Bit unsigned integer.
    /// </summary>
    [ImageName("Enum_Snap7FieldType_ULInt")]
    ULInt = 7,

    /// <summary>
    /// 8 Bit signed integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_SInt")]
    SInt = 8,
    /// <summary>
    /// 16 Bit integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_Int")]
    Int = 9,
    /// <summary>
    /// 32 Bit integer
    /// </summary>
    [ImageName("Enum_Snap7FieldType_DInt")]
    DInt = 10,
    /// <summary>
    /// 64 Bit integer.
    /// </summary>
    [ImageName("Enum_Snap7FieldType_LInt")]
    LInt = 11,

    /// <summary>
    /// Single floating point number
    /// </summary>
    [ImageName("Enum_Snap7FieldType_Real")]
    Real = 12,
    /// <summary>
    /// Double floating point number
    /// </summary>
    [ImageName("Enum_Snap7FieldType_LReal")]
    LReal = 13,

    #endregion
}
