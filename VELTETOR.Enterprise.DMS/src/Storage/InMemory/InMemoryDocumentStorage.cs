/*
 * Keeps document content and thumbnails in process memory, in a dictionary keyed by content hash.
 * EnsureStorage must run before any read or SaveData, because the dictionary starts null and those
 * methods use it directly. DropStorage in Full mode sets it back to null. The async members call
 * the synchronous ones and return completed tasks. Retention works in three steps:
 * MarkDataForRetentionCheck stamps rows with the current time, GetDataRetentionCheckAsync lists
 * the hashes whose stamp is old enough, and HandleDataRetentionCheckAsync removes or unmarks those
 * rows according to the caller's verdict.
 */
using System.Runtime.CompilerServices;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.DMS.Storage.InMemory;

/// <summary>
/// Document storage in memory.
/// </summary>
public class InMemoryDocumentStorage : IDocumentStorage
{
    /// <inheritdoc/>
    public DocumentStorageType StorageType => DocumentStorageType.InMemory;

    /// <summary>
    /// Stays null until EnsureStorage runs. Each row holds the content, the thumbnail and the
    /// retention stamp for one hash.
    /// </summary>
    private Dictionary<string, InMemoryFileData> Rows { get; set; } = null;

    /// <inheritdoc/>
    public void EnsureStorage()
    {
        // The ??= operator keeps an existing dictionary, so repeated calls do not discard stored
        // rows.
        Rows ??= [];
    }

    /// <inheritdoc/>
    public byte[] GetContent(string contentHash)
    {
        // An unknown hash yields null rather than an exception.
        return Rows.TryGetValue(contentHash, out var item) ? item.Content : null;
    }

    /// <inheritdoc/>
    public Task<byte[]> GetContentAsync(string contentHash, CancellationToken cancellationToken = default)
        => Task.FromResult(GetContent(contentHash));

    /// <inheritdoc/>
    public IEnumerable<ReadOnlyMemory<byte>> GetContentBatch(string contentHash, int batchSize = 2 * 1024 * 1024)
    {
        // The batchSize argument is not used. Whole content comes back as a single chunk, and
        // nothing is yielded for an unknown hash.
        var content = GetContent(contentHash);
        if (content != null)
        {
            yield return new ReadOnlyMemory<byte>(content);
        }
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<ReadOnlyMemory<byte>> GetContentBatchAsync(string contentHash, int batchSize = 2 * 1024 * 1024, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var content = await GetContentAsync(contentHash, cancellationToken);

        if (content != null)
        {
            yield return new ReadOnlyMemory<byte>(content);
        }
    }

    /// <inheritdoc/>
    public Dictionary<string, byte[]> GetContents(ICollection<string> contentHashList)
    {
        var result = new Dictionary<string, byte[]>();
        if (contentHashList != null)
        {
            foreach (var contentHash in contentHashList)
            {
                // Hashes with no row still get a key with a null value, and a duplicate hash
                // writes the same key again. A null list gives an empty dictionary.
                result[contentHash] = GetContent(contentHash);
            }
        }
        return result;
    }

    /// <inheritdoc/>
    public Task<Dictionary<string, byte[]>> GetContentsAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default)
        => Task.FromResult(GetContents(contentHashList));

    /// <inheritdoc/>
    public byte[] GetThumbnail(string contentHash)
    {
        return Rows.TryGetValue(contentHash, out var item) ? item.Thumbnail : null;
    }

    /// <inheritdoc/>
    public Task<byte[]> GetThumbnailAsync(string contentHash, CancellationToken cancellationToken = default)
        => Task.FromResult(GetThumbnail(contentHash));

    /// <inheritdoc/>
    public Dictionary<string, byte[]> GetThumbnails(ICollection<string> contentHashList)
    {
        var result = new Dictionary<string, byte[]>();
        if (contentHashList != null)
        {
            foreach (var contentHash in contentHashList)
            {
                result[contentHash] = GetThumbnail(contentHash);
            }
        }
        return result;
    }

    /// <inheritdoc/>
    public Task<Dictionary<string, byte[]>> GetThumbnailsAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default)
        => Task.FromResult(GetThumbnails(contentHashList));

    /// <inheritdoc/>
    public void SaveData(string contentHash, byte[] content, byte[] thumbnail = null)
    {
        if (!Rows.TryGetValue(contentHash, out var item))
        {
            item = new InMemoryFileData()
            {
                ContentHash = contentHash
            };
            Rows[contentHash] = item;
        }
        // Both fields are overwritten. Saving without a thumbnail clears any earlier thumbnail,
        // while the retention stamp is left unchanged.
        item.Content = content;
        item.Thumbnail = thumbnail;
    }

    /// <inheritdoc/>
    public void DropStorage(DocumentStorageDropMode mode)
    {
        switch (mode)
        {
            case DocumentStorageDropMode.Full:
                // After a Full drop, reads and saves fail until EnsureStorage creates a new
                // dictionary.
                Rows = null;
                break;
            case DocumentStorageDropMode.Lite:
                // Lite mode empties the rows but keeps the dictionary usable. Any other mode does
                // nothing.
                Rows?.Clear();
                break;
        }
    }

    /// <inheritdoc/>
    public void MarkDataForRetentionCheck(ICollection<string> contentHashList)
    {
        if (Rows.IsNullOrEmpty()) { return; }
        // Every row marked in this call gets the same timestamp. Hashes without a row are skipped.
        var date = DateTimeProvider.Now;
        foreach (var contentHash in contentHashList)
        {
            if (Rows.TryGetValue(contentHash, out var row))
            {
                row.RetentionCheckRequested = date;
            }
        }
    }

    /// <inheritdoc/>
    public Task MarkDataForRetentionCheckAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default)
    {
        MarkDataForRetentionCheck(contentHashList);
        return Task.CompletedTask;
    }
    
    /// <inheritdoc/>
    public Task<ICollection<string>> GetDataRetentionCheckAsync(TimeSpan retentionInterval, int maxCount = 1000, CancellationToken cancellationToken = default)
    {
        // Rows stamped at or before this cutoff qualify. For example, with a one-day interval, a
        // row marked two days ago is returned, but one marked an hour ago is not.
        var retentionCheck = DateTimeProvider.Now.Add(retentionInterval.ToNegative());
        // If the dictionary is null, the task's result is null rather than an empty list. Take
        // caps the count at maxCount, and the order follows dictionary enumeration.
        return Task.FromResult<ICollection<string>>(Rows?
            .Values
            .Where(x => x.RetentionCheckRequested is { } time && time <= retentionCheck)
            .Select(x => x.ContentHash)
            .Take(maxCount)
            .ToList());
    }
    
    /// <inheritdoc/>
    public Task HandleDataRetentionCheckAsync(Dictionary<string, bool> result, CancellationToken cancellationToken = default)
    {
        if (Rows.IsNullOrEmpty()) { return Task.CompletedTask; }
        foreach (var item in result)
        {
            if (Rows.TryGetValue(item.Key, out var row))
            {
                // A true verdict deletes the row along with its content. A false verdict clears
                // the stamp, so the row is not listed again until it is marked again. Keys without
                // a row are ignored.
                if (item.Value)
                {
                    Rows.Remove(item.Key);
                }
                else
                {
                    row.RetentionCheckRequested = null;
                }
            }
        }
        return Task.CompletedTask;
    }
}
