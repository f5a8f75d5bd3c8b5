/*
 * Log levels stored as bytes whose values are cast from Microsoft.Extensions.Logging.LogLevel, so
 * a plain cast converts between the two. For example, Warning is 3 in both.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum SystemLogLevel : byte
    {
        /// <summary>
        /// Trace uses the Debug image, just as Critical uses the Error image, so the icon alone
        /// cannot distinguish those pairs.
        /// </summary>
        [ImageName("Enum_SystemLogLevel_Debug")]
        Trace = (byte)LogLevel.Trace,
        [ImageName("Enum_SystemLogLevel_Debug")]
        Debug = (byte)LogLevel.Debug,
        [ImageName("Enum_SystemLogLevel_Info")]
        Info = (byte)LogLevel.Information,
        [ImageName("Enum_SystemLogLevel_Warning")]
        Warning = (byte)LogLevel.Warning,
        [ImageName("Enum_SystemLogLevel_Error")]
        Error = (byte)LogLevel.Error,
        [ImageName("Enum_SystemLogLevel_Error")]
        Critical = (byte)LogLevel.Critical,
    }
}
