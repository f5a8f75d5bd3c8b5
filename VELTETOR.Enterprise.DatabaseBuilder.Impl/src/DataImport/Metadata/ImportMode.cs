using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata;

/// <summary>
///     <para>Values that specify which type of object can be imported.</para>
/// </summary>
[Serializable]
public enum ImportMode
{
    /// <summary>
    /// Value 0.
    /// </summary>
    Default,

    /// <summary>
    ///     <para>Only new objects are imported</para>
    /// </summary>
    Insert,

    /// <summary>
    /// Value 2.
    /// </summary>
    Update
}
