/*
 * Keeps document metadata in a LiteDB file named DMS.db, inside a "dms" folder under the local
 * application data path. The database opens lazily: every lookup and write goes through
 * GetStorage, which calls Initialize first, so callers need no explicit setup. Each write commits
 * right after the change. Initialize creates the folder and removes an old "DMSCache" folder
 * before it opens the file.
 */
using System;
using System.IO;
using LiteDB;
using System.Collections.Generic;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.DMS.Cache;

public class DocumentMetadataCache
{
    private readonly string _localAppDataPath;
    private LiteDatabase? _storage;

    public string FilePath
    {
        get;
    }

    public string DirectoryPath
    {
        get;
    }

    public bool IsInitialized
    {
        get;
        private set;
    }

    public DocumentMetadataCache()
    {
        _localAppDataPath = AppConfigManager.GetLocalAppDataPath();
        DirectoryPath = Path.Combine(_localAppDataPath, "dms");
        FilePath = Path.Combine(DirectoryPath, "DMS.db");
    }

    /// <summary>
    /// Runs only once per instance, guarded by IsInitialized. Steps run in order: the directory
    /// must exist before LiteDatabase can create the file inside it.
    /// </summary>
    public void Initialize()
    {
        if (!IsInitialized)
        {
            EnsureDirectory(DirectoryPath);
            DeleteLegacyDirectory();
            _storage = new LiteDatabase(FilePath);
            IsInitialized = true;
        }
    }

    private void EnsureDirectory(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
    }

    /// <summary>
    /// Deletes the "DMSCache" folder and everything in it. Any failure is swallowed, so a locked or
    /// missing folder never stops initialization.
    /// </summary>
    private void DeleteLegacyDirectory()
    {
        try
        {
            string path = Path.Combine(_localAppDataPath, "DMSCache");
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch
        {
            // Ignore
        }
    }

    /// <summary>
    /// Calls Initialize first, which is why the null-forgiving access to _storage holds.
    /// </summary>
    private LiteDatabase GetStorage()
    {
        Initialize();
        return _storage!;
    }

    private ILiteCollection<DocumentMetadata> GetMetadataCollection()
    {
        return GetStorage().GetCollection<DocumentMetadata>();
    }

    public DocumentMetadata? Find(Guid documentId)
    {
        return GetMetadataCollection().FindById(documentId);
    }

    public IEnumerable<DocumentMetadata> FindAll()
    {
        return GetMetadataCollection().FindAll();
    }

    /// <summary>
    /// Uses Upsert, so creating a record whose Id already exists overwrites it instead of failing.
    /// </summary>
    public void Create(DocumentMetadata metadata)
    {
        GetMetadataCollection().Upsert(metadata);
        GetStorage().Commit();
    }

    /// <summary>
    /// Only overwrites a record that Find reports as present. When it is missing, the method either
    /// throws or, with throwExceptionIfNotFound false, does nothing.
    /// </summary>
    public void Update(DocumentMetadata metadata, bool throwExceptionIfNotFound = true)
    {
        var collection = GetMetadataCollection();
        if (Find(metadata.Id) != null)
        {
            collection.Upsert(metadata);
            GetStorage().Commit();
        }
        else if (throwExceptionIfNotFound)
        {
            throw new InvalidOperationException($"Document with id '{metadata.Id}' was not found in the cache and cannot be updated.");
        }
    }

    public void Delete(DocumentMetadata metadata)
    {
        GetMetadataCollection().Delete(metadata.Id);
        GetStorage().Commit();
    }

    public void DeleteAll()
    {
        GetMetadataCollection().DeleteAll();
        GetStorage().Commit();
    }
}
