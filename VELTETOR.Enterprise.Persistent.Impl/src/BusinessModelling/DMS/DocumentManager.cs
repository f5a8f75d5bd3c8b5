using System.ComponentModel;
using System.Linq.Expressions;


using System.Security.Cryptography;
using DevExpress.Xpo;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Drawing;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils;


namespace VELTETOR.Enterprise.BusinessModelling.DMS
{
    /// <summary>
    /// Provides functionality for managing document uploads, including creating documents with associated files or
    /// links, and handling file content and thumbnails.
    /// </summary>
    /// <remarks>The <see cref="DocumentManager"/> class supports operations for creating and managing
    /// documents with files or links, generating thumbnails, and storing document content. It is designed to integrate
    /// with systems that use <c>IElrivioSession</c> for session management.</remarks>
    public class DocumentManager : IDmsXpoService
    {

        /// <summary>
        /// Default batch size for content streaming: 2097152 bytes = 2 * 1024 * 1024, so each batch
        /// is 2 MiB.
        /// </summary>
        public const int BATCH_SIZE = 2097152;

        /// <summary>
        /// Creates a new instance of a Document that is link using the specified session and URL.
        /// </summary>
        /// <param name="session">The session in which the document will be created. Cannot be null.</param>
        /// <param name="url">The URL representing the location of the document to upload. Cannot be null or empty.</param>
        /// <returns>A Document object representing the created document.</returns>
        public static Document CreateLink(IElrivioSession session, string url, string? name = null)
        {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            ElrivioArgumentException.ThrowIfNullOrEmpty(url, nameof(url));

            Document document = Document.CreateInstance(session);
            document.IsLink = true;
            document.Url = url;
            document.Name = name;
            // A link counts as uploaded at once because it has no stored content; the content and
            // thumbnail getters still reject it through IsLink.
            document.IsUploaded = true;
            document.DateCreated = DateTimeProvider.Now;
            document.HasThumbnail = false;

            // An empty or whitespace name falls back to the URL, so a link always has a
            // displayable name.
            if (string.IsNullOrWhiteSpace(document.Name))
            {
                document.Name = document.Url;
            }

            // FileExtension is not set here, so the lookup gets whatever the new instance holds,
            // and FileType and MimeType normally come out as the empty defaults.
            UpdateMetadataFromFileExtension(document);
            return document;
        }



        /// <summary>
        /// Creates a new document from a file. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="session">The session in which the document will be created. Cannot be null.</param>
        /// <param name="filePath">The path to the file to be uploaded. Must be a valid, readable file; cannot be null, empty, or consist
        /// only of whitespace.</param>
        /// <returns>A Document object representing the uploaded file.</returns>
        public static Document CreateFromFile(IElrivioSession session, string filePath)
        {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            FileInfo fileInfo = ElrivioArgumentException.ThrowIfFileDoesNotExist(filePath, nameof(filePath));

            // Name should be without specified path 
            filePath = fileInfo.Name;

            using FileStream fileStream = fileInfo.OpenRead();


            // The hash is computed from the stream first, which leaves the stream at its end;
            // SaveMetadataToStore seeks back to the start before reading the bytes.
            FileMetadata fileMetadata = GetFileMetadata(fileStream, filePath);
            fileMetadata.DateCreated = fileInfo.CreationTime;
            fileMetadata.FileExtension = fileInfo.Extension;
            // Content must be in storage before the Document gets its ContentHash, so a committed
            // Document never points at a hash the storage lacks.
            SaveMetadataToStore(session, fileMetadata, fileStream);

            Document document = Document.CreateInstance(session);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
            return document;
        }

        /// <summary>
        /// Creates a new document from a file stream. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="session">The session in which the document will be created. Cannot be null.</param>
        /// <param name="fileName">The path to the file to be uploaded. Must be a valid, readable file; cannot be null, empty, or consist
        /// only of whitespace.</param>
        /// <returns>A Document object representing the uploaded file.</returns>
        public static Document CreateFromStream(IElrivioSession session, Stream stream, string fileName)
        {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(fileName, nameof(fileName));
            string? fileExtension = string.Empty;
            try
            {
                // Path.GetExtension returns an empty string, not an exception, for a name without
                // a dot, so such a name passes here with an empty extension.
                fileExtension = Path.GetExtension(fileName);
            }
            catch
            {
                throw new ArgumentException("fileName argument must have a file extension otherwise use CraeteFromStream(session, stream, name, fileExtension) method!", nameof(fileName));
            }

            // The whole fileName, including any directory part, becomes the document name; only
            // the file-path overloads strip the directory.
            FileMetadata fileMetadata = GetFileMetadata(stream, fileName);
            fileMetadata.FileExtension = fileExtension;
            // The stream must be seekable: Length is read for the size and SaveMetadataToStore
            // rewinds it.
            SaveMetadataToStore(session, fileMetadata, stream);

            Document document = Document.CreateInstance(session);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
            return document;
        }

        /// <summary>
        /// Creates a new document from a file stream, explicitly specifying the file extension. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="session">The session in which the document will be created. Cannot be null.</param>
        /// <param name="stream">The stream from which file content will be read.</param>
        /// <param name="name">The name of the file/document. This determines the displayed name, not necessarily the storage path.</param>
        /// <param name="fileExtension">The file extension, such as ".docx" or ".xlsx".</param>
        /// <returns>A Document object representing the uploaded content.</returns>
        public static Document CreateFromStream(IElrivioSession session, Stream stream, string name, string fileExtension)
        {
            ElrivioArgumentException.ThrowIfNull(session, nameof(session));
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(name, nameof(name));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(fileExtension, nameof(fileExtension));

            FileMetadata fileMetadata = GetFileMetadata(stream, name);
            fileMetadata.FileExtension = fileExtension;
            SaveMetadataToStore(session, fileMetadata, stream);

            Document document = Document.CreateInstance(session);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
            return document;
        }

        /// <summary>
        /// FileMetadata wins for name, size, hash, thumbnail and extension; DateCreated is
        /// overwritten only when the metadata carries one, otherwise an existing date is kept and a
        /// missing one is set to now.
        /// </summary>
        private static void UpdateDocumentFromFileMetadata(Document document, FileMetadata fileMetadata)
        {
            document.Name = fileMetadata.Name;
            document.Size = fileMetadata.Size;
            document.ContentHash = fileMetadata.ContentHash;

            document.IsUploaded = true;
            // Clears Url because a document with content is not a link.
            document.Url = null;
            document.HasThumbnail = fileMetadata.HasThumbnail;
            document.FileExtension = fileMetadata.FileExtension;

            if (fileMetadata.DateCreated.HasValue)
            {
                document.DateCreated = fileMetadata.DateCreated.Value;
            }
            else if (!document.DateCreated.HasValue)
            {
                document.DateCreated = DateTimeProvider.Now;
            }

            // Runs last so FileType and MimeType follow the extension just copied from the
            // metadata.
            UpdateMetadataFromFileExtension(document);
        }

        /// <summary>
        /// Attaches content to the specified document. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="document">The document to which the content will be attached. Cannot be null.</param>
        /// <param name="filePath">The path to the file whose content will be attached to the document. Must be a valid file path. Cannot be null.</param>
        public static void AttachContent(Document document, string filePath)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            // Link cannot have a content
            if (document.IsLink)
            {
                throw new InvalidOperationException("Document.IsLink = true. Link cannot have a content!");
            }

            FileInfo fileInfo = ElrivioArgumentException.ThrowIfFileDoesNotExist(filePath, nameof(filePath));

            // Name should be without specified path 
            filePath = fileInfo.Name;

            using FileStream fileStream = fileInfo.OpenRead();

            // The name passed in is document.Name, so attaching content keeps the existing name
            // rather than taking the file name.
            FileMetadata fileMetadata = GetFileMetadata(fileStream, document.Name);
            fileMetadata.DateCreated = fileInfo.CreationTime;
            fileMetadata.FileExtension = fileInfo.Extension;

            // An existing ContentHash means the content is already fixed; only identical bytes may
            // be attached, which makes re-attaching the same file a no-op apart from metadata.
            if (!string.IsNullOrWhiteSpace(document.ContentHash))
            {
                if (document.ContentHash != fileMetadata.ContentHash)
                {
                    throw new InvalidOperationException("ContentHash mismatch. Cannot upload different content to Document with defined ContentHash!");
                }
            }

            // Content is saved only after the hash check passes, so a mismatch leaves storage
            // untouched.
            SaveMetadataToStore(document.ElrivioSession, fileMetadata, fileStream);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
        }

        /// <summary>
        /// Attaches content to the specified document. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="document">The document to which the content will be attached. Cannot be null.</param>
        /// <param name="stream">The content data to be attached to the document. Must not be null.</param>
        public static void AttachContent(Document document, Stream stream)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));

            // Link cannot have a content
            if (document.IsLink)
            {
                throw new InvalidOperationException("Document.IsLink = true. Link cannot have a content!");
            }

            FileMetadata fileMetadata = GetFileMetadata(stream, document.Name);
            // The stream gives no extension, so the document's current one is kept.
            fileMetadata.FileExtension = document.FileExtension;

            if (!string.IsNullOrWhiteSpace(document.ContentHash))
            {
                if (document.ContentHash != fileMetadata.ContentHash)
                {
                    throw new InvalidOperationException("ContentHash mismatch. Cannot upload different content to Document with defined ContentHash!");
                }
            }

            SaveMetadataToStore(document.ElrivioSession, fileMetadata, stream);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
        }

        /// <summary>
        /// Replace content on already created document by new content. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="document">The document whose content is to be replaced. Cannot be null.</param>
        /// <param name="filePath">The path to the file containing the new content. Must not be null or empty.</param>
        public static void ReplaceContent(Document document, string filePath)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            // Link cannot have a content
            if (document.IsLink)
            {
                throw new InvalidOperationException("Document.IsLink = true. Link cannot have a content!");
            }

            FileInfo fileInfo = ElrivioArgumentException.ThrowIfFileDoesNotExist(filePath, nameof(filePath));

            // Name should be without specified path 
            filePath = fileInfo.Name;

            using FileStream fileStream = fileInfo.OpenRead();

            // Unlike AttachContent there is no hash check: the hash changes to the new content,
            // and the old content is not removed here.
            FileMetadata fileMetadata = GetFileMetadata(fileStream, document.Name);
            fileMetadata.DateCreated = fileInfo.CreationTime;
            fileMetadata.FileExtension = fileInfo.Extension;

            SaveMetadataToStore(document.ElrivioSession, fileMetadata, fileStream);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
        }

        /// <summary>
        /// Replace content on already created document by new content. Note that you MUST NOT use document instance after unit of work referenced in "session" parameter is commited!
        /// </summary>
        /// <param name="document">The document whose content is to be replaced. Cannot be null.</param>
        /// <param name="stream">The new content for the document. Must not be null.</param>
        /// <param name="fileName">The filename of the provided file content. Must not be null, empty or only whitespace.</param>
        public static void ReplaceContent(Document document, Stream stream, string fileName)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(fileName, nameof(fileName));

            // Link cannot have a content
            if (document.IsLink)
            {
                throw new InvalidOperationException("Document.IsLink = true. Link cannot have a content!");
            }

            // Here the supplied fileName becomes the new document name, while the extension stays
            // the document's current one, not the one in fileName.
            FileMetadata fileMetadata = GetFileMetadata(stream, fileName);
            fileMetadata.FileExtension = document.FileExtension;

            SaveMetadataToStore(document.ElrivioSession, fileMetadata, stream);
            UpdateDocumentFromFileMetadata(document, fileMetadata);
        }

        /// <summary>
        /// Retrieves the content of the specified document.
        /// </summary>
        /// <param name="document">The document whose content is to be retrieved. Cannot be null.</param>
        /// <returns>A byte array containing the raw content of the document. The array will be empty if the document has no content.</returns>
        public static byte[] GetContent(Document document)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            if (document.IsLink)
            {
                throw new InvalidOperationException($"Document.IsLink = true. Link does not have a content! Name: {document.Name}");
            }

            if (!document.IsUploaded)
            {
                throw new InvalidOperationException($"Document is not uploaded yet! Name: {document.Name}");
            }

            // Storage is keyed by ContentHash, so without it there is nothing to look up.
            if (string.IsNullOrWhiteSpace(document.ContentHash))
            {
                throw new InvalidOperationException($"Document does not have a ContentHash! Name: {document.Name}");
            }

            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            return storage.GetContent(document.ContentHash!);
        }

        /// <summary>
        /// Asynchronously retrieves the content of the specified document.
        /// </summary>
        /// <param name="document">The document whose content is to be retrieved. Cannot be null.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the content of the document as a
        /// byte array. The array will be empty if the document has no content.</returns>
        public static Task<byte[]> GetContentAsync(Document document, CancellationToken cancellationToken = default)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            if (document.IsLink)
            {
                throw new InvalidOperationException($"Document.IsLink = true. Link does not have a content! Name: {document.Name}");
            }

            if (!document.IsUploaded)
            {
                throw new InvalidOperationException($"Document is not uploaded yet! Name: {document.Name}");
            }

            if (string.IsNullOrWhiteSpace(document.ContentHash))
            {
                throw new InvalidOperationException($"Document does not have a ContentHash! Name: {document.Name}");
            }

            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            return storage.GetContentAsync(document.ContentHash!, cancellationToken);
        }


        /// <summary>
        /// Retrieves the content of the specified document as a sequence of contiguous batches of bytes.
        /// </summary>
        /// <remarks>
        /// The approach should have smaller memory footprint then method GetContent(Document document))
        /// because it does not need to load the whole content into memory for huge documents.
        /// </remarks>
        /// <returns>An enumerable collection of <see cref="ReadOnlyMemory{byte}"/> objects, each representing a batch
        /// of the document's content. The collection will be
        /// empty if the document has no content.</returns>
        public static IEnumerable<ReadOnlyMemory<byte>> GetContentBatch(Document document, int batchSize = BATCH_SIZE)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            if (document.IsLink)
            {
                throw new InvalidOperationException($"Document.IsLink = true. Link does not have a content! Name: {document.Name}");
            }

            if (!document.IsUploaded)
            {
                throw new InvalidOperationException($"Document is not uploaded yet! Name: {document.Name}");
            }

            if (string.IsNullOrWhiteSpace(document.ContentHash))
            {
                throw new InvalidOperationException($"Document does not have a ContentHash! Name: {document.Name}");
            }

            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            // The checks above run at call time, before any enumeration, because this method
            // returns the storage sequence directly instead of yielding.
            return storage.GetContentBatch(document.ContentHash!, batchSize);
        }


        /// <summary>
        /// Asynchronously retrieves the content of the specified document as a sequence of contiguous batches of bytes.
        /// </summary>
        /// <remarks>
        /// The approach should have smaller memory footprint then method GetContentAsync(Document document))
        /// because it does not need to load the whole content into memory for huge documents.
        /// </remarks>
        /// <returns>An enumerable collection of <see cref="ReadOnlyMemory{byte}"/> objects, each representing a batch
        /// of the document's content. The collection will be
        /// empty if the document has no content.</returns>
        public static IAsyncEnumerable<ReadOnlyMemory<byte>> GetContentBatchAsync(Document document, int batchSize = BATCH_SIZE, CancellationToken cancellationToken = default)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            if (document.IsLink)
            {
                throw new InvalidOperationException($"Document.IsLink = true. Link does not have a content! Name: {document.Name}");
            }

            if (!document.IsUploaded)
            {
                throw new InvalidOperationException($"Document is not uploaded yet! Name: {document.Name}");
            }

            if (string.IsNullOrWhiteSpace(document.ContentHash))
            {
                throw new InvalidOperationException($"Document does not have a ContentHash! Name: {document.Name}");
            }

            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            // Validation is eager for the same reason: no async iterator wraps it, so invalid
            // documents throw before the first await.
            return storage.GetContentBatchAsync(document.ContentHash!, batchSize, cancellationToken);
        }


        /// <summary>
        /// Retrieves the thumbnail image data for the specified document.
        /// </summary>
        /// <param name="document">The document for which to retrieve the thumbnail. Cannot be null.</param>
        /// <returns>A byte array containing the thumbnail image data for the document. Returns an empty array if no thumbnail is
        /// available.</returns>
        public static byte[] GetThumbnail(Document document)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            if (document.IsLink)
            {
                throw new InvalidOperationException($"Document.IsLink = true. Link does not have a thumbnail! Name: {document.Name}");
            }

            if (!document.IsUploaded)
            {
                throw new InvalidOperationException($"Document is not uploaded yet! Name: {document.Name}");
            }

            if (string.IsNullOrWhiteSpace(document.ContentHash))
            {
                throw new InvalidOperationException($"Document does not have a ContentHash! Name: {document.Name}");
            }

            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            return storage.GetThumbnail(document.ContentHash!);
        }


        /// <summary>
        /// Asynchronously retrieves the thumbnail image data for the specified document.
        /// </summary>
        /// <param name="document">The document for which to retrieve the thumbnail. Cannot be null.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the thumbnail image data.</returns>
        public static Task<byte[]> GetThumbnailAsync(Document document, CancellationToken cancellationToken = default)
        {
            ElrivioArgumentException.ThrowIfNull(document, nameof(document));

            if (document.IsLink)
            {
                throw new InvalidOperationException($"Document.IsLink = true. Link does not have a thumbnail! Name: {document.Name}");
            }

            if (!document.IsUploaded)
            {
                throw new InvalidOperationException($"Document is not uploaded yet! Name: {document.Name}");
            }

            if (string.IsNullOrWhiteSpace(document.ContentHash))
            {
                throw new InvalidOperationException($"Document does not have a ContentHash! Name: {document.Name}");
            }

            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            return storage.GetThumbnailAsync(document.ContentHash!, cancellationToken);
        }


        /// <summary>
        /// Hidden from IntelliSense but public so other code can refresh FileType and MimeType
        /// after FileExtension changes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void UpdateMetadataFromFileExtension(Document document)
        {
            // An unknown or empty extension yields FileTypeInfo.Empty, so FileType becomes Other
            // and MimeType null.
            FileTypeInfo fti = FileTypeHelper.GetFileTypeInfoByExtension(document.FileExtension);
            document.FileType = fti.FileType;
            document.MimeType = fti.MimeType;
        }

        private static FileMetadata GetFileMetadata(Stream stream, string fileName)
        {
            FileMetadata fileMetadata = new();
            fileMetadata.Name = fileName;
            // Length requires a seekable stream; a non-seekable one throws here.
            fileMetadata.Size = stream.Length;
            stream.Seek(0, SeekOrigin.Begin);
            using (var hashAlgorithm = SHA512.Create())
            {
                var hash = hashAlgorithm.ComputeHash(stream);
                // The Base64 SHA-512 digest is the storage key; a 64-byte hash gives an
                // 88-character string, and equal content always maps to one key.
                fileMetadata.ContentHash = Convert.ToBase64String(hash);
            }

            return fileMetadata;
        }



        private static void SaveMetadataToStore(IElrivioSession session, FileMetadata metadata, Stream stream)
        {
            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            // If the same content already exists (e.g. document was uploaded to the storage based on removed 
            // Document object in previous) don't create thumbnail again
            byte[] thumbnail = storage.GetThumbnail(metadata.ContentHash!);

            if (thumbnail == null)
            {
                // Create thumbnail
                stream.Seek(0, SeekOrigin.Begin);
                // The whole content is loaded into memory once, both for the thumbnail and for
                // saving.
                byte[] data = stream.ToByteArray();

                // 256 is passed as the thumbnail size.
                thumbnail = ImageThumbnailGenerator.CreateThumbnail(data, 256);

                // Save content and the thumbnail
                storage.SaveData(metadata.ContentHash!, data, thumbnail);
            }
            // The null-conditional comparison gives false for a null thumbnail and for an empty
            // array, so HasThumbnail is true only with actual bytes.
            metadata.HasThumbnail = thumbnail?.Length > 0;
        }


        /// <summary>
        /// Marks documents that are about to be deleted by current unit of work for deleted content retention check.
        /// </summary>
        public void MarkDeletedDocumentsForRetentionCheck(SessionSnapshot snapshot)
        {
            // Handle deleted data retention check
            // Save content for possible retention check in the future if it is about to be deleted
            // Save content only if the unit of work will be commited
            if (snapshot.PersistentObjectsToDelete.Count > 0 && snapshot.PersistentObjectsToDelete.TryGetValue(typeof(Document), out PersistentObjectCollection? documentCollection))
            {
                // Capacity is the count of all Document objects being deleted; links and hashless
                // ones are skipped, so fewer entries may be added.
                List<string> contentHashes = new(documentCollection.Count);
                foreach (Document document in documentCollection.OfType<Document>())
                {
                    // Links and documents without a hash have no stored content to retain or
                    // remove.
                    if (!document.IsLink && !String.IsNullOrWhiteSpace(document.ContentHash))
                    {
                        contentHashes.Add(document.ContentHash!);
                    }
                }
                if (contentHashes.Count > 0)
                {
                    IDocumentStorage storage = DocumentStorageRepository.GetStorage();
                    // This only marks hashes; the actual decision is taken later by the retention
                    // check, which re-queries whether any Document still references them.
                    storage.MarkDataForRetentionCheck(contentHashes);
                }
            }
        }

        /// <summary>
        /// Executes retention check for documents that are marked for retention check and are old enough to actually delete them
        /// or decide to delete them later if they can be reused in the future
        /// </summary>
        public static async Task ExecuteDeletedDocumentsRetentionCheckAsync(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken = default)
        {
            using IElrivioSession session = ((ISessionFactory)unitOfWorkFactory).CreateSession();
            IDmsConfiguration configuration = await SystemSetup.GetDmsConfigurationAsync(session);
            // Rows handled per round against storage and the database.
            int batchSize = 1500;

            // Starting at batchSize makes the loop run at least once.
            int handledCount = batchSize;
            IDocumentStorage storage = DocumentStorageRepository.GetStorage();

            // Ensure we have not negative interval
            TimeSpan interval = configuration.DeletedDataRetentionDurationAsTimeSpan().ToPositive();

            // A full batch means more may be pending; the loop stops after the first batch smaller
            // than batchSize, including an empty one.
            while (handledCount >= batchSize)
            {
                ICollection<string> collectionToCheck = await storage.GetDataRetentionCheckAsync(interval, batchSize, cancellationToken);


                // Hashes still used by any remaining Document, including ones re-created with the
                // same content after deletion.
                List<string> referencedContentHashes = await session.Query<Document>()
                    .Where(x => collectionToCheck.Contains(x.ContentHash))
                    .Select(x => x.ContentHash)
                    .ToListAsync(cancellationToken);

                Dictionary<string, bool> dataForRetentionCheck = new(collectionToCheck.Count);
                foreach (string hash in collectionToCheck)
                {
                    // True means no Document references the hash any more, so the content may be
                    // removed; false keeps it.
                    dataForRetentionCheck[hash] = !referencedContentHashes.Contains(hash);
                }

                // If storage keeps returning the same full batch without clearing it, the loop
                // does not end, so handling must remove or reschedule every entry.
                await storage.HandleDataRetentionCheckAsync(dataForRetentionCheck, cancellationToken);
                handledCount = collectionToCheck.Count;
            }
        }
    }

    /// <summary>
    /// Carries values between hashing, storing and copying into a Document; the properties are set
    /// after construction, not in it.
    /// </summary>
    internal class FileMetadata
    {
        public string Name { get; set; }
        public string ContentHash { get; set; }
        public long Size { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool HasThumbnail { get; set; }
        public string FileExtension { get; set; }
    }
}
