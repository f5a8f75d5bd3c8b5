/*
 * Extension methods that build admin-facing information strings: the database server and catalog
 * names taken from the XAF application's connection string, a localized view-id message and a
 * localized layout-lock state. The server and catalog results are cached in static fields once
 * computed, and both lookups share one static ConnectionStringParser created lazily from the first
 * application whose connection string is not blank. Because this state is static and shared, once
 * a non-empty value is cached, later calls return it whatever application is passed.
 */
using System;

using DevExpress.Xpo;
using DevExpress.Xpo.DB.Helpers;

using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    #region AdminInfoExtension

    public static class AdminInfoExtension
    {
        #region Private fields

        private const string DATASOURCE_CONNECTIONSTRING_PART_NAME = "Data Source";
        private const string SERVER_CONNECTIONSTRING_PART_NAME = "Server";
        private const string INITIAL_CATALOG_CONNECTIONSTRING_PART_NAME = "Initial catalog";
        private const string POSTGRES_CATALOG_CONNECTIONSTRING_PART_NAME = "Database";

        /// <summary>
        /// Empty or whitespace means "not found yet", so the lookup is repeated on every call until
        /// it yields a non-empty value.
        /// </summary>
        private static string databaseServerName;
        private static string databaseInitialCatalog;
        /// <summary>
        /// Created once and then reused for every application; stays null while the connection
        /// string is blank.
        /// </summary>
        private static ConnectionStringParser applicationConnectionStringParser;

        #endregion

        #region Public properties

        /// <summary>
        /// Same localized text that GetViewIdMessage uses as its prefix.
        /// </summary>
        public static string LOCALIZATION_VIEW => LocalizationResource.VELTETOR_ELRIVIO_AdminInfoExtension_GetViewIdMessage_GetViewIdMessage_Message;

        #endregion

        #region Public methods

        public static string GetDatabaseServerName(this DevExpress.ExpressApp.XafApplication application)
        {
            if (String.IsNullOrWhiteSpace(databaseServerName))
            {
                // Starts from empty so the method returns an empty string, not null, when there is
                // no parser or no matching part.
                databaseServerName = String.Empty;
                ConnectionStringParser connectionStringParser = GetApplicationConnectionStringParser(application);
                if (connectionStringParser != null)
                {
                    // "Data Source" is tried before "Server", so if both keys are present the Data
                    // Source value is returned.
                    if (connectionStringParser.PartExists(DATASOURCE_CONNECTIONSTRING_PART_NAME))
                    {
                        databaseServerName = connectionStringParser.GetPartByName(DATASOURCE_CONNECTIONSTRING_PART_NAME);
                    }
                    else if (connectionStringParser.PartExists(SERVER_CONNECTIONSTRING_PART_NAME))
                    {
                        databaseServerName = connectionStringParser.GetPartByName(SERVER_CONNECTIONSTRING_PART_NAME);
                    }
                }
            }
            return databaseServerName;
        }

        public static string GetDatabaseInitialCatalog(this DevExpress.ExpressApp.XafApplication application)
        {
            if (String.IsNullOrWhiteSpace(databaseInitialCatalog))
            {
                databaseInitialCatalog = String.Empty;
                // An in-memory data store has no catalog in its connection string, so a fixed
                // label is returned instead of parsing.
                if (application.ToElrivioXafApplication().UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.InMemoryDataStore)
                {
                    databaseInitialCatalog = "InMemoryDataStore";
                }
                else
                {
                    ConnectionStringParser connectionStringParser = GetApplicationConnectionStringParser(application);
                    if (connectionStringParser != null)
                    {
                        // "Initial catalog" takes precedence; "Database" is only read when the
                        // first key is absent.
                        if (connectionStringParser.PartExists(INITIAL_CATALOG_CONNECTIONSTRING_PART_NAME))
                        {
                            databaseInitialCatalog = connectionStringParser.GetPartByName(INITIAL_CATALOG_CONNECTIONSTRING_PART_NAME);
                        }
                        else if (connectionStringParser.PartExists(POSTGRES_CATALOG_CONNECTIONSTRING_PART_NAME))
                        {
                            databaseInitialCatalog = connectionStringParser.GetPartByName(POSTGRES_CATALOG_CONNECTIONSTRING_PART_NAME);
                        }
                    }
                }
            }
            return databaseInitialCatalog;
        }

        public static string GetViewIdMessage(this DevExpress.ExpressApp.View view)
        {
            GuardView(view);
            // For a view whose Id is "Order_DetailView" this gives "<localized text>:
            // Order_DetailView".
            return string.Format("{0}: {1}", LocalizationResource.VELTETOR_ELRIVIO_AdminInfoExtension_GetViewIdMessage_GetViewIdMessage_Message, view == null ? "?" : view.Id);
        }

        public static string GetLockViewLayoutState(this DevExpress.ExpressApp.View view)
        {
            ElrivioArgumentException.ThrowIfNull(view, nameof(view));
            // Views whose model does not implement IModelLayoutLocking give null rather than an
            // Open or Closed text.
            if (view?.Model is IModelLayoutLocking modelLayoutLocking)
            {
                if (modelLayoutLocking.LockLayout)
                {
                    return LocalizationResource.VELTETOR_ELRIVIO_AdminInfoExtension_GetLockViewLayoutState_Closed;
                }
                return LocalizationResource.VELTETOR_ELRIVIO_AdminInfoExtension_GetLockViewLayoutState_Open;
            }
            return null;
        }

        #endregion
       
        #region Private methods
        
        /// <summary>
        /// Builds the shared parser on first use; if the connection string is blank nothing is
        /// cached, so the next call tries again. The null-application check only runs while no
        /// parser is cached.
        /// </summary>
        private static ConnectionStringParser GetApplicationConnectionStringParser(this DevExpress.ExpressApp.XafApplication application)
        {
            if (applicationConnectionStringParser == null)
            {
                GuardApplication(application);

                if (!String.IsNullOrWhiteSpace(application.ConnectionString))
                {
                    applicationConnectionStringParser = new ConnectionStringParser(application.ConnectionString);
                }                     
            }
            return applicationConnectionStringParser;
        }

        #endregion

        #region Guard methods

        private static void GuardApplication(this DevExpress.ExpressApp.XafApplication application)
        {
            if (application == null)
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_AdminInfoExtension_GuardApplication_ApplicationNullException);
        }

        private static void GuardView(this DevExpress.ExpressApp.View view)
        {
            if (view == null)
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_AdminInfoExtension_GuardView_ViewNullException);
        }

        #endregion
    }

    #endregion
}
