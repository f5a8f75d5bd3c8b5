/*
 * Exposes HTTP endpoints for documents: multipart uploads that create a document, attach content
 * to one or replace its content; linking and unlinking documents to an owner object; and reading
 * content or a JPEG thumbnail. Each upload action builds four closures (validation, pre-commit
 * work, success response, failure response) that share captured locals such as the target document
 * and file name. It then hands them to HandlePostDocument. That method checks the multipart body,
 * takes the first file, opens a unit of work and calls the closures in a fixed order: validate, do
 * pre-commit work, commit, build the success response. Reads use a session and never commit.
 */
using VELTETOR.Enterprise.Xpo;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.WebAPI.Persistent.DataTransferObjects;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.WebAPI.Persistent.Helpers;

namespace VELTETOR.Enterprise.WebAPI.Persistent.Controllers
{
    /// <summary>
    /// ApiExplorerSettings hides every action here from API description output, and
    /// ApiFeatureActivator ties the whole controller to the DMS feature key.
    /// </summary>
    [ApiController]
    [ApiExplorerSettings(IgnoreApi = true)]
    [ApiFeatureActivator(WebApiConstants.DMSApiFeature)]
    public class DmsController: ControllerBase
    {
        /// <summary>
        /// Used for the begin and end debug traces of the upload pipeline and for error logs in
        /// both the upload and read paths.
        /// </summary>
        private readonly ILogger<DmsController> Logger;
        /// <summary>
        /// Supplies units of work for writes, which commit, and sessions for reads. It is also
        /// passed to XpoCache when owner types are resolved by name.
        /// </summary>
        private IUnitOfWorkFactory UnitOfWorkFactory { get; }

        /// <summary>
        /// Route template for content downloads.
        /// </summary>
        public const string GET_CONTENT_URI = "document/GetContent/{id}";
        /// <summary>
        /// Must keep the same path as GET_CONTENT_URI, because Created locations are built from it;
        /// for example, id 42 formats to document/GetContent/42.
        /// </summary>
        public const string GET_CONTENT_URI_FORMATTABLE = "document/GetContent/{0}";
        public const string GET_THUMBNAIL_URI = "document/GetThumbnail/{id}";

        public DmsController(ILogger<DmsController> logger, IUnitOfWorkFactory unitOfWorkFactory)
        {
            Logger = logger;
            UnitOfWorkFactory = unitOfWorkFactory;
        }
        
        /// <summary>
        /// These two attributes lift the multipart and request body size caps so large files can be
        /// uploaded; AttachContent and ReplaceContent carry the same pair.
        /// </summary>
        [RequestFormLimits(MultipartBodyLengthLimit = long.MaxValue)]
        [DisableRequestSizeLimit]
        [HttpPost("document/Create")]
        public Task<IActionResult> Create()
        {
            // The locals below are captured by the closures and carry state from validation to the
            // pre-commit and success steps. They are declared per call, so concurrent requests
            // don't share them.
            DocumentUploadStatus uploadStatus = null;

            string fileName = null;
            Document createdDocument = null;
            IDocumentsSupported owner = null;

            //validation
            var validationDelegate = (POSTDocumentParameters inputParameters) =>
            {
                // The owner fields are optional form values. When OwnerId is blank or whitespace,
                // the document is created without being linked to anything.
                var ownerId = inputParameters.Form.GetValue(nameof(LinkDocumentsRequest.OwnerId));
                var ownerTypeName = inputParameters.Form.GetValue(nameof(LinkDocumentsRequest.OwnerType));
                bool hasOwner = !String.IsNullOrWhiteSpace(ownerId);
                if (hasOwner)
                {
                    // The owner type is looked up by name first, falling back to FindTypeInfo. The
                    // owner object is fetched in the request's own unit of work, so the later link
                    // is saved by the same commit.
                    var ownerType = XpoCache.FindTypeByName(ownerTypeName, UnitOfWorkFactory) ?? XpoCache.FindTypeInfo(ownerTypeName, false);
                    var ownerIdentifier = ownerId.ConvertStringToIdentifier();
                    owner = inputParameters.UnitOfWork.GetObjectByIdentifier(ownerType.Type, ownerIdentifier) as IDocumentsSupported;

                    // A missing object and an object that does not implement IDocumentsSupported
                    // both become null after the cast and are rejected the same way.
                    if (owner == null)
                    {
                        uploadStatus = new DocumentUploadStatus
                        {
                            DocumentId = 0,
                            DocumentGuid = Guid.Empty,
                            IsDocumentCreated = false,
                            IsContentUploaded = false,
                            AnyErrorOccurred = true,
                            Message = "Provided DocumentSetId points to nonexisting DocumentSet."
                        };

                        // Returning a non-null result makes HandlePostDocument stop before any
                        // change is made or committed.
                        return this.BadRequest(uploadStatus);
                    }
                }

                // The file name is taken from the uploaded part, not from a form field, and is
                // kept in the captured fileName for the pre-commit step.
                fileName = inputParameters.File.FileName;

                if (String.IsNullOrWhiteSpace(fileName))
                {
                    uploadStatus = new DocumentUploadStatus
                    {
                        DocumentGuid = Guid.Empty,
                        DocumentId = 0,
                        IsDocumentCreated = false,
                        IsContentUploaded = false,
                        AnyErrorOccurred = true,
                        Message = "Missing filename."
                    };

                    return this.BadRequest(uploadStatus);
                }



                return null; //validation OK
            };

            //commiting all before commit actions
            var handleBeforeCommit = (POSTDocumentParameters inputParameters) =>
            {
                // Runs inside the unit of work before CommitChanges, so the new document and its
                // link to the owner are committed together. When no OwnerId was given, owner is
                // null and the link is skipped.
                createdDocument = DocumentManager.CreateFromStream(inputParameters.UnitOfWork, inputParameters.Stream, fileName);
                owner?.LinkDocument(createdDocument);
            };

            //success
            var handleCreate = () =>
            {
                // Runs only after a successful commit, so Id and Guid describe the saved document.
                // IsContentUploaded reports the document's own IsUploaded flag rather than
                // assuming true.
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = createdDocument.Id,
                    DocumentGuid = createdDocument.Guid,
                    IsDocumentCreated = true,
                    IsContentUploaded = createdDocument.IsUploaded,
                    AnyErrorOccurred = false,
                    Message = "Document created, content uploaded."
                };
                // Answers 201 with a Location such as document/GetContent/42 for Id 42, which
                // resolves to the GetContent action.
                return Created(String.Format(GET_CONTENT_URI_FORMATTABLE, createdDocument.Id.ToString()), uploadStatus);
            };

            //error
            var handleFailure = (Exception exception, string methodName) =>
            {
                // methodName is the caller name passed through from HandlePostDocument, for
                // example Create.
                string MessageSummary = $"POST {methodName} request has failed";
                string MessageDetail = $"{MessageSummary} on Exception: \n {exception.Message}";
                Logger.LogError(exception, MessageSummary);

                // isDevelopment is always false here, so the client only receives the summary
                // while the exception and its message go to the log.
                bool isDevelopment = false;
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentGuid = Guid.Empty,
                    DocumentId = 0,
                    IsDocumentCreated = false,
                    IsContentUploaded = false,
                    AnyErrorOccurred = true,
                    Message = isDevelopment ? MessageDetail : MessageSummary
                };
                return this.BadRequest(uploadStatus);
            };

            // The helper runs synchronously; its result is wrapped in a completed task to fit the
            // Task return type.
            var response = HandlePostDocument(validationDelegate, handleBeforeCommit, handleCreate, handleFailure);
            return Task.FromResult<IActionResult>(response);
        }

        /// <summary>
        /// Shared pipeline for the multipart upload actions. The compiler fills callingMethod with
        /// the calling action's name, such as Create, for log lines and error messages. Callbacks
        /// run in the order validate, before-commit, CommitChanges, after-commit, and a null
        /// callback is skipped.
        /// </summary>
        private ObjectResult HandlePostDocument(Func<POSTDocumentParameters, ObjectResult> validationDelegate, Action<POSTDocumentParameters> handleBeforeCommit, Func<ObjectResult> handleAfterCommit, Func<Exception, string, ObjectResult> handleFailure = null, [CallerMemberName] string callingMethod = "")
        {
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("POST {CallingMethod} request has begun.", callingMethod);
            }

            DocumentUploadStatus uploadStatus = null;

            // A non-multipart request gets a plain-text 400 before the form is read.
            if (!MultipartRequestHelper.IsMultipartContentType(Request.ContentType))
            {
                return BadRequest("Not a multipart request");
            }

            // Only the first file in the form is used; any further files are ignored.
            FormCollection form = Request.Form as FormCollection;
            IFormFile? file = form.Files.Count > 0 ? form.Files[0] : null;

            bool isFileMissing = file == null;
            if (isFileMissing)
            {
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = 0,
                    DocumentGuid = Guid.Empty,
                    IsDocumentCreated = false,
                    IsContentUploaded = false,
                    AnyErrorOccurred = true,
                    Message = "Missing FileData"
                };

                return BadRequest(uploadStatus);
            }

            // Exceptions from opening the stream, from the callbacks or from the commit all land
            // in the catch below.
            try
            {
                using Stream fileStream = file.OpenReadStream();
                {
                    // The unit of work is disposed on every exit path, so an early validation
                    // return leaves nothing committed.
                    using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
                    {
                        var inputParameters = GetParametersObject(form, file, fileStream, uow);
                        // A non-null validation result ends the request with that response, and
                        // the later callbacks never run.
                        var response = validationDelegate?.Invoke(inputParameters);
                        if (response != null) return response;

                        handleBeforeCommit?.Invoke(inputParameters);
                        // The commit happens after the before-commit callback and before the
                        // after-commit callback, so the success response describes saved state.
                        uow.CommitChanges();
                        response = handleAfterCommit?.Invoke();
                        if (response != null) return response;
                    }
                }
            }
            catch (Exception ex)
            {
                // When the caller supplies handleFailure, it alone logs the error and builds the
                // response; otherwise the same summary-only response is built here.
                if (handleFailure != null)
                {
                    return handleFailure(ex, callingMethod);
                }

                string MessageSummary = $"POST {callingMethod} request has failed";
                string MessageDetail = $"{MessageSummary} on Exception: \n {ex.Message}";
                Logger.LogError(ex, MessageSummary);

                // Always false, so only the summary reaches the client.
                bool isDevelopment = false;
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = 0,
                    DocumentGuid = Guid.Empty,
                    IsDocumentCreated = false,
                    IsContentUploaded = false,
                    AnyErrorOccurred = true,
                    Message = isDevelopment ? MessageDetail : MessageSummary
                };
                return BadRequest(uploadStatus);
            }

            // Reached only when the after-commit callback is absent or returns null. At that point
            // uploadStatus is still null, so Ok carries no status body.
            if (Logger.IsEnabled(LogLevel.Debug))
            {
                Logger.LogDebug("POST {CallingMethod} request has finished.", callingMethod);
            }
            
            return Ok(uploadStatus);
        }

        /// <summary>
        /// Bundles the request's form, file, open stream and unit of work into the single object
        /// handed to the validation and before-commit callbacks.
        /// </summary>
        private POSTDocumentParameters GetParametersObject(FormCollection form, IFormFile file, Stream fileStream, IElrivioUnitOfWork uow)
        {
            return new POSTDocumentParameters()
            {
                Form = form,
                File = file,
                Stream = fileStream,
                UnitOfWork = uow
            };
        }

        /// <summary>
        /// Links each listed document to the owner. A missing owner, or one that does not implement
        /// IDocumentsSupported, throws instead of returning a status body. Otherwise all links are
        /// saved by one commit at the end.
        /// </summary>
        [HttpPost("document/Link")]
        public IActionResult Link(LinkDocumentsRequest parameters)
        {
            var ownerIdentifier = parameters.OwnerId.ConvertStringToIdentifier();
            // Unlike Create, the fallback lookup passes true to FindTypeInfo.
            var ownerType = XpoCache.FindTypeByName(parameters.OwnerType, UnitOfWorkFactory) ?? XpoCache.FindTypeInfo(parameters.OwnerType, true);

            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
            {
                var owner = uow.GetObjectByIdentifier(ownerType.Type, ownerIdentifier) as IDocumentsSupported;
                if (owner == null)
                {
                    throw new InvalidOperationException($"Document owner of type '{ownerType.Type.Name}' with identifier '{ownerIdentifier}' was not found or does not implement the IDocumentsSupported interface!");
                }

                // Documents are fetched by DocumentRefIds in the same unit of work, so the links
                // are saved by its single commit.
                var documents = uow.GetObjectsByKey<Document>(parameters.DocumentRefIds, false);
                foreach (var document in documents)
                {
                    owner.LinkDocument(document);
                }

                uow.CommitChanges();
            }

            return Ok();
        }
        
        /// <summary>
        /// Mirrors Link but calls UnlinkDocument for each listed document, with the same owner
        /// lookup, the same exception for a missing owner and a single commit.
        /// </summary>
        [HttpPost("document/Unlink")]
        public IActionResult Unlink(LinkDocumentsRequest parameters)
        {
            var ownerIdentifier = parameters.OwnerId.ConvertStringToIdentifier();
            var ownerType = XpoCache.FindTypeByName(parameters.OwnerType, UnitOfWorkFactory) ?? XpoCache.FindTypeInfo(parameters.OwnerType, true);

            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
            {
                var owner = uow.GetObjectByIdentifier(ownerType.Type, ownerIdentifier) as IDocumentsSupported;
                if (owner == null)
                {
                    throw new InvalidOperationException($"Document owner of type '{ownerType.Type.Name}' with identifier '{ownerIdentifier}' was not found or does not implement the IDocumentsSupported interface!");
                }

                var documents = uow.GetObjectsByKey<Document>(parameters.DocumentRefIds, false);
                foreach (var document in documents)
                {
                    owner.UnlinkDocument(document);
                }

                uow.CommitChanges();
            }

            return Ok();
        }

        /// <summary>
        /// Works on a session that is never committed. A link document answers 200 with its Url as
        /// the body, a document not yet uploaded answers 404, and stored content is streamed as a
        /// file named after the document.
        /// </summary>
        [HttpGet(GET_CONTENT_URI)]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(501)]
        [ProducesResponseType(500)]
        public Task<IActionResult> GetContent(string id)
        {
            var identifier = id.ConvertStringToIdentifier();

            IActionResult? response = null;

            using (var session = UnitOfWorkFactory.CreateSession())
            {
                var document = session.GetObjectByIdentifier<Document>(identifier);

                if (document == null)
                {
                    response = NotFound("Document not found.");
                    return Task.FromResult(response);
                }

                try
                {
                    // IsLink is checked before IsUploaded, so a link document returns its Url
                    // whatever its upload flag says.
                    if (document.IsLink)
                    {
                        response = Ok(document.Url);
                    }
                    else if (!document.IsUploaded)
                    {
                        response = StatusCode(404, "The requested document is not available because it has not been uploaded yet. Please ensure the document is uploaded before attempting to access or perform operations on it.");
                    }
                    else
                    {
                        // The callback runs when the result is executed and writes content read by
                        // ContentHash in batches of 2 * 1024 * 1024 = 2,097,152 bytes. The
                        // response is therefore written batch by batch rather than from one
                        // buffer.
                        response = new FileCallbackResult(document.MimeType, async (Stream outputStream, ActionContext _) =>
                        {
                            var storage = DocumentStorageRepository.GetStorage();
                            await foreach (var batch in storage.GetContentBatchAsync(document.ContentHash, 2 * 1024 * 1024))
                            {
                                await outputStream.WriteAsync(batch);
                            }
                        })
                        {
                            // FileDownloadName gives the download the document's stored Name.
                            FileDownloadName = document.Name
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Only failures while choosing and building the result are caught here. Errors
                    // raised later, while the callback streams content, are outside this try.
                    Logger.LogError(ex, $"DMS GET operation {nameof(GetContent)} failed.");
                    response = this.BadRequest();
                }
            }

            return Task.FromResult(response ?? NotFound());
        }

        /// <summary>
        /// Unlike GetContent, this does not check IsLink. For an uploaded document, the bytes from
        /// DocumentManager.GetThumbnailAsync are returned whole as image/jpeg.
        /// </summary>
        [HttpGet(GET_THUMBNAIL_URI)]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(501)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetThumbnail(string id)
        {
            var identifier = id.ConvertStringToIdentifier();

            IActionResult? response = null;

            using (var session = UnitOfWorkFactory.CreateSession())
            {
                var document = session.GetObjectByIdentifier<Document>(identifier);

                if (document == null)
                {
                    response = NotFound("Document not found.");
                    return response;
                }

                try
                {
                    if (!document.IsUploaded)
                    {
                        response = StatusCode(404, "The requested document is not available because it has not been uploaded yet. Please ensure the document is uploaded before attempting to access or perform operations on it.");
                        return response;
                    }
                    // Awaited inside the using, so the session stays open while the thumbnail is
                    // produced.
                    var result = await DocumentManager.GetThumbnailAsync(document);

                    return new FileContentResult(result, "image/jpeg");
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, $"DMS GET operation {nameof(GetThumbnail)} failed.");
                    response = this.BadRequest();
                }
            }

            return response ?? NotFound();
        }

        /// <summary>
        /// Attaches uploaded content to an existing document named by a Guid in the DocumentId form
        /// field, using the same HandlePostDocument pipeline. Unlike Create and ReplaceContent, it
        /// neither reads nor checks the file name.
        /// </summary>
        [RequestFormLimits(MultipartBodyLengthLimit = long.MaxValue)]
        [DisableRequestSizeLimit]
        [HttpPost("document/AttachContent")]
        public Task<IActionResult> AttachContent()
        {
            DocumentUploadStatus uploadStatus = null;

            Document documentToChange = null;
            Guid documentId = Guid.Empty;
            bool hasDocumentId = false;

            //validation
            var validationDelegate = (POSTDocumentParameters inputParameters) =>
            {
                // DocumentId must parse as a Guid. A value that fails to parse, such as 42, sets
                // hasDocumentId to false, skips the lookup and lets validation pass.
                hasDocumentId = Guid.TryParse(inputParameters.Form.GetValue(nameof(DocumentUploadStatus.DocumentId)), out documentId);
                if (hasDocumentId)
                {
                    documentToChange = inputParameters.UnitOfWork.GetObjectByIdentifier<Document>(documentId);

                    if (documentToChange == null)
                    {
                        uploadStatus = new DocumentUploadStatus
                        {
                            DocumentId = 0,
                            DocumentGuid = Guid.Empty,
                            IsDocumentCreated = false,
                            IsContentUploaded = false,
                            AnyErrorOccurred = true,
                            Message = "Provided DocumentId points to nonexisting Document."
                        };

                        return this.BadRequest(uploadStatus);
                    }
                }

                return null; //validation OK
            };

            //commiting all before commit actions
            var handleBeforeCommit = (POSTDocumentParameters inputParameters) =>
            {
                // Re-fetches documentToChange into the current unit of work before changing it, so
                // the change is saved by the commit that follows.
                documentToChange = inputParameters.UnitOfWork.GetObject(documentToChange);
                DocumentManager.AttachContent(documentToChange, inputParameters.Stream);
            };

            //success
            var handleAttach = () =>
            {
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = documentToChange.Id,
                    DocumentGuid = documentToChange.Guid,
                    IsDocumentCreated = false,
                    IsContentUploaded = documentToChange.IsUploaded,
                    AnyErrorOccurred = false,
                    Message = "Document content uploaded."
                };
                // Also answers 201 with a GetContent location even though no document is created;
                // the body reports IsDocumentCreated as false.
                return Created(String.Format(GET_CONTENT_URI_FORMATTABLE, documentToChange.Id.ToString()), uploadStatus);
            };

            //error
            var handleFailure = (Exception exception, string methodName) =>
            {
                string MessageSummary = $"POST {methodName} request has failed";
                string MessageDetail = $"{MessageSummary} on Exception: \n {exception.Message}";
                Logger.LogError(exception, MessageSummary);

                bool isDevelopment = false;
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = 0,
                    DocumentGuid = Guid.Empty,
                    IsDocumentCreated = false,
                    IsContentUploaded = false,
                    AnyErrorOccurred = true,
                    Message = isDevelopment ? MessageDetail : MessageSummary
                };
                return this.BadRequest(uploadStatus);
            };

            var response = HandlePostDocument(validationDelegate, handleBeforeCommit, handleAttach, handleFailure);
            return Task.FromResult<IActionResult>(response);
        }

        /// <summary>
        /// Same flow as AttachContent, but it also requires a non-blank file name from the uploaded
        /// part. That name is passed with the new stream to DocumentManager.ReplaceContent.
        /// </summary>
        [RequestFormLimits(MultipartBodyLengthLimit = long.MaxValue)]
        [DisableRequestSizeLimit]
        [HttpPost("document/ReplaceContent")]
        public Task<IActionResult> ReplaceContent()
        {
            DocumentUploadStatus uploadStatus = null;

            string fileName = null;
            Document documentToChange = null;
            Guid documentId = Guid.Empty;
            bool hasDocumentId = false;

            //validation
            var validationDelegate = (POSTDocumentParameters inputParameters) =>
            {
                hasDocumentId = Guid.TryParse(inputParameters.Form.GetValue(nameof(DocumentUploadStatus.DocumentId)), out documentId);
                if (hasDocumentId)
                {
                    documentToChange = inputParameters.UnitOfWork.GetObjectByIdentifier<Document>(documentId);

                    if (documentToChange == null)
                    {
                        uploadStatus = new DocumentUploadStatus
                        {
                            DocumentId = 0,
                            DocumentGuid = Guid.Empty,
                            IsDocumentCreated = false,
                            IsContentUploaded = false,
                            AnyErrorOccurred = true,
                            Message = "Provided DocumentId points to nonexisting Document."
                        };

                        return this.BadRequest(uploadStatus);
                    }
                }

                // Checked after the document lookup, so an unknown DocumentId is reported before a
                // missing file name.
                fileName = inputParameters.File.FileName;

                if (String.IsNullOrWhiteSpace(fileName))
                {
                    uploadStatus = new DocumentUploadStatus
                    {
                        DocumentId = 0,
                        DocumentGuid = Guid.Empty,
                        IsDocumentCreated = false,
                        IsContentUploaded = false,
                        AnyErrorOccurred = true,
                        Message = "Missing filename."
                    };

                    return this.BadRequest(uploadStatus);
                }

                return null; //validation OK
            };

            //commiting all before commit actions
            var handleBeforeCommit = (POSTDocumentParameters inputParameters) =>
            {
                // Re-fetched into this unit of work so the replacement is saved by the following
                // commit.
                documentToChange = inputParameters.UnitOfWork.GetObject(documentToChange);
                DocumentManager.ReplaceContent(documentToChange, inputParameters.Stream, fileName);
            };

            //success
            var handleReplace = () =>
            {
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = documentToChange.Id,
                    DocumentGuid = documentToChange.Guid,
                    IsDocumentCreated = false,
                    IsContentUploaded = documentToChange.IsUploaded,
                    AnyErrorOccurred = false,
                    Message = "Document content replaced."
                };
                // Answers 201 with the same GetContent location pattern as Create, built from the
                // existing document's Id.
                return Created(String.Format(GET_CONTENT_URI_FORMATTABLE, documentToChange.Id.ToString()), uploadStatus);
            };

            //error
            var handleFailure = (Exception exception, string methodName) =>
            {
                string MessageSummary = $"POST {methodName} request has failed";
                string MessageDetail = $"{MessageSummary} on Exception: \n {exception.Message}";
                Logger.LogError(exception, MessageSummary);

                bool isDevelopment = false;
                uploadStatus = new DocumentUploadStatus
                {
                    DocumentId = 0,
                    DocumentGuid = Guid.Empty,
                    IsDocumentCreated = false,
                    IsContentUploaded = false,
                    AnyErrorOccurred = true,
                    Message = isDevelopment ? MessageDetail : MessageSummary
                };
                return this.BadRequest(uploadStatus);
            };

            var response = HandlePostDocument(validationDelegate, handleBeforeCommit, handleReplace, handleFailure);
            return Task.FromResult<IActionResult>(response);
        }
    }
}
