using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;

/// <summary>
///     <para>Values that specify logging levels.</para>
/// </summary>
[Serializable]
public enum TypeLogLevel
{
    /// <summary>
    ///     <para>Default log level (logger logs all messages types)</para>
    /// </summary>
    FullLog,
    /// <summary>
    ///     <para>Warnning Log level (logger logs all only warnning and error messages types)</para>
    /// </summary>
    WarnningAndErrorLog,
    /// <summary>
    ///     <para>Error log level (logger logs only error)</para>
    /// </summary>
    OnlyErrorLog,
    /// <summary>
    ///     <para>Debug log level (logger logs all messages types and the begin and end of each import)</para>
    /// </summary>
    DEBUG
}
