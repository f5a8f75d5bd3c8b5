#nullable enable
using System.Text;

using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Collects SQL statements and sends them to the session as one batch once the buffer reaches
    /// SqlStatementLimit characters.
    /// </summary>
    public class LongDirectSqlClient
    {
        /// <summary>
        /// Measured in characters, not bytes: 2,000,000 chars.
        /// </summary>
        private const int DEFAULT_SQL_STATEMENT_LIMIT = 2_000_000;

        /// <summary>
        /// Gets or sets the session to use for this client.
        /// </summary>
        public Session? Session { get; set; }

        /// <summary>
        /// Gets or sets the limit in chars that triggers the prior execution of these statements.
        /// </summary>
        protected int SqlStatementLimit { get; set; }

        private StringBuilder? sqlBuffer;

        /// <summary>
        /// Gets all formerly appended SQL statements in a <see cref="StringBuilder"/>
        /// </summary>
        protected StringBuilder SqlBuffer
        {
            get
            {
                if (sqlBuffer == null)
                {
                    sqlBuffer = new StringBuilder();
                }

                return sqlBuffer;
            }
        }

        /// <summary>
        /// Initializes a new Instance of the LongDirectSqlClient class.
        /// The default buffer limit is set to 2MB.
        /// </summary>
        /// <param name="session">The XPO session that is supposed to be used.</param>
        public LongDirectSqlClient(Session session) : this(session, DEFAULT_SQL_STATEMENT_LIMIT) { }

        /// <summary>
        /// Initializes a new Instance of the LongDirectSqlClient class.
        /// </summary>
        /// <param name="session">The XPO session that is supposed to be used.</param>
        /// <param name="sqlStatementLimit">The maximum buffer size.</param>
        public LongDirectSqlClient(Session session, int sqlStatementLimit)
        {
            Session = session;
            SqlStatementLimit = sqlStatementLimit;
        }

        /// <summary>
        /// The limit is checked after appending, so a batch can run past SqlStatementLimit by up to
        /// one statement, and a single statement longer than the limit runs right away on its own.
        /// </summary>
        public void Append(string sql)
        {
            SqlBuffer.AppendLine(sql);
            // With a limit of zero or below, every Append executes at once.
            if (SqlBuffer.Length >= SqlStatementLimit)
            {
                Execute();
            }
        }

        /// <summary>
        /// Drops statements that have not been run yet without executing them.
        /// </summary>
        public void Clear()
        {
            SqlBuffer.Clear();
        }

        /// <summary>
        /// Callers must call this after the last Append, because any remainder under the limit is
        /// only sent here; an empty buffer sends nothing.
        /// </summary>
        public void Execute()
        {
            if (SqlBuffer.Length > 0)
            {
                // Session must have been set by now; the buffer is cleared only after a successful
                // call, so if the statement throws, its text stays buffered and will be sent again
                // on the next Execute.
                Session!.ExecuteNonQuery(SqlBuffer.ToString());
                SqlBuffer.Clear();
            }
        }
    }
}
