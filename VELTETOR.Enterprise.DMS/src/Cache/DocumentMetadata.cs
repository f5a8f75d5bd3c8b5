/*
 * Describes one cached document record that LiteDB stores in a collection named after this type,
 * keyed by Id. Two flags record whether the document has been downloaded and uploaded.
 */
using LiteDB;
using System;

namespace VELTETOR.Enterprise.DMS.Cache;

public class DocumentMetadata
{
    [BsonIgnore()]
    public const string BsonIdPropertyKey = "_id";

    /// <summary>
    /// LiteDB uses this Guid as the document key. The cache's FindById, Upsert and Delete all match
    /// on it.
    /// </summary>
    [BsonId()]
    public Guid Id
    {
        get;
        set;
    }

    public string FileName
    {
        get;
        set;
    }

    public string LocalFilePath
    {
        get;
        set;
    } = string.Empty;

    public string ContentHash
    {
        get;
        set;
    } = string.Empty;

    public DateTimeOffset DateInsert
    {
        get;
        set;
    } = DateTimeOffset.UtcNow;

    public bool IsDownloaded
    {
        get;
        set;
    }

    public bool IsUploaded
    {
        get;
        set;
    }

    public override string ToString()
    {
        return $"Document(Id={Id}, FileName={FileName}, IsDownloaded={IsDownloaded}, IsUploaded={IsUploaded})";
    }
}
