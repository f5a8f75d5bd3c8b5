/*
 * Writes each flushed log entry as one row in the table mapped to SystemLog, using a direct insert
 * statement on the default XPO data layer rather than a session. A row is written only when the
 * entry's level is not None and a data layer exists. By default the data layer must also be set to
 * SchemaAlreadyExists, unless the static switch allows writing anyway. The SystemLog class info is
 * looked up once and cached in a static property shared by all instances. Any exception during
 * lookup or insert is swallowed, so logging never throws from here.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Persistent.Impl.Logging;

public class DatabaseLogSink : ILogSink
{
    public const string DEFAULT_CONFIG_KEY = "DatabaseSink";

    /// <summary>
    /// When true, rows are written even if the data layer's AutoCreateOption would let it change
    /// the schema. It is shared by every instance.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool LogToDatabaseEventWhenDataLayerCanChangeSchema { get; set; }

    [DefaultValue(LogLevel.Information)]
    public LogLevel Level { get; }

    public DatabaseLogSink() : this(LogLevel.Information)
    {
    }

    public DatabaseLogSink(LogLevel level)
    {
        Level = level;
    }

    /// <summary>
    /// Starts null. It stays null while no dictionary class matches SystemLog's full name, so the
    /// lookup below is repeated on each flush until one is found.
    /// </summary>
    private static XPClassInfo XPClassInfo { get; set; } = null!;

    public void Flush(IElrivioLog log)
    {
        if (log.Level != LogLevel.None)
        {
            IDataLayer dataLayer = XpoDefault.DataLayer;
            if (dataLayer is not null)
            {
                if (LogToDatabaseEventWhenDataLayerCanChangeSchema || (dataLayer is not null && dataLayer.AutoCreateOption == DevExpress.Xpo.DB.AutoCreateOption.SchemaAlreadyExists))
                {
                    try
                    {
                        XPClassInfo ??= dataLayer.Dictionary.Classes.OfType<XPClassInfo>().FirstOrDefault(x => x.FullName == typeof(SystemLog).FullName);

                        // The entry's offset timestamp is converted to a plain DateTime. Reading
                        // .Value inside the try means a missing result is caught and silently
                        // dropped.
                        DateTime dateOccurred = DateTimeUtils.FromDateTimeOffset(log.DateOccurred).Value;

                        // Each string column is cut to its size, for example 15000 for Message and
                        // 100 for LoggerName. A longer value is shortened instead of making the
                        // insert fail.
                        ElrivioInsertStatement insert = ElrivioInsertStatement.Create(XPClassInfo)
                            .WithProperty(nameof(SystemLog.Message), GetStringValue(log.Message, 15000))
                            .WithProperty(nameof(SystemLog.DateOccurred), dateOccurred)
                            .WithProperty(nameof(SystemLog.LoggerName), GetStringValue(log.LoggerName, 100))
                            .WithProperty(nameof(SystemLog.Level), log.Level)
                            .WithProperty(nameof(SystemLog.HostName), GetStringValue(log.HostName, 255))
                            .WithProperty(nameof(SystemLog.IpAddress), GetStringValue(log.IpAddress, 255))
                            .WithProperty(nameof(SystemLog.ApplicationName), GetStringValue(log.ApplicationName, 255))
                            .WithProperty(nameof(SystemLog.Section), GetStringValue(log.Section, 255));

                        dataLayer.ModifyData(insert);
                    }
                    catch
                    {
                        // In some specific cases, if schema changes are applied when writing to the database (for example, transformations from Session initialization from IXpoSessionFactory),
                        // the SCHEMA-LOCK error occurs, and no exception should occur here (usually it would be a recursion).
                    }
                }
            }
        }
    }

    /// <summary>
    /// The value goes through TrimToEmptyString and is then passed to StringUtils.Truncate with the
    /// column's limit.
    /// </summary>
    private string GetStringValue(string value, int maxSize) => StringUtils.Truncate(value.TrimToEmptyString(), maxSize);
}
