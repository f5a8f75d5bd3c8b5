using VELTETOR.Data;
using VELTETOR.Utils.Configuration;
using Xunit;

namespace VELTETOR.Enterprise.DMS.Tests;

public class DocumentStorageTests
{
    public DocumentStorageTests() => TestSetup.EnsureConfigured();

    public static TheoryData<DocumentStorageType> Stores()
    {
        var data = new TheoryData<DocumentStorageType> { DocumentStorageType.InMemory, DocumentStorageType.Postgres };
#if NET
        data.Add(DocumentStorageType.Sqlite);
#endif
        return data;
    }

    private static ConnectionString NewConnectionString(DocumentStorageType type) => type switch
    {
        DocumentStorageType.InMemory => ConnectionString.Get("Data Source=dms_" + Guid.NewGuid().ToString("N"), "InMemoryDataStore"),
        DocumentStorageType.Postgres => TestSetup.NewPostgres(),
        DocumentStorageType.Sqlite => ConnectionString.Get("Data Source=" + Path.Combine(Path.GetTempPath(), $"vt_dms_{Guid.NewGuid():N}.db"), "Microsoft.Data.Sqlite"),
        _ => throw new NotSupportedException(type.ToString()),
    };

    /// <summary>
    /// The store set up for a connection string keeps, reads, lists and deletes a
    /// document's content and thumbnail.
    /// </summary>
    [Theory]
    [MemberData(nameof(Stores))]
    public async Task StoresReadsListsAndDeletesDocuments(DocumentStorageType type)
    {
        DocumentStorageRepository.Setup(NewConnectionString(type));
        IDocumentStorage storage = DocumentStorageRepository.GetStorage();
        Assert.Equal(type, storage.StorageType);
        storage.EnsureStorage();
        try
        {
            storage.SaveData("h1", [1, 2, 3], [7]);
            storage.SaveData("h2", [4, 5, 6, 7, 8]);
            storage.SaveData("h1", [1, 2, 3, 4], [9]);

            Assert.Equal([1, 2, 3, 4], storage.GetContent("h1"));
            Assert.Equal([9], await storage.GetThumbnailAsync("h1"));
            Assert.Equal([4, 5, 6, 7, 8], await storage.GetContentAsync("h2"));
            Assert.Equal([4, 5, 6, 7, 8], storage.GetContentBatch("h2", 2).SelectMany(chunk => chunk.ToArray()));
            Assert.Null(storage.GetContent("missing"));

            var contents = storage.GetContents(["h1", "h2", "missing"]);
            Assert.Equal([1, 2, 3, 4], contents["h1"]);
            Assert.Equal([4, 5, 6, 7, 8], contents["h2"]);
            Assert.Null(contents["missing"]);
            Assert.Equal([9], (await storage.GetThumbnailsAsync(["h1", "h2"]))["h1"]);

            // Deleting goes through the retention check: true deletes, false only clears the mark.
            await storage.MarkDataForRetentionCheckAsync(["h1", "h2"]);
            await Task.Delay(1100); // the PostgreSQL column keeps whole seconds
            Assert.Equal(["h1", "h2"], (await storage.GetDataRetentionCheckAsync(TimeSpan.Zero)).OrderBy(x => x));
            Assert.Single(await storage.GetDataRetentionCheckAsync(TimeSpan.Zero, 1));
            await storage.HandleDataRetentionCheckAsync(new() { ["h1"] = false, ["h2"] = true });

            Assert.Null(storage.GetContent("h2"));
            Assert.Equal([1, 2, 3, 4], storage.GetContent("h1"));
            Assert.Empty(await storage.GetDataRetentionCheckAsync(TimeSpan.Zero));
        }
        finally
        {
            storage.DropStorage(DocumentStorageDropMode.DropStorage);
        }
    }

    /// <summary>
    /// The modes 015 passes: DropStorage takes the storage's own database, DropStorageData only its
    /// schema; a storage sharing the main database only loses its table.
    /// </summary>
    [Theory]
    [InlineData(false, DocumentStorageDropMode.DropStorage, false)]
    [InlineData(false, DocumentStorageDropMode.DropStorageData, true)]
    [InlineData(true, DocumentStorageDropMode.DropStorage, true)]
    public void DropModeDecidesWhatOfThePostgresStorageGoes(bool inMainDatabase, DocumentStorageDropMode mode, bool databaseRemains)
    {
        ConnectionString connectionString = inMainDatabase ? AppConfigManager.GetMainDatabaseConnectionString() : TestSetup.NewPostgres();
        DocumentStorageRepository.Setup(connectionString);
        IDocumentStorage storage = DocumentStorageRepository.GetStorage();
        storage.EnsureStorage();
        using IAdoWrapper ado = AdoWrapperRepository.Create(connectionString);
        try
        {
            if (inMainDatabase)
            {
                ado.ExecuteNonQuery("CREATE TABLE app_data (id int)");
            }
            storage.SaveData("h1", [1]);

            storage.DropStorage(mode);

            Assert.Equal(databaseRemains, ado.DatabaseExists());
            if (databaseRemains)
            {
                ado.ClearAllPools();
                Assert.Equal(inMainDatabase ? 1 : 0, ado.GetScalarInt32("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'public'"));
            }
        }
        finally
        {
            ado.DropDatabase();
        }
    }

    /// <summary>
    /// An existing DMS table of another shape is reported, not used or replaced.
    /// </summary>
    [Fact]
    public void ExistingTableOfWrongShapeIsRefused()
    {
        ConnectionString connectionString = TestSetup.NewPostgres();
        using IAdoWrapper ado = AdoWrapperRepository.Create(connectionString);
        ado.EnsureDatabase();
        try
        {
            ado.ExecuteNonQuery(@"CREATE TABLE ""DMS_Storage_FileData"" (""Id"" int PRIMARY KEY, ""Content"" text)");
            DocumentStorageRepository.Setup(connectionString);

            var error = Assert.Throws<InvalidOperationException>(() => DocumentStorageRepository.GetStorage().EnsureStorage());
            Assert.Contains("Invalid DocumentStorage (DMS) schema", error.Message);
        }
        finally
        {
            ado.DropDatabase();
        }
    }

    [Fact]
    public void ProviderWithoutStoreIsRefused()
    {
        var oracle = ConnectionString.Get("Data Source=vt_dms_oracle", "Oracle.ManagedDataAccess.Client");
        Assert.Throws<NotSupportedException>(() => DocumentStorageRepository.Setup(oracle));
    }
}
