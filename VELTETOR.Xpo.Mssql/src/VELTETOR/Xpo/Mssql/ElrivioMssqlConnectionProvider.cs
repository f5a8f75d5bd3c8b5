/*
 * Registers an XPO SQL Server provider under its own key and adds a few behaviours to the standard
 * one. RegisterConnectionProvider maps the key to CreateProvider and registers the matching
 * factory. CreateProvider opens a SqlConnection for each store, and the constructor then fills
 * settings from the connection string and raises Created. Each provider keeps its own set of
 * tables that get a NOLOCK hint. It also sends IModelType values as their Key and treats any
 * DbException as a broken connection.
 */
namespace VELTETOR.Xpo.Mssql
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using Microsoft.Data.SqlClient;
    using DevExpress.Xpo.DB;
    using DevExpress.Xpo.DB.Helpers;
    using DevExpress.Xpo.Metadata;
    using VELTETOR.Utils;
    using VELTETOR.Xpo;
    using VELTETOR.Xpo.Db;

    public class ElrivioMssqlConnectionProvider : MSSqlConnectionProvider
    {
        public const string ElrivioMssqlType = "ElrivioMSSqlServer";

	    public static event EventHandler<ProviderCreatedEventArgs> Created;

	    private const string STR_WITHNOLOCK = " WITH(NOLOCK)";

        /// <summary>
        /// Checked with exact, case-sensitive matching because the default comparer is used;
        /// XPObjectType gets the hint from the start.
        /// </summary>
        private HashSet<string> NoLockTableNames { get; } = new HashSet<string> { "XPObjectType" };

        public ElrivioMssqlConnectionProvider(IDbConnection connection, AutoCreateOption autoCreateOption)
            : base(connection, autoCreateOption)
        {
            XpoProviderHelper.FillSqlDataFromConnectionString(this, connection.ConnectionString);

            // Raised last, so handlers get a provider whose connection-string settings are already
            // filled in.
            Created?.Invoke(this, new ProviderCreatedEventArgs(this));
        }

        public void AddNoLockClassInfo(XPClassInfo classInfo)
        {
            // Walks up the base classes and stops at the first non-persistent one; for persistent
            // C : B : A, the tables of C, B and A are all added, and repeats are ignored.
            for (var ci = classInfo; ci != null && ci.IsPersistent; ci = ci.BaseClass)
            {
                this.NoLockTableNames.Add(ci.TableName);
            }
        }

        public override string FormatTable(string schema, string tableName, string tableAlias)
        {
            if (this.NoLockTableNames.Contains(tableName))
                return base.FormatTable(schema, tableName, tableAlias) + STR_WITHNOLOCK;
            return base.FormatTable(schema, tableName, tableAlias);
        }

        protected override object ConvertToDbParameter(object clientValue, TypeCode clientValueTypeCode)
        {
            if (clientValue is IModelType mt)
                return mt.Key;
            return base.ConvertToDbParameter(clientValue, clientValueTypeCode);
        }

        protected override bool IsConnectionBroken(Exception e)
        {
            if (e is DbException)
            {
                // Any DbException, not just a network failure, closes the connection and is
                // reported as broken.
                Connection?.Close();
                return true;
            }

            return base.IsConnectionBroken(e);
        }

        public static bool TryRegisterConnectionProvider(DatabaseProviderType providerType, Action<string, DataStoreCreationFromStringDelegate> dataConnectionHelperRegistration = null)
        {
            // Other provider types return false and register nothing.
            if (providerType != DatabaseProviderType.Mssql)
                return false;

            RegisterConnectionProvider(dataConnectionHelperRegistration);

            return true;
        }


        public static void RegisterConnectionProvider(Action<string, DataStoreCreationFromStringDelegate> dataConnectionHelperRegistration = null)
        {
            DataStoreBase.RegisterDataStoreProvider(ElrivioMssqlType, CreateProvider);
            DataStoreBase.RegisterFactory(new ElrivioMssqlProviderFactory());

            dataConnectionHelperRegistration?.Invoke(ElrivioMssqlType, CreateProvider);
        }

        private static ElrivioMssqlConnectionProvider CreateProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            var connection = new SqlConnection(connectionString);
            // The connection is handed back so it is disposed when the data store disconnects.
            objectsToDisposeOnDisconnect = new IDisposable[] { connection };
            return new ElrivioMssqlConnectionProvider(connection, autoCreateOption);
        }
    }
}
