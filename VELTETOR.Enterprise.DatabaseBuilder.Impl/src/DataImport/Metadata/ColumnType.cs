using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata;

/// <summary>
///     <para>Values that specify data cell types in import file</para>
/// </summary>
public enum ColumnType
{
    /// <summary>
    ///     <para>An unknown data type</para>
    /// </summary>
    Undefined,
    /// <summary>
    ///     <para>A collection data type</para>
    /// </summary>
    XPCollection,
    /// <summary>
    ///     <para>A XPO object reference</para>
    /// </summary>
    XPReference,
    /// <summary>
    ///     <para>An enum type</para>
    /// </summary>
    Enum,
    /// <summary>
    ///     <para>A type object</para>
    /// </summary>
    Type,
    /// <summary>
    ///     <para>A byte array data type</para>
    /// </summary>
    ByteArray,
    /// <summary>
    ///     <para>A span of time </para>
    /// </summary>
    TimeSpan,
    /// <summary>
    ///     <para>Documents type</para>
    /// </summary>
    Documents,
    /// <summary>
    ///     <para>BusinessModelType type. Just for .NET CellType (not for XPoJsonObject which wraps BusinessModelType)!</para>
    /// </summary>
    BusinessModelType,
    /// <summary>
    ///     <para>A XpoJsonObject data type</para>
    /// </summary>
    XpoJsonObject,
    /// <summary>
    ///     <para>JSON data custom property</para>
    /// </summary>
    JsonCustomProperty,
    /// <summary>
    ///     <para>DateTime type</para>
    /// </summary>
    DateTime,
    /// <summary>
    ///     <para>string type</para>
    /// </summary>
    String
}
