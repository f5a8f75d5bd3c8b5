/*
 * Collects import log entries in memory and forwards each one to an ILogger and, when one is
 * given, to a standard output writer. Every Log method first appends a DataImportLog with its
 * severity, then writes the same text to the logger and to Output, so the list and the external
 * sinks receive entries in the same order. IsAnyError and the GetAllMessage methods read back that
 * list and turn entries into text through DataImportLog.ToString. The list is a plain List without
 * locking.
 */
using VELTETOR.Enterprise.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging
{
    public class DataImportLogger
    {
        /// <summary>
        /// True when any entry is Error or ErrorValidated. Warnings and info entries never count,
        /// and null entries are skipped.
        /// </summary>
        public virtual bool IsAnyError => Logs.Any(x => x != null && (x.TypeMessage == TypesMessage.Error || x.TypeMessage == TypesMessage.ErrorValidated));

        public List<DataImportLog> Logs { get; }

        protected ILogger Logger { get; }

        protected IStandardOutput Output { get; }

        /// <summary>
        /// With no logger given, one is obtained from ElrivioLogger for this instance. Output may
        /// stay null, and every write to it is then skipped through the null-conditional calls.
        /// </summary>
        public DataImportLogger(ILogger logger, IStandardOutput output = null)
        {
            Logs = new List<DataImportLog>();
            Logger = logger ?? ElrivioLogger.Get(this);
            Output = output;
        }

        /// <summary>
        /// Info entries keep the default TypeMessage of a new log entry and reach the logger only
        /// at debug level.
        /// </summary>
        public virtual void LogInfo(string info, Guid keyImportBath)
        {
            Logs.Add(new DataImportLog(keyImportBath, info));

            Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, info);

            Output?.WriteDebugLine(info);
        }

        /// <summary>
        /// Overload without a batch key, so the entry keeps the default Guid key and the default
        /// error category.
        /// </summary>
        public void LogError(string message)
        {
            Logs.Add(new DataImportLog(message) { TypeMessage = TypesMessage.Error });

            Logger.LogError(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteErrorLine(message);
        }

        /// <summary>
        /// Records an error tied to a batch. typeErr defaults to Unknown when omitted.
        /// </summary>
        public virtual void LogError(string message, Guid keyImportBath, TypesError typeErr = TypesError.Unknown)
        {
            Logs.Add(new DataImportLog(keyImportBath, message) { TypeMessage = TypesMessage.Error, TypesError = typeErr });

            Logger.LogError(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteErrorLine(message);
        }

        /// <summary>
        /// Same as the previous overload, but it also stores the row type on the entry, which works
        /// here because RowType's setter is internal to this assembly.
        /// </summary>
        public virtual void LogError(string message, Guid keyImportBath, TypesError typeErr, Type rowType)
        {
            Logs.Add(new DataImportLog(keyImportBath, message) { TypeMessage = TypesMessage.Error, TypesError = typeErr, RowType = rowType });

            Logger.LogError(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteErrorLine(message);
        }

        /// <summary>
        /// Warnings are stored with the Warning type but sent to the logger at debug level, and to
        /// Output as warning lines.
        /// </summary>
        public void LogWarning(string message)
        {
            Logs.Add(new DataImportLog(message) { TypeMessage = TypesMessage.Warning });

            Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteWarningLine(message);
        }

        public virtual void LogWarning(string message, Guid keyImportBath, TypesError typeErr = TypesError.Unknown)
        {
            Logs.Add(new DataImportLog(keyImportBath, message) { TypeMessage = TypesMessage.Warning, TypesError = typeErr });

            Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteWarningLine(message);
        }

        /// <summary>
        /// Stores a batch-keyed warning with the given category and logs it at debug level, like
        /// the other warning overloads.
        /// </summary>
        public virtual void LogWarning(string message, Guid keyImportBath, TypesError typeErr, Type rowType)
        {
            Logs.Add(new DataImportLog(keyImportBath, message) { TypeMessage = TypesMessage.Warning, TypesError = typeErr });

            Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteWarningLine(message);
        }

        /// <summary>
        /// Validation errors count toward IsAnyError and GetAllMessageError, yet this overload
        /// sends them to the logger at warning level and to Output as warnings.
        /// </summary>
        public void LogErrorValidated(string message)
        {
            Logs.Add(new DataImportLog(message) { TypeMessage = TypesMessage.ErrorValidated });

            Logger.LogWarning(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteWarningLine(message);
        }

        /// <summary>
        /// Batch-keyed validation error that goes to the logger at error level but to Output as a
        /// warning line.
        /// </summary>
        public virtual void LogErrorValidated(string message, Guid keyImportBath)
        {
            Logs.Add(new DataImportLog(keyImportBath, message) { TypeMessage = TypesMessage.ErrorValidated });

            Logger.LogError(ElrivioLogSections.DATABASE_BUILDER, message);

            Output?.WriteWarningLine(message);
        }

        /// <summary>
        /// Lists Error and ErrorValidated entries in insertion order, one ToString line each, and
        /// stops after take entries. The default int.MaxValue means no limit, and with no errors
        /// the result is an empty string. E.g. take 2 with five errors returns only the first two.
        /// </summary>
        public virtual string GetAllMessageError(int take = int.MaxValue)
        {
            StringBuilder sb = new StringBuilder();
            Logs.Where(a => a.TypeMessage == TypesMessage.Error || a.TypeMessage == TypesMessage.ErrorValidated).Take(take).ForEach(f =>
           {
               sb.AppendLine(f.ToString());
           });
            return sb.ToString();
        }

        /// <summary>
        /// Formats every entry regardless of its type, one line per entry.
        /// </summary>
        public virtual string GetAllMessage()
        {
            StringBuilder sb = new StringBuilder();
            Logs.ForEach(f =>
            {
                sb.AppendLine(f.ToString());
            });
            return sb.ToString();
        }

        /// <summary>
        /// Formats only the entries whose TypeMessage equals the given value exactly.
        /// </summary>
        public virtual string GetAllMessage(TypesMessage typesMessage)
        {
            StringBuilder sb = new StringBuilder();
            Logs.Where(a => a.TypeMessage == typesMessage).ForEach(f =>
            {
                sb.AppendLine(f.ToString());
            });
            return sb.ToString();
        }
    }
}
