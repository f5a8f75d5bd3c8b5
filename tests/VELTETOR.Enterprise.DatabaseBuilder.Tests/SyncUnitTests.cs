using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.DatabaseBuilder.Tests;

// A sync unit of a program: document types from a table of another system.
public sealed class DocumentTypeSyncUnit : BaseSyncUnit
{
    public DocumentTypeSyncUnit(SyncUnitProcessor processor) : base(processor) { }

    public override Type TargetType => typeof(DocumentType);
    public override TypesSyncUnitMethod TypeSyncUnitMethod => TypesSyncUnitMethod.SyncOneTable;
    protected override string GetSQLScript(IElrivioSession session) => "SELECT \"IdOriginal\", \"Code\", \"Name\" FROM src_document_type";
    protected override string GetValidationSQLScript() => GetSQLScript(null!);
    public override string NameParamSQLColumn() => null!;
}

public class SyncUnitTests
{
    /// <summary>
    /// SyncUnitProcessor reads the unit's SQL on the database and imports or updates the rows into objects
    /// of the target type; each completed run is recorded in SyncUnitInfo under the next run index.
    /// </summary>
    [Fact]
    public void SyncUnitProcessorSyncsRowsIntoObjects()
    {
        using var database = new TestDatabase();
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        using var adoWrapper = database.Factory.CreateAdoWrapper();
        adoWrapper.ExecuteNonQuery("CREATE TABLE src_document_type (\"IdOriginal\" text, \"Code\" text, \"Name\" text);" +
            "INSERT INTO src_document_type VALUES ('dt1', 'INV', 'Invoice'), ('dt2', 'ORD', 'Order')");

        using (var processor = new SyncUnitProcessor(database.Factory, adoWrapper))
            Assert.True(processor.Start(typeof(DocumentTypeSyncUnit)));
        adoWrapper.ExecuteNonQuery("UPDATE src_document_type SET \"Name\" = 'Purchase order' WHERE \"IdOriginal\" = 'dt2'");
        using (var processor = new SyncUnitProcessor(database.Factory, adoWrapper))
            Assert.True(processor.Start(typeof(DocumentTypeSyncUnit)));

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        Assert.Equal(new[] { "dt1:Invoice", "dt2:Purchase order" },
            unitOfWork.Query<DocumentType>().Select(x => x.IdOriginal + ":" + x.Name).OrderBy(x => x));
        var info = Assert.Single(unitOfWork.Query<SyncUnitInfo>());
        Assert.Equal((2, false), (info.IndexSyncUnitInfo, info.IsError));
    }
}
