/*
 * Contract for a content store keyed by content hash. Each hash holds a content blob and an
 * optional thumbnail. Reads come in single, multi-hash dictionary and chunked streaming forms,
 * each with an async variant. Retention works in steps: hashes are marked, those marked long
 * enough ago are fetched with GetDataRetentionCheckAsync, and a per-hash verdict is handed back to
 * HandleDataRetentionCheckAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.DMS;

public interface IDocumentStorage
{
    DocumentStorageType StorageType { get; }

    void EnsureStorage();

    void DropStorage(DocumentStorageDropMode mode);

    /// <summary>
    /// SaveData writes content and an optional thumbnail under contentHash. The ADO implementations
    /// overwrite any existing row for that hash.
    /// </summary>
    void SaveData(string contentHash, byte[] content, byte[]? thumbnail = null);
    byte[]? GetContent(string contentHash);
    Task<byte[]?> GetContentAsync(string contentHash, CancellationToken cancellationToken = default);
    Dictionary<string, byte[]> GetContents(ICollection<string> contentHashList);
    Task<Dictionary<string, byte[]>> GetContentsAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default);
    /// <summary>
    /// The default batchSize of 2097152 is 2 × 1024 × 1024. The content comes back as a sequence of
    /// chunks instead of one array.
    /// </summary>
    IEnumerable<ReadOnlyMemory<byte>> GetContentBatch(string contentHash, int batchSize = 2097152);
    IAsyncEnumerable<ReadOnlyMemory<byte>> GetContentBatchAsync(string contentHash, int batchSize = 2097152, CancellationToken cancellationToken = default);

    byte[]? GetThumbnail(string contentHash);
    Task<byte[]?> GetThumbnailAsync(string contentHash, CancellationToken cancellationToken = default);
    Dictionary<string, byte[]> GetThumbnails(ICollection<string> contentHashList);
    Task<Dictionary<string, byte[]>> GetThumbnailsAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default);

    void MarkDataForRetentionCheck(ICollection<string> contentHashList);
    Task MarkDataForRetentionCheckAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns at most maxCount hashes whose retention mark is older than retentionInterval.
    /// </summary>
    Task<ICollection<string>> GetDataRetentionCheckAsync(TimeSpan retentionInterval, int maxCount = 1000, CancellationToken cancellationToken = default);
    /// <summary>
    /// result maps each content hash to a boolean verdict from the caller's retention check.
    /// </summary>
    Task HandleDataRetentionCheckAsync(Dictionary<string, bool> result, CancellationToken cancellationToken = default);
}
