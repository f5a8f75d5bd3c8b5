/*
 * Carries the connection string, collation, database name and generated SQL to create-database
 * event handlers; setting Handled makes the handler's SQL replace the generated script.
 */
using System.ComponentModel;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data.Mssql.Core
{
	public class CreateDatabaseEventArgs : HandledEventArgs
    {
        public CreateDatabaseEventArgs(ConnectionString connectionString) {
            this.ConnectionString = connectionString;
        }

        #region Properties

        public ConnectionString ConnectionString {get; set;}

        public string Collation {get; set;} = string.Empty;

        public string SQL { get; set; } = string.Empty;

        public string DatabaseName {get; set;} = string.Empty;

        #endregion
    }
}
