/*
 * Adapts a Kanban data source to an XAF collection source. The constructor hands the object space
 * to the data source. Collection creation and every later reload of the object space both call
 * ReloadDataSource, so the collection the view binds to is the data source object itself,
 * refreshed in place.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource;

using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using VELTETOR.Enterprise.Xpo;

public class KanbanCollectionSource : CollectionSourceBase
{
    public override ITypeInfo ObjectTypeInfo { get; }

    private IKanbanDataSource DataSource { get; }

    public KanbanCollectionSource(IKanbanDataSource dataSource, IElrivioObjectSpace objectSpace, ITypeInfo typeInfo) : base(objectSpace, CollectionSourceMode.Normal)
    {
        // The data source gets the same object space whose Reloaded event this class handles
        // below.
        dataSource.SetupObjectSpace(objectSpace);
        DataSource = dataSource;
        ObjectTypeInfo = typeInfo;

        ObjectSpace.Reloaded += ObjectSpace_Reloaded;
        ObjectSpace.Disposed += ObjectSpace_Disposed;
    }

    private void ObjectSpace_Disposed(object sender, EventArgs e)
    {
        (sender as IObjectSpace).Reloaded -= ObjectSpace_Reloaded;
        (sender as IObjectSpace).Disposed -= ObjectSpace_Disposed;
    }

    private void ObjectSpace_Reloaded(object sender, EventArgs e)
    {
        DataSource.ReloadDataSource();
    }

    /// <summary>
    /// Criteria passed to this collection source are ignored, so they do not change which cards are
    /// loaded.
    /// </summary>
    protected override void ApplyCriteriaCore(CriteriaOperator criteria)
    {
    }

    protected override object CreateCollection()
    {
        DataSource.ReloadDataSource();
        return DataSource;
    }
}
