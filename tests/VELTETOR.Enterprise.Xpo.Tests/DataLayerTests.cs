using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo.DB.ConnectionProviders;
using VELTETOR.Utils;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

public class DataLayerTests
{
    /// <summary>
    /// Create builds the dictionary through ModelBuilder from the configured in-memory
    /// connection string and gives units of work over it.
    /// </summary>
    [Fact]
    public void CreateBuildsModelAndGivesUnitsOfWork()
    {
        var dataLayer = TestSetup.DataLayer;

        Assert.Equal(DatabaseProviderType.InMemory, dataLayer.DatabaseProvider);
        var entity = dataLayer.XpoDictionary.FindEntityByType<TestItem>();
        Assert.NotNull(entity);
        Assert.Equal(new Guid("5b1d6a0e-2f4c-4b8e-9a1f-0c3e7d2a9b11"), entity.TypeId);
        Assert.Same(entity.XPClassInfo, dataLayer.XpoDictionary.XPDictionary.GetClassInfo(typeof(TestItem)));

        using var unitOfWork = TestSetup.UnitOfWorkFactory.CreateUnitOfWork();
        Assert.False(unitOfWork.IsNested);
        Assert.NotNull(unitOfWork.ObjectSpace);
        Assert.Same(dataLayer.GetDataLayer(), unitOfWork.DataLayer);
    }

    /// <summary>
    /// With "Data Source=" the in-memory store is written to and read from that XML file.
    /// </summary>
    [Fact]
    public void DataSourceFileIsReadByTheNextDataLayer()
    {
        _ = TestSetup.DataLayer;
        string name = TestSetup.Unique("file");
        var first = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var unitOfWorkFactory = first.CreateUnitOfWorkFactory();
        using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
        {
            new TestItem(unitOfWork.Session) { Name = name, Code = name, Amount = 12.5m };
            unitOfWork.CommitChanges();
        }

        first.SaveToInMemoryDataStore();

        Assert.True(new FileInfo(TestSetup.DataFile).Length > 0);
        var second = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        using var reading = second.CreateUnitOfWorkFactory().CreateUnitOfWork();
        var stored = reading.Session.FindObject<TestItem>(new BinaryOperator(nameof(TestItem.Name), name));
        Assert.NotNull(stored);
        Assert.Equal(12.5m, stored.Amount);
    }

    /// <summary>
    /// The file name ends at the semicolon after it, so parameters that follow Data Source are no
    /// part of it.
    /// </summary>
    [Fact]
    public void DataSourceFileNameEndsAtItsSemicolon()
    {
        string file = Path.Combine(Path.GetTempPath(), TestSetup.Unique("ds") + ".xml");
        new InMemoryDataStore(AutoCreateOption.DatabaseAndSchema, false).WriteXml(file);

        var store = ElrivioInMemoryDataStoreProvider.CreateProvider($"{ElrivioInMemoryDataStoreProvider.XpoConnectionString};Data Source={file};CaseSensitive=False;", AutoCreateOption.DatabaseAndSchema, out _);

        Assert.NotNull(store);
        File.Delete(file);
    }

    /// <summary>
    /// Disposing another data layer leaves the process-wide XpoDefault layer, which the
    /// shared data layer owns, and its units of work keep working.
    /// </summary>
    [Fact]
    public void DisposingAnotherDataLayerKeepsTheDefaultLayer()
    {
        _ = TestSetup.DataLayer.GetDataLayer();
        var defaultLayer = XpoDefault.DataLayer;
        Assert.NotNull(defaultLayer);

        using (var other = ElrivioDataLayerFactory.Create<TestDataLayerFactory>())
        {
            _ = other.GetDataLayer();
        }

        Assert.Same(defaultLayer, XpoDefault.DataLayer);
        string name = TestSetup.Unique("keep");
        using var unitOfWork = TestSetup.UnitOfWorkFactory.CreateUnitOfWork();
        new TestItem(unitOfWork.Session) { Name = name, Code = name };
        unitOfWork.CommitChanges();
    }
}
