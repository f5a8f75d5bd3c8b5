/*
 * Supplies the dashboard data wizard with one SQL connection, built from the main database
 * connection string and captioned with the localized current-database text. Only PostgreSQL and
 * SQL Server are handled; any other provider throws NotSupportedException. Connections are never
 * saved or looked up by name.
 */
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
public class ElrivioSqlConnectionStorageService : IConnectionStorageService
{
    /// <summary>
    /// With CanSaveConnection false, Contains always false and SaveConnection empty, nothing the
    /// wizard offers to store is kept.
    /// </summary>
    public bool CanSaveConnection => false;

    public ElrivioSqlConnectionStorageService()
    {
    }

    public bool Contains(string connectionName)
    {
        return false;
    }

    public IEnumerable<SqlDataConnection> GetConnections()
    {
        ConnectionString connectionString = AppConfigManager.GetMainDatabaseConnectionString();
        var connections = new List<SqlDataConnection>();
        // For PostgreSQL the server, database, user, password and port are parsed out of the
        // string and set as typed parameters, and this branch returns the list directly.
        if (DatabaseProviderType.PostgreSql == connectionString.DatabaseProvider)
        {
            ConnectionStringParser parser = ConnectionStringParser.Create(connectionString.Value);
            string serverName = parser.GetPart("Server");
            string databaseName = parser.GetPart("Database");
            string userName = parser.GetPart("User Id");
            string password = parser.GetPart("Password");
            string port = parser.GetPart("Port");

#pragma warning disable CA1416 // Validate platform compatibility
            PostgreSqlConnectionParameters cp = new PostgreSqlConnectionParameters(serverName, databaseName, userName, password);
            cp.Port = port;
            SqlDataConnection dbConnection = new SqlDataConnection(LocalizationResource.CurrentDatabase, cp);
            connections.Add(dbConnection);
            return connections;
#pragma warning restore CA1416 // Validate platform compatibility
        }
        else if (DatabaseProviderType.MsSqlServer == connectionString.DatabaseProvider)
        {
            // For SQL Server the string with its XPO provider part removed is passed as a custom
            // string, and the provider key is set to MSSqlServer.
            CustomStringConnectionParameters cp = new CustomStringConnectionParameters(NormalizeConnectionString(connectionString));
#pragma warning disable CA1416 // Validate platform compatibility
            var cpBase = cp as IConnectionPage;
            cpBase?.SetProvider("MSSqlServer");

            SqlDataConnection dbConnection = new SqlDataConnection(LocalizationResource.CurrentDatabase, cp);
            dbConnection.ProviderKey = "MSSqlServer";
#pragma warning restore CA1416 // Validate platform compatibility
            connections.Add(dbConnection);
        }
        else
        {
            throw new NotSupportedException($"Database provider '{connectionString.DatabaseProvider}' is not supported!");
        }

        return connections;
    }

    /// <summary>
    /// For PostgreSQL one exact, case-sensitive substring is replaced:
    /// "XpoProvider=ElrivioPostgres;Server=h;" becomes "XpoProvider=Postgres;Server=h;", and a
    /// string without it is returned unchanged.
    /// </summary>
    public static string NormalizeConnectionString(ConnectionString connectionString)
    {
        if (DatabaseProviderType.MsSqlServer == connectionString.DatabaseProvider)
        {
            return connectionString.ValueWithoutXpoProvider;
        }
        else if (DatabaseProviderType.PostgreSql == connectionString.DatabaseProvider)
        {
            return connectionString.Value.Replace("XpoProvider=ElrivioPostgres;", "XpoProvider=Postgres;");
        }
        else
        {
            throw new NotSupportedException($"Database provider '{connectionString.DatabaseProvider}' is not supported!");
        }
    }


    public void SaveConnection(string connectionName, IDataConnection connection, bool saveCredentials)
    {
    }
}
