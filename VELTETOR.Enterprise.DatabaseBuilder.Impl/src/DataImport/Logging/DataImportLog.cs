/*
 * One entry of the import log, holding a message with its batch key, severity, error category and
 * optional row type. The creation time is stamped in UTC when the entry is constructed. Code
 * outside this assembly can only read RowType.
 */
using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging
{
    public class DataImportLog
    {
        public DataImportLog()
        {

        }

        public DataImportLog(string info)
        {
            Message = info;
        }

        public DataImportLog(Guid keyImportBath, string info)
        {
            KeyImportBath = keyImportBath;
            Message = info;
        }

        public Guid KeyImportBath { get; set; }
        public DateTime Created { get; set; } = DateTime.UtcNow;
        public string Message { get; set; }
        public TypesMessage TypeMessage { get; set; }
        public TypesError TypesError { get; set; }

        public Type RowType { get;  internal set; }

        public override string ToString()
        {
            // Message must not be null here. Newlines become double tabs so each entry prints on
            // one line, e.g. "(1a2b3c4d):(Error) 9:05:07  text ".
            var message = Message.Replace("\n", "\t\t");
            return string.Format("({0}):({3}) {1:H:mm:ss}  {2} ", KeyImportBath.ToString().Substring(0, 8), Created, message, TypeMessage);
        }
    }
}
