/*
 * Manages database views whose names share a prefix. Subclasses supply the view generators, and
 * this base class prepends the prefix to each view name. The public methods drop every prefixed
 * view, recreate the views, only test their creation SQL, or write that SQL and optional
 * documentation to files. The Obsolete attribute with true turns any reference to this type into a
 * compile error.
 */
using VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace VELTETOR.BOMES.Persistent.Interoperability.DataView
{
    [Obsolete("Toto zatím nemá smysl používat, dokud nebudeme umět generovat databázové pohledy i pro PostgreSQL. " +
        "To se bude možná řešit v projektu PRIS/LANLENO.", true)]
    public abstract class DataViewManager
    {
        protected const string BasePrefix = "BOMES_Views_";

        protected abstract IEnumerable<XPViewGenerator> GetViewGenerators(IElrivioUnitOfWork uow);

        protected DataViewManager(IUnitOfWorkFactory unitOfWorkFactory)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
        }

        protected virtual string ViewPrefix => BasePrefix;

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        /// <summary>
        /// Changes each generator's ViewName in place, so a generator that passes through here
        /// twice gets the prefix twice.
        /// </summary>
        protected IEnumerable<XPViewGenerator> EnsureGenerators(IElrivioUnitOfWork uow, string viewNamePrefix)
        {
            var generators = GetViewGenerators(uow).ToList();
            generators.ForEach(i => i.ViewName = viewNamePrefix + i.ViewName);
            return generators;
        }

        public IEnumerable<XPViewGenerator> GetGenerators(IElrivioUnitOfWork uow)
        {
            return EnsureGenerators(uow, ViewPrefix);
        }

        /// <summary>
        /// All generators share one unit of work, and each generator is disposed as soon as its
        /// callback returns.
        /// </summary>
        protected void ExecuteOnGenerators(Action<IElrivioUnitOfWork, XPViewGenerator> onGeneratorLoaded, string databaseName = null)
        {
            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
            {
                foreach (var xpViewGenerator in GetGenerators(uow))
                using (xpViewGenerator)
                {
                    onGeneratorLoaded(uow, xpViewGenerator);
                }
            }
        }

        /// <summary>
        /// Builds a T-SQL batch that joins one DROP VIEW statement for each view whose name starts
        /// with ViewPrefix. The batch selects the script and then runs it through sp_executesql,
        /// all in a single ExecuteNonQuery call.
        /// </summary>
        public void DropSqlViews()
        {
            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
            {
                var sbSql = new StringBuilder();

                sbSql.Append("DECLARE @sql NVARCHAR(MAX) = N'';");
                sbSql.AppendLine("SELECT @sql = @sql + 'DROP VIEW ' + TABLE_NAME + ';' + CHAR(10) + CHAR(13)");
                sbSql.AppendLine("FROM INFORMATION_SCHEMA.VIEWS");
                sbSql.AppendLine($"WHERE TABLE_NAME LIKE '{ViewPrefix}%';");

                sbSql.AppendLine("SELECT @sql;");

                sbSql.AppendLine("EXEC[dbo].[sp_executesql]");
                sbSql.AppendLine("@sql;");

                uow.Session.ExecuteNonQuery(sbSql.ToString());
            }
        }

        public void ImportSqlViews(string databaseName = null)
        {
            // Dropping first clears every prefixed view, including ones no longer produced by a
            // generator, so the CREATE statements do not meet existing names.
            DropSqlViews();

            ExecuteOnGenerators((uow, xpViewGenerator) =>
            {
                var sql = xpViewGenerator.GetSqlForCreatingDatabaseView(databaseName: databaseName);
                uow.Session.ExecuteNonQuery(sql);
            });
        }

        public void TestSqlViews(string databaseName = null)
        {
            // Generates and tests each view statement without running it on the session.
            ExecuteOnGenerators((uow, xpViewGenerator) =>
            {
                var sql = xpViewGenerator.GetSqlForCreatingDatabaseView(databaseName: databaseName);
                xpViewGenerator.TestCreateViewSql(sql);
            });
        }

        public void ExportSqlViews(string path, string databaseName = null, bool generateDocumentation = false)
        {
            // The documentation is always generated in English.
            string languageCode = "en";
            // A blank path skips directory creation, and the path is passed to the save calls
            // unchanged.
            if(!string.IsNullOrWhiteSpace(path))
                if(!Directory.Exists(path))
                    Directory.CreateDirectory(path);

            ExecuteOnGenerators((uow, xpViewGenerator) =>
            {
                var sql = xpViewGenerator.GetSqlForCreatingDatabaseView(databaseName: databaseName);
                if(generateDocumentation)
                {
                    var documentation = xpViewGenerator.GetDocumentationForView(languageCode);
                    xpViewGenerator.SaveDocumentation(path, documentation);
                }
                // Each statement is tested before its SQL is saved to a file.
                xpViewGenerator.TestCreateViewSql(sql);
                xpViewGenerator.SaveDatabaseViewSql(path, sql);
            });
        }  
    }
}
