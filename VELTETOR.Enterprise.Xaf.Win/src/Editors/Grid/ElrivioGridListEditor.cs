using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors;

/// <summary>
/// The grid list editor of the application's list views (registered for every object type and for tree
/// nodes): an <see cref="ElrivioGridControl"/> showing the list view's collection in an
/// <see cref="Grid.ElrivioGridView"/>, which reaches the collection source, the object space and the
/// application through this editor.
/// </summary>
public class ElrivioGridListEditor : GridListEditor, IComplexListEditor
{
    private CollectionSourceBase collectionSource;

    public ElrivioGridListEditor(IModelListView model) : base(model)
    {
    }

    /// <summary>
    /// The field name of the column focused when the grid is first shown (from the list view's model).
    /// </summary>
    public string InitFocusedColumn { get; set; }

    public ElrivioGridView ElrivioGridView => GridView as ElrivioGridView;

    public BaseWinApplication XafApplication { get; private set; }

    /// <summary>
    /// The type of the listed objects: the collection source's, else the model class's.
    /// </summary>
    public ElrivioTypeInfo TypeInfo => (collectionSource?.ObjectTypeInfo ?? Model?.ModelClass?.TypeInfo) is { } typeInfo ? XpoCache.FindTypeInfo(typeInfo.Type) : null;

    public void Setup(CollectionSourceBase collectionSource, XafApplication application)
    {
        this.collectionSource = collectionSource;
        XafApplication = application as BaseWinApplication;
    }

    public CollectionSourceBase GetCollectionSource() => collectionSource;

    /// <summary>
    /// The data access mode of the collection source; null before <see cref="Setup"/>.
    /// </summary>
    public CollectionSourceDataAccessMode? GetDataAccessMode() => collectionSource?.DataAccessMode;

    public IElrivioObjectSpace GetCurrentObjectSpace() => collectionSource?.ObjectSpace?.ToElrivioObjectSpace();

    protected override GridControl CreateGridControl() => new ElrivioGridControl(this);

    protected override ColumnView CreateGridViewCore() => new ElrivioGridView(this);
}
