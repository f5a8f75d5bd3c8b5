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

    /// <summary>What showed a view: the frame and the action.</summary>
    public class ShowViewSource
    {
        public ShowViewSource(Frame sourceFrame, Actions.ActionBase sourceAction)
        {
            SourceFrame = sourceFrame;
            SourceAction = sourceAction;
        }

        public Frame SourceFrame { get; }

        public Actions.ActionBase SourceAction { get; }
    }

    /// <summary>Shows views in windows: a new window with the view and its controllers for each view shown; a dialog's window closes once it is accepted or cancelled.</summary>
    public class ShowViewStrategyBase
    {
        private readonly List<Window> windows = new List<Window>();

        public ShowViewStrategyBase(XafApplication application)
        {
            Application = application;
        }

        public XafApplication Application { get; }

        /// <summary>The windows shown and not closed.</summary>
        public IList<Window> Windows => windows;

        public virtual void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            if (parameters?.CreatedView == null)
            {
                return;
            }

            var window = Application.CreateWindow(parameters.Context == default ? TemplateContext.View : parameters.Context, parameters.Controllers, parameters.CreateAllControllers);
            window.Closed += (sender, e) => windows.Remove(window);
            windows.Add(window);
            foreach (var dialog in window.Controllers.OfType<SystemModule.DialogController>())
            {
                // A dialog closes its window once its accept or cancel action has run (and asked to close).
                var closing = false;
                dialog.ViewClosed += (sender, e) => closing = true;
                void Close(object sender, Actions.ActionBaseEventArgs e)
                {
                    if (closing && windows.Contains(window))
                    {
                        window.Close();
                    }
                }

                dialog.AcceptAction.ExecuteCompleted += Close;
                dialog.CancelAction.ExecuteCompleted += Close;
            }

            window.SetView(parameters.CreatedView, showViewSource?.SourceFrame);
        }
    }

    /// <summary>Where a view is shown.</summary>
    public enum TargetWindow
    {
        Default,
        Current,
        NewWindow,
        NewModalWindow
    }

    /// <summary>Keeps the users' model differences in the database; the shared ones under a fixed name.</summary>
    public class ModelDifferenceDbStore
    {
        public const string SharedModelDifferenceName = "Shared Model Difference";

        public ModelDifferenceDbStore(XafApplication application, Type modelDifferenceType, bool isSharedModelStore, string contextId)
        {
            Application = application;
            ModelDifferenceType = modelDifferenceType;
            IsSharedModelStore = isSharedModelStore;
            ContextId = contextId;
        }

        public XafApplication Application { get; }

        public Type ModelDifferenceType { get; }

        public bool IsSharedModelStore { get; }

        public string ContextId { get; }

        /// <summary>Writes the model's differences from the generated model as the XML of the current aspect of the user's (or the shared) record.</summary>
        public void SaveDifference(Model.Core.ModelApplicationBase model)
        {
            using var objectSpace = Application.CreateObjectSpace(ModelDifferenceType);
            var userId = IsSharedModelStore ? string.Empty : Convert.ToString(SecuritySystem.CurrentUserId) ?? string.Empty;
            var difference = (IModelDifference)objectSpace.FindObject(ModelDifferenceType, DevExpress.Data.Filtering.CriteriaOperator.Parse("UserId = ? And ContextId = ?", userId, ContextId));
            if (difference == null)
            {
                difference = (IModelDifference)objectSpace.CreateObject(ModelDifferenceType);
                difference.UserId = userId;
                difference.ContextId = ContextId;
            }

            var aspectName = model.GetCurrentAspectName();
            var aspect = difference.Aspects.FirstOrDefault(a => a.Name == aspectName);
            if (aspect == null)
            {
                aspect = (IModelDifferenceAspect)objectSpace.CreateObject(Application.TypesInfo.FindTypeInfo(ModelDifferenceType).FindMember("Aspects").ListElementType);
                aspect.Name = aspectName;
                aspect.Owner = difference;
            }

            aspect.Xml = model.GetDifferences()?.ToString() ?? string.Empty;
            objectSpace.CommitChanges();
        }
    }

    /// <summary>An application that shows a splash screen while it starts.</summary>
    public interface ISupportSplashScreen
    {
        void StartSplash();

        void StopSplash();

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

    /// <summary>
    /// A module of the application: its name, its version (its assembly's), the modules it requires, the types and
    /// controllers it exports, the interfaces it extends the model with, and its setup.
    /// </summary>
    public abstract class ModuleBase : System.ComponentModel.Component
    {
        public virtual string Name => GetType().Name;

        public virtual Version Version => GetType().Assembly.GetName().Version;

        public XafApplication Application { get; private set; }

        public List<Type> RequiredModuleTypes { get; } = new List<Type>();

        public List<Type> AdditionalExportedTypes { get; } = new List<Type>();

        public List<Type> AdditionalControllerTypes { get; } = new List<Type>();

        /// <summary>The modules this one requires: RequiredModuleTypes and GetRequiredModuleTypesCore.</summary>
        public IEnumerable<Type> GetRequiredModuleTypes() => RequiredModuleTypes.Concat(GetRequiredModuleTypesCore() ?? new ModuleTypeList()).Distinct();

        protected virtual ModuleTypeList GetRequiredModuleTypesCore() => new ModuleTypeList();

        /// <summary>The localizer types whose texts the module puts in the application model.</summary>
        public List<Type> ResourcesExportedToModel { get; } = new List<Type>();

        /// <summary>The localizer types of the module: by default those it puts in the model.</summary>
        public virtual ICollection<Type> GetXafResourceLocalizerTypes() => ResourcesExportedToModel;

        /// <summary>The business types of the module: its declared and additional exported types.</summary>
        public IEnumerable<Type> GetExportedTypes() => (GetDeclaredExportedTypes() ?? Type.EmptyTypes).Concat(AdditionalExportedTypes).Distinct();

        protected virtual IEnumerable<Type> GetDeclaredExportedTypes() => Type.EmptyTypes;

        /// <summary>The controllers of the module: its declared and additional controller types.</summary>
        public IEnumerable<Type> GetControllerTypes() => (GetDeclaredControllerTypes() ?? Type.EmptyTypes).Concat(AdditionalControllerTypes).Distinct();

        /// <summary>By default the public controller types (with a parameterless constructor) of the module's own assembly;
        /// the stand-in's own modules add theirs as additional controller types.</summary>
        protected virtual IEnumerable<Type> GetDeclaredControllerTypes() =>
            GetType().Assembly == typeof(ModuleBase).Assembly || GetType().Assembly.GetName().Name == "DevExpress.Win"
                ? Type.EmptyTypes
                : GetType().Assembly.GetExportedTypes().Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null);

        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) => new ModuleUpdater[0];

        public virtual void ExtendModelInterfaces(ModelInterfaceExtenders extenders)
        {
        }

        public virtual void AddGeneratorUpdaters(Model.Core.ModelNodesGeneratorUpdaters updaters)
        {
        }

        public virtual void CustomizeTypesInfo(ITypesInfo typesInfo)
        {
        }

        /// <summary>Registers the module's list and property editors (and their aliases): here the editor classes of the
        /// module's assembly that name what they edit by PropertyEditor and ListEditor attributes.</summary>
        protected virtual void RegisterEditorDescriptors(Editors.EditorDescriptorsFactory editorDescriptorsFactory)
        {
            foreach (var type in GetType().Assembly.GetExportedTypes().Where(t => !t.IsAbstract))
            {
                foreach (Editors.PropertyEditorAttribute attribute in type.GetCustomAttributes(typeof(Editors.PropertyEditorAttribute), false))
                    editorDescriptorsFactory.RegisterPropertyEditor(attribute.Alias, attribute.PropertyType, type, attribute.IsDefaultEditor);
                foreach (Editors.ListEditorAttribute attribute in type.GetCustomAttributes(typeof(Editors.ListEditorAttribute), false))
                    editorDescriptorsFactory.RegisterListEditor(null, attribute.ListElementType, type, attribute.IsDefault);
            }
        }

        internal void RegisterEditors(Editors.EditorDescriptorsFactory editorDescriptorsFactory) => RegisterEditorDescriptors(editorDescriptorsFactory);

        public virtual void Setup(ApplicationModulesManager moduleManager)
        {
        }

        public virtual void Setup(XafApplication application)
        {
            Application = application;
        }
    }

    public class ModuleTypeList : List<Type>
    {
        public ModuleTypeList(params Type[] types)
            : base(types ?? Type.EmptyTypes)
        {
        }
    }

    /// <summary>The modules of an application while they are set up.</summary>
    public class ApplicationModulesManager
    {
        public ApplicationModulesManager(ModuleList modules)
        {
            Modules = modules;
        }

        public ModuleList Modules { get; }
    }

    /// <summary>Updates the database for a module: before and after the schema update.</summary>
    public abstract class ModuleUpdater
    {
        protected ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion)
        {
            ObjectSpace = objectSpace;
            CurrentDBVersion = currentDBVersion;
        }

        public IObjectSpace ObjectSpace { get; }

        public Version CurrentDBVersion { get; }

        public virtual void UpdateDatabaseBeforeUpdateSchema()
        {
        }

        public virtual void UpdateDatabaseAfterUpdateSchema()
        {
        }
    }

    public class ModuleList : List<ModuleBase>
    {
    }

    /// <summary>The application: its modules, object space providers, model, main window and views.</summary>
    /// <summary>Gives the language (aspect) the application model is shown in.</summary>
    public interface ICurrentAspectProvider
    {
        string CurrentAspect { get; }
    }

    public abstract class XafApplication : IDisposable
    {
        private readonly List<IObjectSpaceProvider> objectSpaceProviders = new List<IObjectSpaceProvider>();

        public string ApplicationName { get; set; }

        public string ConnectionString { get; set; }

        public ModuleList Modules { get; } = new ModuleList();

        /// <summary>The localizer types whose texts the application puts in its model, beside those of its modules.</summary>
        public List<Type> ResourcesExportedToModel { get; } = new List<Type>();

        /// <summary>The security strategy of the application; null without security.</summary>
        public Security.SecurityStrategy Security
        {
            get => security;
            set
            {
                security = value;
                SecuritySystem.SetInstance(value);
            }
        }

        private Security.SecurityStrategy security;

        public ITypesInfo TypesInfo => XafTypesInfo.Instance;

        public IModelApplication Model { get; private set; }

        /// <summary>The list and property editors the modules registered, filled when the modules are set up.</summary>
        public Editors.EditorDescriptorsFactory EditorDescriptorsFactory { get; private set; } = new Editors.EditorDescriptorsFactory();

        public Window MainWindow { get; protected set; }

        public IList<IObjectSpaceProvider> ObjectSpaceProviders => objectSpaceProviders;

        public IObjectSpaceProvider ObjectSpaceProvider => objectSpaceProviders.FirstOrDefault();

        public event EventHandler<LogonEventArgs> LoggedOn;

        public event EventHandler LoggedOff;

        public event EventHandler<ObjectSpaceCreatedEventArgs> ObjectSpaceCreated;

        public event EventHandler<CreateCustomLogonWindowObjectSpaceEventArgs> CreateCustomLogonWindowObjectSpace;

        public event EventHandler<DatabaseVersionMismatchEventArgs> DatabaseVersionMismatch;

        public event EventHandler<CustomCheckCompatibilityEventArgs> CustomCheckCompatibility;

        public event EventHandler<CreateCustomModelDifferenceStoreEventArgs> CreateCustomModelDifferenceStore;

        public event EventHandler<CreateCustomModelDifferenceStoreEventArgs> CreateCustomUserModelDifferenceStore;

        protected void OnLoggedOn(object logonParameters) => LoggedOn?.Invoke(this, new LogonEventArgs(logonParameters));

        protected void OnLoggedOff() => LoggedOff?.Invoke(this, EventArgs.Empty);

        /// <summary>Raised with the messages of the application's long operations (a database update, say).</summary>
        public event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        /// <summary>Sets the application up with its ApplicationName and ConnectionString.</summary>
        public void Setup() => Setup(ApplicationName, ConnectionString);

        /// <summary>The connection string that design-time and console tools use; null when none was given.</summary>
        public static string DesignTimeConnectionString { get; set; }

        /// <summary>The exception types the application does not report to the user.</summary>
        public List<Type> IgnoredExceptions { get; } = new List<Type>();

        /// <summary>Gives the language (aspect) the model is shown in.</summary>
        public ICurrentAspectProvider CurrentAspectProvider => currentAspectProvider ??= new ApplicationAspectProvider(this);

        private ICurrentAspectProvider currentAspectProvider;

        private sealed class ApplicationAspectProvider : ICurrentAspectProvider
        {
            private readonly XafApplication application;

            public ApplicationAspectProvider(XafApplication application) => this.application = application;

            public string CurrentAspect => application.CurrentAspect;
        }

        /// <summary>The view a shortcut names: the detail view of its object when it names a key, else the list view.</summary>
        public View ProcessShortcut(ViewShortcut shortcut)
        {
            var modelView = Model?.Views?.FirstOrDefault(v => v.Id == shortcut.ViewId);
            var typeInfo = (modelView as IModelObjectView)?.ModelClass?.TypeInfo
                ?? (shortcut.ObjectClassName != null ? TypesInfo.FindTypeInfo(shortcut.ObjectClassName) : null);
            if (typeInfo == null)
            {
                return null;
            }

            var objectSpace = CreateObjectSpace(typeInfo.Type);
            if (modelView is IModelListView)
            {
                return CreateListView(shortcut.ViewId, CreateCollectionSource(objectSpace, typeInfo.Type, shortcut.ViewId), true);
            }

            var obj = string.IsNullOrEmpty(shortcut.ObjectKey) ? null : objectSpace.GetObjectByKey(typeInfo.Type, objectSpace.GetObjectKey(typeInfo.Type, shortcut.ObjectKey));
            return CreateDetailView(objectSpace, shortcut.ViewId ?? FindDetailViewId(typeInfo.Type), true, obj);
        }

        /// <summary>Whether a detail view opened from the frame is shown beside its list (list and detail mode) in the
        /// frame's own object space.</summary>
        public bool ShowDetailViewFrom(Frame sourceFrame) =>
            sourceFrame?.View is ListView listView && listView.Model?.MasterDetailMode == MasterDetailMode.ListViewAndDetailView;

        /// <summary>An object space nested in the parent one: its changes go to the parent when committed.</summary>
        public IObjectSpace CreateNestedObjectSpace(IObjectSpace parentObjectSpace) => parentObjectSpace.CreateNestedObjectSpace();

        /// <summary>Creates the object space providers (when none were added), sets the modules up and builds the model.</summary>
        public void Setup(string applicationName, string connectionString)
        {
            ApplicationName = applicationName;
            ConnectionString = connectionString;
            ShowViewStrategy ??= new ShowViewStrategyBase(this);
            if (objectSpaceProviders.Count == 0)
            {
                var args = new CreateCustomObjectSpaceProviderEventArgs(connectionString);
                CreateDefaultObjectSpaceProvider(args);
                objectSpaceProviders.AddRange(args.ObjectSpaceProviders);
            }

            AddRequiredModules();
            var manager = new ApplicationModulesManager(Modules);
            EditorDescriptorsFactory = new Editors.EditorDescriptorsFactory();
            var extenders = new ModelInterfaceExtenders();
            var updaters = new Model.Core.ModelNodesGeneratorUpdaters();
            foreach (var module in Modules)
            {
                foreach (var type in module.GetExportedTypes())
                {
                    TypesInfo.FindTypeInfo(type);
                }
            }

            foreach (var module in Modules)
            {
                module.CustomizeTypesInfo(TypesInfo);
                module.ExtendModelInterfaces(extenders);
                module.AddGeneratorUpdaters(updaters);
                module.RegisterEditors(EditorDescriptorsFactory);
                module.Setup(manager);
                module.Setup(this);
            }

            Model = ModelBuilder.Build(TypesInfo, extenders, updaters);
            // The action design holds a node per action of the controllers and maps each category to a container listing the actions of that category.
            var mapping = ((SystemModule.IModelActionDesignContainerMapping)Model.ActionDesign).ActionToContainerMapping;
            foreach (var action in CreateControllers().SelectMany(c => c.Actions))
            {
                var modelAction = Model.ActionDesign.Actions[action.Id] ?? Model.ActionDesign.Actions.AddNode<IModelAction>(action.Id);
                (modelAction.Caption, modelAction.ImageName, modelAction.ToolTip, modelAction.Shortcut) = (action.Caption, action.ImageName, action.ToolTip, action.Shortcut);
                if (action.Category != null)
                    (mapping[action.Category] ?? mapping.AddNode<SystemModule.IModelActionContainer>(action.Category)).AddNode<SystemModule.IModelActionLink>(action.Id);
            }

            ((Model.Core.ModelNode)Model.ActionDesign).MarkGenerated();
            // The application's own model differences (navigation, captions...) in Model.xafml beside the program.
            var applicationDifferences = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model.xafml");
            if (System.IO.File.Exists(applicationDifferences))
            {
                ((Model.Core.ModelNode)Model).ApplyDifferences(System.Xml.Linq.XElement.Load(applicationDifferences));
                ((Model.Core.ModelNode)Model).MarkGenerated();
            }

            Utils.CaptionHelper.ApplicationModel = Model;
            SetupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when Setup has set the modules up and built the model.</summary>
        public event EventHandler<EventArgs> SetupComplete;

        /// <summary>Adds the modules the modules require (their types made with their parameterless constructors), each before its first user.</summary>
        private void AddRequiredModules()
        {
            var ordered = new ModuleList();
            void Add(ModuleBase module)
            {
                if (ordered.Any(m => m.GetType() == module.GetType()))
                {
                    return;
                }

                foreach (var type in module.GetRequiredModuleTypes())
                {
                    Add(Modules.FirstOrDefault(m => m.GetType() == type) ?? ordered.FirstOrDefault(m => m.GetType() == type) ?? (ModuleBase)Activator.CreateInstance(type));
                }

                ordered.Add(module);
            }

            foreach (var module in Modules.ToList())
            {
                Add(module);
            }

            Modules.Clear();
            Modules.AddRange(ordered);
        }

        /// <summary>Shows views: each in a new window (the stand-in renders nothing).</summary>
        public ShowViewStrategyBase ShowViewStrategy { get; set; }

        /// <summary>The controller types of the modules, in module order.</summary>
        public IEnumerable<Type> ControllerTypes => Modules.SelectMany(m => m.GetControllerTypes()).Distinct();

        /// <summary>A new controller of the type.</summary>
        public T CreateController<T>() where T : Controller, new() => new T();

        /// <summary>New instances of the modules' controllers (those with a parameterless constructor).</summary>
        public IList<Controller> CreateControllers()
        {
            return ControllerTypes.Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (Controller)Activator.CreateInstance(t))
                .ToList();
        }

        /// <summary>A window with the given controllers and, when asked, all the modules' controllers; the first main window is the application's MainWindow.</summary>
        public Window CreateWindow(TemplateContext context, IEnumerable<Controller> controllers, bool createAllControllers, bool isMain = false)
        {
            var window = new Window(this, context, CreateFrameControllers(controllers, createAllControllers), isMain);
            if (isMain && MainWindow == null)
            {
                MainWindow = window;
            }

            return window;
        }

        /// <summary>The controllers a new frame gets: the given ones and, when asked, all the modules' controllers; an
        /// application may drop some before the frame gets them.</summary>
        public virtual List<Controller> CreateFrameControllers(IEnumerable<Controller> controllers, bool createAllControllers)
        {
            var all = (controllers ?? Enumerable.Empty<Controller>()).ToList();
            if (createAllControllers)
            {
                all.AddRange(CreateControllers().Where(c => all.All(a => a.GetType() != c.GetType())));
            }

            return all;
        }

        /// <summary>A frame for a view item's nested view, with the modules' controllers, shown in the template of its context.</summary>
        public NestedFrame CreateNestedFrame(Editors.ViewItem viewItem, TemplateContext context)
        {
            var frame = new NestedFrame(this, viewItem, CreateFrameControllers(null, true)) { Context = context };
            frame.Template = CreateFrameTemplate(context);
            return frame;
        }

        /// <summary>The template a frame of the context is shown in; none without a user interface.</summary>
        protected virtual Templates.IFrameTemplate CreateFrameTemplate(TemplateContext context) => null;

        /// <summary>The id of the type's default list view; null when the model has no class for it.</summary>
        public string FindListViewId(Type type) => FindModelClass(type)?.DefaultListView?.Id;

        public string FindDetailViewId(Type type) => FindModelClass(type)?.DefaultDetailView?.Id;

        public string FindLookupListViewId(Type type) => FindModelClass(type)?.DefaultLookupListView?.Id;

        /// <summary>Writes the model's differences to the user's store a CreateCustomUserModelDifferenceStore handler gives; without one the model lives in memory only.</summary>
        public virtual void SaveModelChanges()
        {
            var args = new CreateCustomModelDifferenceStoreEventArgs();
            CreateCustomUserModelDifferenceStore?.Invoke(this, args);
            if (args.Store != null && Model is Model.Core.ModelApplicationBase model)
            {
                args.Store.SaveDifference(model);
            }
        }

        /// <summary>Logs the user off: the security forgets the user, LoggedOff is raised.</summary>
        public virtual void LogOff()
        {
            Security?.Logoff();
            OnLoggedOff();
        }

        /// <summary>The model class of the type; null when the model has none.</summary>
        public IModelClass FindModelClass(Type type) => Model?.BOModel.GetClass(type);

        /// <summary>The language the model is shown in ("" is the default).</summary>
        public string CurrentAspect { get; private set; } = string.Empty;

        public virtual void SetLanguage(string language)
        {
            CurrentAspect = language ?? string.Empty;
            (Model as Model.Core.ModelApplicationBase)?.SetCurrentAspect(CurrentAspect);
        }

        public virtual void SetFormattingCulture(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            }
        }

        /// <summary>Raised when the application is asked to exit.</summary>
        public event EventHandler Exiting;

        public virtual void Exit()
        {
            Exiting?.Invoke(this, EventArgs.Empty);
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
            var objectSpace = provider.CreateObjectSpace();
            ObjectSpaceCreated?.Invoke(this, new ObjectSpaceCreatedEventArgs(objectSpace));
            return objectSpace;
        }

        /// <summary>An object space of the first provider.</summary>
        public IObjectSpace CreateObjectSpace() => CreateObjectSpace((Type)null);

        public IObjectSpace CreateObjectSpace<T>() => CreateObjectSpace(typeof(T));

        /// <summary>
        /// The detail view of an object made in an object space before: the space it links to or whose unit of work holds
        /// it (a new object space of its type when there is none).
        /// </summary>
        public DetailView CreateDetailView(object obj) =>
            CreateDetailView((obj as IObjectSpaceLink)?.ObjectSpace ?? Xpo.XPObjectSpace.FindObjectSpaceByObject(obj) ?? CreateObjectSpace(obj?.GetType()), obj);

        /// <summary>The detail view of the object (its type's default detail view).</summary>
        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj, bool isRoot = true) =>
            CreateDetailView(objectSpace, obj == null ? null : FindDetailViewId(obj.GetType()), isRoot, obj);

        public virtual DatabaseUpdater CreateDatabaseUpdater(IObjectSpaceProvider objectSpaceProvider) =>
            new DatabaseUpdater(objectSpaceProvider, Modules, ApplicationName);

        public DetailView CreateDetailView(IObjectSpace objectSpace, string detailViewId, bool isRoot, object obj) =>
            new DetailView(FindView<IModelDetailView>(detailViewId), objectSpace, obj, isRoot) { LayoutManager = CreateLayoutManager(false) }.CreateItems(this);

        /// <summary>The detail view of the object with the given model node.</summary>
        public DetailView CreateDetailView(IObjectSpace objectSpace, IModelDetailView modelDetailView, bool isRoot, object obj) =>
            CreateDetailView(objectSpace, modelDetailView?.Id, isRoot, obj);

        /// <summary>The model node of the view with the id; null when the model has none.</summary>
        public IModelView FindModelView(string viewId) => FindView<IModelView>(viewId);

        /// <summary>The layout manager of a new detail view (simple: of a list shown with its detail view); none unless the
        /// platform's application gives one.</summary>
        protected internal virtual Layout.LayoutManager CreateLayoutManager(bool simple) => null;

        public ListView CreateListView(string listViewId, CollectionSourceBase collectionSource, bool isRoot) =>
            new ListView(FindView<IModelListView>(listViewId), collectionSource, isRoot).WithEditor(this);

        public CollectionSourceBase CreateCollectionSource(IObjectSpace objectSpace, Type objectType, string listViewId) =>
            new CollectionSource(objectSpace, objectType);

        public CollectionSourceBase CreateCollectionSource(IObjectSpace objectSpace, Type objectType, string listViewId, CollectionSourceDataAccessMode dataAccessMode, CollectionSourceMode mode) =>
            new CollectionSource(objectSpace, objectType, dataAccessMode == CollectionSourceDataAccessMode.Server, mode);

        public CollectionSourceBase CreateCollectionSource(IObjectSpace objectSpace, Type objectType, string listViewId, bool isServerMode, CollectionSourceMode mode) =>
            new CollectionSource(objectSpace, objectType, isServerMode, mode);

        public ListView CreateListView(IModelListView modelListView, CollectionSourceBase collectionSource, bool isRoot) =>
            new ListView(modelListView, collectionSource, isRoot).WithEditor(this);

        /// <summary>The default list view of the type, over all its objects in a new object space.</summary>
        public ListView CreateListView(Type objectType, bool isRoot) => CreateListView(CreateObjectSpace(objectType), objectType, isRoot);

        public CollectionSourceBase CreateCollectionSource(IObjectSpace objectSpace, Type objectType, string listViewId, bool isServerMode) =>
            new CollectionSource(objectSpace, objectType, isServerMode);

        /// <summary>The default list view of the type, over all its objects in the object space.</summary>
        public ListView CreateListView(IObjectSpace objectSpace, Type objectType, bool isRoot)
        {
            var listViewId = FindListViewId(objectType);
            return CreateListView(listViewId, CreateCollectionSource(objectSpace, objectType, listViewId), isRoot);
        }

        /// <summary>The detail view of the object opened from another view (a root view when the source view is one).</summary>
        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj, View sourceView) =>
            CreateDetailView(objectSpace, obj, sourceView?.IsRoot ?? true);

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
