using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Data;
using VELTETOR.Utils.Configuration;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils.Security;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Exceptions;
using Microsoft.Extensions.Logging;
using ISequenceGenerator = VELTETOR.Enterprise.Xpo.DB.ISequenceGenerator;

namespace VELTETOR.Enterprise.Xpo
{
    public interface IUnitOfWorkFactory : ISessionFactory, IDisposable, IElrivioObjectSpaceFactory, ICurrentUserProvider
    {
        event EventHandler<CustomizeUnitOfWorkEventArgs> CustomizeUnitOfWork;

        // public propeties
        ConnectionString ConnectionString { get; }
        DatabaseProviderType DatabaseProvider { get; }

        /// <summary>
        /// Default members delegate to DataLayerFactory, so implementers need only supply that.
        /// </summary>
#if NETFRAMEWORK
        // .NET Framework has no default interface members: ElrivioUnitOfWorkFactory implements these.
        ISequenceGenerator SequenceGenerator { get; }

        Type UserType { get; }

        Type RoleType { get; }

        Type ReportType { get; }
#else
        ISequenceGenerator SequenceGenerator { get => DataLayerFactory.SequenceGenerator; }

        Type UserType
        {
            get => DataLayerFactory.UserType;
        }
        Type RoleType
        {
            get => DataLayerFactory.RoleType;
        }

        Type ReportType
        {
            get => DataLayerFactory.ReportType;
        }
#endif

        XpoModelDictionary XpoDictionary { get; }

        // factory methods
        IElrivioUnitOfWork CreateUnitOfWork();
        IAdoWrapper CreateAdoWrapper();

        // model manipulations
        void CreateDatabase(string collation = "");
        void UpdateDatabaseSchema(bool createTypeObjects = true);
        void DropSchema();
        void DropDatabase();

        // login
        void LoginSystemUser(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException);
        void LoginSysAdmin(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException);
        void LoginUser(string username, string password, DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException);
        void LogoutUser();

        // services
        void EnableAuditing (IAuditingService auditingService);
        void EnableNotifications (INotificationService notificationService);
        void DisableAuditing();
        void DisableNotifications();

        [EditorBrowsable(EditorBrowsableState.Never)]
        IAuditingService GetAuditingService();
        [EditorBrowsable(EditorBrowsableState.Never)]
        INotificationService GetNotificationService();
        [EditorBrowsable(EditorBrowsableState.Never)]
        IDmsXpoService GetDmsService();

        /// <summary>
        /// Default implementation forwards to the Scripting property.
        /// </summary>
#if NETFRAMEWORK
        void EnableScripting(bool throwExpcetionOnCompilationError = false, bool recreateCache = false);

        void DisableScripting(bool clearCache = false);
#else
        void EnableScripting(bool throwExpcetionOnCompilationError = false, bool recreateCache = false)
        {
            Scripting.Enable(throwExpcetionOnCompilationError, recreateCache);
        }

        void DisableScripting(bool clearCache = false)
        {
            Scripting.Disable(clearCache);
        }
#endif

        IElrivioDataLayerFactory DataLayerFactory { get; }

        XpoScripting Scripting { get;  }

        PurgeResult PurgeDeletedObjects();
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool TryClearCurrentInMemoryDataStore();

        [EditorBrowsable(EditorBrowsableState.Never)]
        InMemoryDataStore GetCopyOfCurrentInMemoryDataStore();
        [EditorBrowsable(EditorBrowsableState.Never)]
        void UpdateCurrentInMemoryDataStore(InMemoryDataStore actualInMemoryDataStore);

        [EditorBrowsable(EditorBrowsableState.Never)]
        IDisposable CreateUpdateDatabaseScope();

        /// <summary>
        /// Default implementation delegates to the data layer factory.
        /// </summary>
#if NETFRAMEWORK
        ICriteriaOperatorPatcher CreateCriteriaPatcher(IElrivioSecurityUser currentUser);
#else
        ICriteriaOperatorPatcher CreateCriteriaPatcher(IElrivioSecurityUser currentUser)
        {
            return DataLayerFactory.CreateCriteriaPatcher(currentUser);
        }
#endif
    }

    [Experimental("ESENT001")]
    public class ElrivioXafReflectionDictionary : XafReflectionDictionary
    {
        public ElrivioXafReflectionDictionary()
            : base()
        {
        }

        /// <summary>
        /// Every class info in this dictionary is created as an ElrivioReflectionClassInfo.
        /// </summary>
        protected override XPClassInfo CreateClassInfo(Type classType)
        {
            return new VELTETOR.Enterprise.Xpo.Metadata.ElrivioReflectionClassInfo(classType, this);
        }
    }

    [Experimental("ESENT001")]
    public class ElrivioXpoTypeInfoSource : XpoTypeInfoSource
    {
        public ElrivioXpoTypeInfoSource(TypesInfo typesInfo)
            : base(typesInfo)
        {
            // Reads private fields by name; if either is missing, the lookup returns null and
            // construction fails with a NullReferenceException.
            var dictionaryField = typeof(XpoTypeInfoSource).GetField("entityDictionary", BindingFlags.NonPublic | BindingFlags.Instance);
            var entityStoreField = typeof(XpoTypeInfoSource).GetField("dcEntityStoreImpl", BindingFlags.NonPublic | BindingFlags.Instance);

            var elrivioDictionary = new ElrivioXafReflectionDictionary();
            // Replaces the base dictionary after the base constructor has already run.
            dictionaryField.SetValue(this, elrivioDictionary);

            var entityStore = entityStoreField.GetValue(this);
            var resetMethod = entityStore.GetType().GetMethod("Reset", BindingFlags.Public | BindingFlags.Instance);
            // The entity store is reset against the new dictionary so both use the same class
            // infos.
            resetMethod.Invoke(entityStore, new object[] { elrivioDictionary });
        }
    }
}
