// Stands in for DevExpress.Xpo.DB.Exceptions (data store exceptions of DevExpress XPO), written from this project's callers.
using System;

namespace DevExpress.Xpo.DB.Exceptions
{
    /// <summary>A record was changed by someone else since it was read (or a statement changed another number of rows).</summary>
    public class LockingException : Exception
    {
        public LockingException() : base("Cannot persist the object. It was modified or deleted (purged) by another application.") { }

        public LockingException(string message) : base(message) { }
    }

    /// <summary>A statement broke a key or index rule of the store.</summary>
    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string sql, string message) : this(sql, message, null) { }

        public ConstraintViolationException(string sql, string message, Exception innerException) : base(message, innerException)
        {
            Sql = sql;
        }

        public string Sql { get; }
    }

    /// <summary>Executing SQL failed in the database.</summary>
    public class SqlExecutionErrorException : Exception
    {
        public SqlExecutionErrorException(string sql, string parameters, Exception innerException)
            : base($"Executing the SQL statement failed: {innerException?.Message}\n{sql}", innerException)
        {
            Sql = sql;
            Parameters = parameters;
        }

        public string Sql { get; }
        public string Parameters { get; }
    }

    /// <summary>No provider is registered for the XpoProvider a connection string names.</summary>
    public class CannotFindAppropriateConnectionProviderException : Exception
    {
        public CannotFindAppropriateConnectionProviderException(string connectionString)
            : base("No connection provider is registered for the connection string (XpoProvider): " + connectionString)
        {
        }
    }
}
