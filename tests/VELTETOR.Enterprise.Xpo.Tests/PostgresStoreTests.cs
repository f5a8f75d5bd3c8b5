using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Xpo.Logger;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Configuration;
using VELTETOR.Xpo.Postgres;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

/// <summary>An asset: the root of a class hierarchy whose deletion is deferred (GCRecord).</summary>
[DeferredDeletion(true)]
public class TestAsset : ElrivioBaseObject
{
    public TestAsset(Session session) : base(session) { }

    private int id;
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private string name;
    [Size(50)]
    public string Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }

    private string line;
    [Size(20), Indexed]
    public string Line { get => line; set => SetPropertyValue(nameof(Line), ref line, value); }

    [Association("AssetGroupLinks-Asset")]
    public XPCollection<TestAssetGroupLink> GroupLinks => GetCollection<TestAssetGroupLink>(nameof(GroupLinks));
}

/// <summary>A machine: an asset with a table of its own for its power.</summary>
public sealed class TestMachine : TestAsset
{
    public TestMachine(Session session) : base(session) { }

    private decimal power;
    public decimal Power { get => power; set => SetPropertyValue(nameof(Power), ref power, value); }
}

/// <summary>A group of assets; assets and groups are linked many-to-many through link objects, as the project's models do.</summary>
public sealed class TestAssetGroup : ElrivioBaseObject
{
    public TestAssetGroup(Session session) : base(session) { }

    private int id;
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private string name;
    [Size(50)]
    public string Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }

    [Association("AssetGroupLinks-Group")]
    public XPCollection<TestAssetGroupLink> AssetLinks => GetCollection<TestAssetGroupLink>(nameof(AssetLinks));
}

public sealed class TestAssetGroupLink : ElrivioBaseObject
{
    public TestAssetGroupLink(Session session) : base(session) { }

    private int id;
    [Key(true)]
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private TestAsset asset;
    [Association("AssetGroupLinks-Asset")]
    public TestAsset Asset { get => asset; set => SetPropertyValue(nameof(Asset), ref asset, value); }

    private TestAssetGroup group;
    [Association("AssetGroupLinks-Group")]
    public TestAssetGroup Group { get => group; set => SetPropertyValue(nameof(Group), ref group, value); }
}

/// <summary>
/// The data layer of a program over PostgreSQL: the provider of 034 registered as 006 registers it, the model
/// built through ModelBuilder, a database of the test's own.
/// </summary>
public sealed class PostgresDataLayerFactory : ElrivioDataLayerFactory
{
    internal static string Database = string.Empty;

    protected override ConnectionString CreateConnectionString()
        => ConnectionString.Get($"XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres;Database={Database}");

    protected override void RegisterConnectionProviders()
    {
        if (!ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProvider))
            base.RegisterConnectionProviders();
    }

    public override IUnitOfWorkFactory CreateUnitOfWorkFactoryCore() => new TestUnitOfWorkFactory(this);

    protected override Type GetRoleType() => typeof(object);

    protected override Type GetUserType() => typeof(SecurityUserInMemory);

    protected override Type GetReportType() => typeof(object);

    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        TestItem.RegisterEntity(builder);
        var asset = builder.Entity<TestAsset>().TypeId(new Guid("a1f3c2d4-5b6e-4f70-8a91-b2c3d4e5f601"));
        asset.Constructor(x => new TestAsset(x.Session));
        builder.Entity<TestMachine>().Parent(asset).TypeId(new Guid("a1f3c2d4-5b6e-4f70-8a91-b2c3d4e5f602")).Constructor(x => new TestMachine(x.Session));
        builder.Entity<TestAssetGroup>().TypeId(new Guid("a1f3c2d4-5b6e-4f70-8a91-b2c3d4e5f603")).Constructor(x => new TestAssetGroup(x.Session));
        builder.Entity<TestAssetGroupLink>().TypeId(new Guid("a1f3c2d4-5b6e-4f70-8a91-b2c3d4e5f604")).Constructor(x => new TestAssetGroupLink(x.Session));
    }
}

/// <summary>
/// Against the PostgreSQL of the tests (127.0.0.1:5432, postgres/postgres): each test creates its database
/// through the unit-of-work factory (CreateDatabase, then UpdateDatabaseSchema in an update scope), as the
/// database builder does, and drops it.
/// </summary>
public class PostgresStoreTests
{
    private static IUnitOfWorkFactory Connect()
    {
        var factory = ElrivioDataLayerFactory.Create<PostgresDataLayerFactory>().CreateUnitOfWorkFactory();
        factory.LoginSystemUser();
        return factory;
    }

    private static void WithDatabase(Action<IUnitOfWorkFactory> test)
    {
        TestSetup.EnsureConfigured();
        PostgresDataLayerFactory.Database = "vt_xpo_" + Guid.NewGuid().ToString("N");
        // the update scope disposes the process-wide default layer and session, which the other tests' layer owns
        var (defaultLayer, defaultSession) = (XpoDefault.DataLayer, XpoDefault.Session);
        (XpoDefault.DataLayer, XpoDefault.Session) = (null, null);
        var factory = Connect();
        factory.CreateDatabase();
        try
        {
            using (factory.CreateUpdateDatabaseScope())
                factory.UpdateDatabaseSchema();
            test(factory);
        }
        finally
        {
            (XpoDefault.DataLayer, XpoDefault.Session) = (defaultLayer, defaultSession);
            factory.DropDatabase();
        }
    }

    /// <summary>
    /// The schema of the model is created; an object saved in one unit of work is found by key and by
    /// criteria through a second data layer (a second program), where a custom function without SQL form is
    /// evaluated on the loaded objects and an empty In list matches nothing; it is changed there and deleted, which marks its record (GCRecord).
    /// </summary>
    [Fact]
    public void ObjectsAreStoredInTheDatabaseAndSeenByAnotherDataLayer()
    {
        WithDatabase(first =>
        {
            var second = Connect();
            int id;
            using (var unitOfWork = first.CreateUnitOfWork())
            {
                var asset = new TestAsset(unitOfWork.Session) { Name = "Press", Line = "L1" };
                unitOfWork.CommitChanges();
                id = asset.Id;
            }

            using (var unitOfWork = second.CreateUnitOfWork())
            {
                var asset = unitOfWork.GetObjectByKey<TestAsset>(id);
                Assert.Equal("Press", asset.Name);
                Assert.Same(asset, unitOfWork.Session.FindObject<TestAsset>(CriteriaOperator.Parse("Line = ? And Not IsValidEmail(Name)", "L1")));
                Assert.Null(unitOfWork.Session.FindObject<TestAsset>(CriteriaOperator.Parse("Line = ? And IsValidEmail(Name)", "L1")));
                // an empty In list matches nothing, its negation everything
                var noLine = new InOperator(nameof(TestAsset.Line), Array.Empty<string>());
                Assert.Null(unitOfWork.Session.FindObject<TestAsset>(noLine));
                Assert.Same(asset, unitOfWork.Session.FindObject<TestAsset>(new UnaryOperator(UnaryOperatorType.Not, noLine)));
                asset.Name = "Press 2";
                unitOfWork.CommitChanges();
            }

            using (var unitOfWork = first.CreateUnitOfWork())
            {
                var asset = unitOfWork.GetObjectByKey<TestAsset>(id, true);
                Assert.Equal("Press 2", asset.Name);
                asset.Delete();
                unitOfWork.CommitChanges();
                Assert.Null(unitOfWork.GetObjectByKey<TestAsset>(id));
                Assert.NotNull(unitOfWork.Session.ExecuteScalar("select \"GCRecord\" from \"TestAsset\" where \"Id\" = @p0", new object[] { id }));
            }
        });
    }

    private sealed class SqlLog : ILogger
    {
        public List<string> Commands { get; } = new();
        public void Log(LogMessage message) => Commands.Add(message.MessageText);
        public void Log(LogMessage[] messages) => Commands.AddRange(messages.Select(m => m.MessageText));
        public int Count => Commands.Count;
        public int LostMessageCount => 0;
        public bool IsServerActive => true;
        public int Capacity => int.MaxValue;
        public void ClearLog() => Commands.Clear();
    }

    /// <summary>
    /// Objects of a class hierarchy (own tables) and links of a many-to-many association come back
    /// through another data layer; an XPView sums and counts per group in one grouped select.
    /// </summary>
    [Fact]
    public void HierarchyManyToManyAndGroupedViewRoundTrip()
    {
        WithDatabase(first =>
        {
            using (var unitOfWork = first.CreateUnitOfWork())
            {
                var group = new TestAssetGroup(unitOfWork.Session) { Name = "Presses" };
                foreach (var (name, line, power) in new[] { ("M1", "L1", 10m), ("M2", "L1", 5m), ("M3", "L2", 7m) })
                    new TestAssetGroupLink(unitOfWork.Session) { Group = group, Asset = new TestMachine(unitOfWork.Session) { Name = name, Line = line, Power = power } };
                new TestAsset(unitOfWork.Session) { Name = "Crane", Line = "L2" };
                unitOfWork.CommitChanges();
            }

            using (var unitOfWork = Connect().CreateUnitOfWork())
            {
                var group = unitOfWork.Session.FindObject<TestAssetGroup>(new BinaryOperator(nameof(TestAssetGroup.Name), "Presses"));
                Assert.Equal(new[] { "M1", "M2", "M3" }, group.AssetLinks.Select(l => l.Asset.Name).OrderBy(n => n));
                var machine = Assert.IsType<TestMachine>(unitOfWork.Session.FindObject<TestAsset>(CriteriaOperator.Parse("Power = 5")));
                Assert.Same(group, machine.GroupLinks.Single().Group);
                Assert.Equal("M3", unitOfWork.Session.FindObject<TestAssetGroupLink>(CriteriaOperator.Parse("Asset.Line = 'L2' And Group.Name = 'Presses'")).Asset.Name);
                Assert.Equal(4, unitOfWork.Query<TestAsset>().Count());

                var log = new SqlLog();
                var transport = LogManager.Transport;
                LogManager.SetTransport(log);
                var view = new XPView(unitOfWork.Session, typeof(TestMachine));
                view.AddProperty("Line", "Line", true, true, SortDirection.Ascending);
                view.AddProperty("Power", "Sum([Power])");
                view.AddProperty("Count", "Count()");
                var records = view.Cast<ViewRecord>().Select(r => ((string)r["Line"], (decimal)r["Power"], (int)r["Count"])).ToArray();
                LogManager.SetTransport(transport);
                Assert.Equal(new[] { ("L1", 15m, 2), ("L2", 7m, 1) }, records);
                Assert.Contains(log.Commands, c => c.Contains("group by"));
            }
        });
    }

    /// <summary>
    /// Direct SQL of the session reads the rows the session wrote, and what it writes is read back by the
    /// objects.
    /// </summary>
    [Fact]
    public void DirectSqlSeesTheRowsOfTheSession()
    {
        WithDatabase(factory =>
        {
            using var unitOfWork = factory.CreateUnitOfWork();
            var item = new TestItem(unitOfWork.Session) { Name = "Valve", Code = "V1", Amount = 3.5m, Duration = TimeSpan.FromMinutes(2) };
            unitOfWork.CommitChanges();

            var row = unitOfWork.Session.ExecuteQuery("select \"Name\", \"Amount\" from \"TestItem\" where \"Id\" = @p0", new object[] { item.Id }).ResultSet[0].Rows.Single();
            Assert.Equal(new object[] { "Valve", 3.5m }, row.Values);
            Assert.Equal(1, unitOfWork.Session.ExecuteNonQuery("update \"TestItem\" set \"Amount\" = @p0 where \"Id\" = @p1", new object[] { 4.5m, item.Id }));
            unitOfWork.Session.Reload(item);
            Assert.Equal((4.5m, TimeSpan.FromMinutes(2)), (item.Amount, item.Duration));
        });
    }

    /// <summary>
    /// DateTimeDiffInTimeSpan runs in the database as a number of seconds, as time spans are stored, and
    /// compares with them.
    /// </summary>
    [Fact]
    public void DateTimeDiffInTimeSpanComparesWithAStoredTimeSpan()
    {
        WithDatabase(factory =>
        {
            using var unitOfWork = factory.CreateUnitOfWork();
            var moment = new DateTime(2024, 1, 10, 12, 0, 0);
            var item = new TestItem(unitOfWork.Session) { Name = "Timer", Code = "T1", Moment = moment, Duration = TimeSpan.FromMinutes(90) };
            new TestItem(unitOfWork.Session) { Name = "Timer", Code = "T2", Moment = moment, Duration = TimeSpan.FromMinutes(91) };
            unitOfWork.CommitChanges();

            var select = new SelectStatement(unitOfWork.Session.GetClassInfo<TestItem>().Table, "N0");
            select.Operands.Add(new QueryOperand("Id", "N0"));
            select.Condition = new BinaryOperator(new FunctionOperator("DateTimeDiffInTimeSpan", new QueryOperand("Moment", "N0"), new OperandValue(moment.AddMinutes(90))), new QueryOperand("Duration", "N0"), BinaryOperatorType.GreaterOrEqual);
            Assert.Equal(new object[] { item.Id }, unitOfWork.DataLayer.SelectData(select).ResultSet[0].Rows.Single().Values);
        });
    }

    /// <summary>
    /// Updating the schema of a database that lacks a column of the model adds the column and keeps the
    /// rows.
    /// </summary>
    [Fact]
    public void SecondSchemaUpdateAddsMissingColumnAndKeepsRows()
    {
        WithDatabase(factory =>
        {
            using (var unitOfWork = factory.CreateUnitOfWork())
            {
                new TestItem(unitOfWork.Session) { Name = "Gauge", Code = "G1", Amount = 1m };
                unitOfWork.CommitChanges();
                unitOfWork.Session.ExecuteNonQuery("alter table \"TestItem\" drop column \"Json\"");
            }

            using (factory.CreateUpdateDatabaseScope())
                factory.UpdateDatabaseSchema();

            using (var unitOfWork = factory.CreateUnitOfWork())
            {
                var item = unitOfWork.Query<TestItem>().Single();
                Assert.Equal(("Gauge", null), (item.Name, item.Json));
                item.Json = "{}";
                unitOfWork.CommitChanges();
            }
        });
    }

    /// <summary>
    /// A change committed over a change made meanwhile by another unit of work fails the optimistic lock check;
    /// nothing of that commit is written.
    /// </summary>
    [Fact]
    public void ConcurrentChangeFailsTheLockCheckAndRollsBack()
    {
        WithDatabase(factory =>
        {
            int id;
            using (var unitOfWork = factory.CreateUnitOfWork())
            {
                var item = new TestItem(unitOfWork.Session) { Name = "Pump", Code = "P1", Amount = 1m };
                unitOfWork.CommitChanges();
                id = item.Id;
            }

            using var late = factory.CreateUnitOfWork();
            var lateItem = late.GetObjectByKey<TestItem>(id);
            using (var early = factory.CreateUnitOfWork())
            {
                early.GetObjectByKey<TestItem>(id).Amount = 2m;
                early.CommitChanges();
            }

            lateItem.Amount = 3m;
            new TestItem(late.Session) { Name = "Fan", Code = "F1" };
            Assert.ThrowsAny<LockingException>(() => late.CommitChanges());
            using var reading = factory.CreateUnitOfWork();
            Assert.Equal(new[] { 2m }, reading.Query<TestItem>().Select(x => x.Amount).ToArray());
        });
    }
}
