// Stands in for DevExpress.ExpressApp.Dashboards (the XAF dashboards module, its data provider and the fill services
// that load the objects behind a dashboard's object data sources), written from this project's callers (027
// GeneralWindowsFormsModule, CustomDashboardDataProvider, ElrivioDashboardCollectionDataSourceFillService).
using System;
using System.Collections;
using System.Linq;

namespace DevExpress.ExpressApp.Dashboards
{
    public sealed class DashboardsModule : ModuleBase
    {
        /// <summary>The persistent type that stores the dashboards (an <see cref="DevExpress.Persistent.Base.IDashboardData"/>).</summary>
        public Type DashboardDataType { get; set; }

        private static DashboardDataProvider dataProvider = new DashboardDataProvider();
        private static XafApplication setupApplication;

        /// <summary>Supplies the fill services of all dashboards of the process; one set after the module's setup gets its application.</summary>
        public static DashboardDataProvider DataProvider
        {
            get => dataProvider;
            set
            {
                dataProvider = value;
                if (value != null && value.Application == null) value.Application = setupApplication;
            }
        }

        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            setupApplication = application;
            DataProvider.Application = application;
        }

        public override void AddGeneratorUpdaters(Model.Core.ModelNodesGeneratorUpdaters updaters)
        {
            base.AddGeneratorUpdaters(updaters);
            updaters.Add(new DashboardViewerItemUpdater());
        }

        /// <summary>Gives the detail view of a stored dashboard type its "DashboardViewer" item.</summary>
        private sealed class DashboardViewerItemUpdater : Model.Core.ModelNodesGeneratorUpdater<Model.NodeGenerators.ModelDetailViewItemsNodesGenerator>
        {
            public override void UpdateNode(Model.Core.ModelNode node)
            {
                if (typeof(DevExpress.Persistent.Base.IDashboardData).IsAssignableFrom(((Model.IModelDetailView)node.Parent).ModelClass?.TypeInfo?.Type))
                    node.AddNode<IModelDashboardViewItem>("DashboardViewer");
            }
        }
    }

    /// <summary>The model of the view item that shows the dashboard of a detail view's object.</summary>
    public interface IModelDashboardViewItem : Model.IModelViewItem
    {
    }

    /// <summary>What a fill service is asked to load.</summary>
    public class ObjectDataSourceFillParameters
    {
        public string DataMember { get; set; }
        public string[] DataFields { get; set; }
    }

    /// <summary>Loads the objects of a type for a dashboard's object data source.</summary>
    public interface IObjectDataSourceCustomFillService
    {
        object GetData(Type targetType, ObjectDataSourceFillParameters fillParameters);
    }

    /// <summary>Hands out the fill services for dashboards being designed and being viewed.</summary>
    public class DashboardDataProvider
    {
        public int TopReturnedRecordsInDesigner { get; set; }
        public bool ShowPersistentMembersOnly { get; set; }
        public XafApplication Application { get; set; }

        public IObjectDataSourceCustomFillService GetService(DevExpress.Persistent.Base.IDashboardData dashboardData, bool forDesigner) =>
            Prepare(forDesigner ? CreateService(dashboardData) : CreateViewService(dashboardData));

        private IObjectDataSourceCustomFillService Prepare(IObjectDataSourceCustomFillService service)
        {
            if (service is DashboardCollectionDataSourceFillService fill && fill.Application == null) fill.Application = Application;
            return service;
        }

        protected virtual IObjectDataSourceCustomFillService CreateViewService(DevExpress.Persistent.Base.IDashboardData dashboardData) => new DashboardViewDataSourceFillService();

        protected virtual IObjectDataSourceCustomFillService CreateService(DevExpress.Persistent.Base.IDashboardData dashboardData) =>
            new DashboardCollectionDataSourceFillService(TopReturnedRecordsInDesigner, ShowPersistentMembersOnly);
    }

    /// <summary>Loads the objects of the target type through an object space of the application, at most <see cref="TopReturnedRecords"/> (0: all).</summary>
    public class DashboardCollectionDataSourceFillService : IObjectDataSourceCustomFillService
    {
        public DashboardCollectionDataSourceFillService() { }

        public DashboardCollectionDataSourceFillService(int topReturnedRecords, bool showPersistentMembersOnly)
        {
            TopReturnedRecords = topReturnedRecords;
            ShowPersistentMembersOnly = showPersistentMembersOnly;
        }

        public int TopReturnedRecords { get; }
        public bool ShowPersistentMembersOnly { get; }
        public XafApplication Application { get; set; }

        public object GetData(Type targetType, ObjectDataSourceFillParameters fillParameters)
        {
            var objectSpace = CreateObjectSpace(targetType);
            return objectSpace == null ? null : CreateDataSource(objectSpace, targetType, fillParameters);
        }

        protected virtual IObjectSpace CreateObjectSpace(Type objectType) => Application?.CreateObjectSpace(objectType);

        protected virtual object CreateDataSource(IObjectSpace objectSpace, Type targetType, ObjectDataSourceFillParameters fillParameters)
        {
            IList objects = objectSpace.GetObjects(targetType, null);
            return TopReturnedRecords > 0 ? objects.Cast<object>().Take(TopReturnedRecords).ToList() : objects;
        }
    }

    /// <summary>The fill service of dashboards being viewed: all objects.</summary>
    public class DashboardViewDataSourceFillService : DashboardCollectionDataSourceFillService
    {
    }
}
