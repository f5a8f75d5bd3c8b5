// Stands in for DevExpress.ExpressApp's application host (XafApplication, ModuleBase, ModuleList, IObjectSpaceProvider,
// ISupportSplashScreen, TargetWindow, ModelDifferenceDbStore), written from this project's callers. Setup creates the
// object space providers, sets the modules up and builds the application model from the types info; views are created
// as plain view objects.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Updating;

namespace DevExpress.ExpressApp
{
    /// <summary>Creates the object spaces of a store.</summary>
    public interface IObjectSpaceProvider
    {
        string ConnectionString { get; }

        ITypesInfo TypesInfo { get; }

        /// <summary>The type of the records that keep the modules' versions in the store.</summary>
        Type ModuleInfoType { get; }

        IObjectSpace CreateObjectSpace();

        /// <summary>An object space for updating the store (its schema too, where allowed).</summary>
        IObjectSpace CreateUpdatingObjectSpace(bool allowUpdateSchema);

        /// <summary>Creates and extends the tables of the store's types.</summary>
        void UpdateSchema();
    }

    /// <summary>Where a view is shown.</summary>
    public enum TargetWindow
    {
        Default
    }

    /// <summary>Keeps the users' model differences in the database; the shared ones under a fixed name.</summary>
    public class ModelDifferenceDbStore
    {
        public const string SharedModelDifferenceName = "Shared Model Difference";
    }

    /// <summary>An application that shows a splash screen while it starts.</summary>
    public interface ISupportSplashScreen
    {
        void RemoveSplash();
    }

    /// <summary>What a subclass of <see cref="XafApplication"/> fills with the object space providers it creates.</summary>
    public class CreateCustomObjectSpaceProviderEventArgs : EventArgs
    {
        public CreateCustomObjectSpaceProviderEventArgs(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        public IList<IObjectSpaceProvider> ObjectSpaceProviders { get; } = new List<IObjectSpaceProvider>();

    }

    /// <summary>A module of the application: its name, its version (its assembly's) and its setup.</summary>
    public abstract class ModuleBase
    {
        public virtual string Name => GetType().Name;

        public virtual Version Version => GetType().Assembly.GetName().Version;

        public virtual void Setup(XafApplication application)
        {
        }
    }

    public class ModuleList : List<ModuleBase>
    {
    }

    /// <summary>The application: its modules, object space providers, model, main window and views.</summary>
    public abstract class XafApplication : IDisposable
    {
        private readonly List<IObjectSpaceProvider> objectSpaceProviders = new List<IObjectSpaceProvider>();

        public string ApplicationName { get; set; }

        public string ConnectionString { get; set; }

        public ModuleList Modules { get; } = new ModuleList();

        public ITypesInfo TypesInfo => XafTypesInfo.Instance;

        public IModelApplication Model { get; private set; }

        public Window MainWindow { get; protected set; }

        public IList<IObjectSpaceProvider> ObjectSpaceProviders => objectSpaceProviders;

        public IObjectSpaceProvider ObjectSpaceProvider => objectSpaceProviders.FirstOrDefault();

        /// <summary>Raised with the messages of the application's long operations (a database update, say).</summary>
        public event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        /// <summary>Creates the object space providers (when none were added), sets the modules up and builds the model.</summary>
        public void Setup(string applicationName, string connectionString)
        {
            ApplicationName = applicationName;
            ConnectionString = connectionString;
            if (objectSpaceProviders.Count == 0)
            {
                var args = new CreateCustomObjectSpaceProviderEventArgs(connectionString);
                CreateDefaultObjectSpaceProvider(args);
                objectSpaceProviders.AddRange(args.ObjectSpaceProviders);
            }

            foreach (var module in Modules)
            {
                module.Setup(this);
            }

            Model = ModelBuilder.Build(TypesInfo);
        }

        /// <summary>Creates the object space providers of the connection string.</summary>
        protected abstract void CreateDefaultObjectSpaceProvider(CreateCustomObjectSpaceProviderEventArgs args);

        /// <summary>
        /// An object space for objects of the type: of the first non-persistent provider for a non-persistent type, else
        /// of the first other provider (the first provider when there is no fitting one).
        /// </summary>
        public IObjectSpace CreateObjectSpace(Type objectType)
        {
            bool persistent = objectType == null || TypesInfo.FindTypeInfo(objectType)?.IsPersistent != false;
            var provider = objectSpaceProviders.FirstOrDefault(p => (p is NonPersistentObjectSpaceProvider) != persistent)
                ?? ObjectSpaceProvider
                ?? throw new InvalidOperationException("The application has no object space provider; call Setup first.");
            return provider.CreateObjectSpace();
        }

        public virtual DatabaseUpdater CreateDatabaseUpdater(IObjectSpaceProvider objectSpaceProvider) =>
            new DatabaseUpdater(objectSpaceProvider, Modules, ApplicationName);

        public DetailView CreateDetailView(IObjectSpace objectSpace, string detailViewId, bool isRoot, object obj) =>
            new DetailView(FindView<IModelDetailView>(detailViewId), objectSpace, obj, isRoot);

        public ListView CreateListView(string listViewId, CollectionSourceBase collectionSource, bool isRoot) =>
            new ListView(FindView<IModelListView>(listViewId), collectionSource, isRoot);

        public CollectionSourceBase CreateCollectionSource(IObjectSpace objectSpace, Type objectType, string listViewId) =>
            new CollectionSource(objectSpace, objectType);

        public PropertyCollectionSource CreatePropertyCollectionSource(IObjectSpace objectSpace, Type masterObjectType, object masterObject, IMemberInfo memberInfo, string listViewId, CollectionSourceMode mode) =>
            new PropertyCollectionSource(objectSpace, masterObjectType, masterObject, memberInfo, mode);

        public DashboardView CreateDashboardView(IObjectSpace objectSpace, string dashboardViewId, bool isRoot) =>
            new DashboardView(objectSpace, dashboardViewId, isRoot);

        private T FindView<T>(string id) where T : class, IModelView =>
            Model?.Views.OfType<T>().FirstOrDefault(v => v.Id == id);

        public virtual void Dispose()
        {
            MainWindow?.Dispose();
        }
    }
}
