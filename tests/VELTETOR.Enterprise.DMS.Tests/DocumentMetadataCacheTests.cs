using VELTETOR.Enterprise.DMS.Cache;
using Xunit;

namespace VELTETOR.Enterprise.DMS.Tests;

public class DocumentMetadataCacheTests
{
    /// <summary>
    /// One cache per process, as the application holds it: LiteDB keeps its file open.
    /// </summary>
    private static readonly Lazy<DocumentMetadataCache> _cache = new(() =>
    {
        TestSetup.EnsureConfigured();
        return new DocumentMetadataCache();
    });

    /// <summary>
    /// The LiteDB cache in the local app data folder keeps metadata and finds it again.
    /// </summary>
    [Fact]
    public void KeepsAndFindsMetadata()
    {
        var cache = _cache.Value;
        cache.DeleteAll();
        var document = new DocumentMetadata { Id = Guid.NewGuid(), FileName = "report.pdf", ContentHash = "h1" };
        cache.Create(document);
        document.IsDownloaded = true;
        cache.Update(document);

        Assert.StartsWith(TestSetup.AppDataFolder, cache.FilePath);
        DocumentMetadata? found = cache.Find(document.Id);
        Assert.NotNull(found);
        Assert.Equal(("report.pdf", "h1", true), (found.FileName, found.ContentHash, found.IsDownloaded));
        Assert.Single(cache.FindAll());

        cache.Delete(document);
        Assert.Null(cache.Find(document.Id));
    }

    /// <summary>
    /// Update of an unknown document throws unless asked not to, and then creates nothing.
    /// </summary>
    [Fact]
    public void UpdateOfUnknownDocument()
    {
        var cache = _cache.Value;
        var document = new DocumentMetadata { Id = Guid.NewGuid(), FileName = "unknown.txt" };

        Assert.Throws<InvalidOperationException>(() => cache.Update(document));
        cache.Update(document, throwExceptionIfNotFound: false);
        Assert.Null(cache.Find(document.Id));
    }
}
