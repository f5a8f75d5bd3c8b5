using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;

/// <summary>
///     <para>Values that specify type of message in log.</para>
/// </summary>
[Serializable]
public enum TypesMessage
{
    /// <summary>
    ///     <para>A info message</para>
    /// </summary>
    Info,
    /// <summary>
    ///     <para>An error message</para>
    /// </summary>
    Error,
    /// <summary>
    ///     <para>A warning message</para>
    /// </summary>
    Warning,
    /// <summary>
    ///     <para>A validated error message</para>
    /// </summary>
    ErrorValidated,
}
