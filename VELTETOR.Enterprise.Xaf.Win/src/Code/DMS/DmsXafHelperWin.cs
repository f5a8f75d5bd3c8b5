/*
 * Opens stored documents on the desktop and creates new ones from files or in-memory attachments.
 * Opening checks the document's state, then either sends its link to the browser or writes its
 * content into a per-document cache folder and starts that file with the shell.
 * FindOrCreateMetadata keeps the cache entry and the file in step with the document's hash and
 * name. Creation builds documents in a nested object space and links them to master objects. It
 * may then ask once for a document type for all of them, hiding the wait form while a chooser is
 * open.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.DMS.Cache;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.BusinessObjects.Outlook;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ListView = DevExpress.ExpressApp.ListView;

namespace VELTETOR.Enterprise.Xaf.Win.Code.DMS;
public static class DmsXafHelperWin
{

    /// <summary>
    /// The checks run in order, and the first one that fails shows a warning and returns: no
    /// document, deleted, not uploaded, then a link with a blank URL. Only after all of them pass
    /// is a link opened or a file fetched.
    /// </summary>
    public static void OpenDocument(this IDocumentProvider documentProvider, XafApplication application)
    {
        if (documentProvider.ProvidedDocument == null)
        {
            application.ShowAlertWarning("There is no Document to open.");
            return;
        }

        if (documentProvider.ProvidedDocument.IsDeleted)
        {
            application.ShowAlertWarning("Document is deleted.");
            return;
        }

        if (!documentProvider.ProvidedDocument.IsUploaded)
        {
            application.ShowAlertWarning("Document is not uploaded yet.");
            return;
        }

        if (documentProvider.ProvidedDocument.IsLink)
        {
            if (string.IsNullOrWhiteSpace(documentProvider.ProvidedDocument.Url))
            {
                application.ShowAlertWarning("Document has empty link!");
                return;
            }

            // A link has no local copy, so any cache entry for the document's Guid is removed
            // before the URL is opened.
            BaseWinApplication baseWinApplication = application.ToElrivioXafWinApplication();
            var md = baseWinApplication.DocumentMetadataCache.Find(documentProvider.ProvidedDocument.Guid);
            if (md != null)
                baseWinApplication.DocumentMetadataCache.Delete(md);

            ProcessUtils.OpenUrl(documentProvider.ProvidedDocument.Url, useBrowserProtocol: true);
            return;
        }

        // The wait form stays up while content may be fetched and written; finally hides it even
        // when fetching, writing or starting the file throws.
        try
        {
            application.ShowWaitForm();

            ProcessUtils.StartWithShell(FindOrCreateMetadata(documentProvider.ProvidedDocument, application).LocalFilePath);
        }
        finally
        {
            application.HideWaitForm();
        }
    }

    /// <summary>
    /// Returns the cache entry for the document after making sure its file exists at cache/&lt;Guid
    /// as 32 hex digits&gt;/&lt;FileName&gt; under the cache directory. An existing entry is reused
    /// only while its ContentHash and FileName match the document. Otherwise its file and entry are
    /// removed and a new entry is created. Content is read only when the file is missing.
    /// </summary>
    public static DocumentMetadata FindOrCreateMetadata(this Document document, XafApplication application)
    {
        BaseWinApplication baseWinApplication = application.ToElrivioXafWinApplication();
        string cacheDirRoot = Path.Combine(baseWinApplication.DocumentMetadataCache.DirectoryPath, "cache");
        if (!Directory.Exists(cacheDirRoot))
        {
            Directory.CreateDirectory(cacheDirRoot);
        }

        string cacheDir = Path.Combine(cacheDirRoot, document.Guid.ToString("N"));
        string filePath = Path.Combine(cacheDir, document.FileName);
        // The trailing separator makes the prefix check match whole folder names, so a path under
        // ...\cache\ab12x cannot pass for folder ...\cache\ab12. A FileName of ..\x.txt resolves
        // to ...\cache\x.txt, lacks the prefix and is rejected.
        string fullCacheDir = Path.GetFullPath(cacheDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        if (!Path.GetFullPath(filePath).StartsWith(fullCacheDir, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException($"Document file name '{document.FileName}' is not valid.");
        }

        DocumentMetadata? md = baseWinApplication.DocumentMetadataCache.Find(document.Guid);
        if (md is not null)
        {
            // A new hash means new content and a new name means a new path, so either one makes
            // the stored copy stale.
            if (md.ContentHash != document.ContentHash || md.FileName != document.FileName)
            {
                if (File.Exists(md.LocalFilePath))
                {
                    try
                    {
                        // The cached file is written read-only, so the attribute is cleared first
                        // or Delete would fail; a file still locked, for example open in another
                        // program, stops the open with an error when the new copy would take its
                        // path, and the entry is kept for a retry; at another path it is left behind.
                        File.SetAttributes(md.LocalFilePath, FileAttributes.Normal);
                        File.Delete(md.LocalFilePath);
                    }
                    catch (Exception ex)
                    {
                        if (string.Equals(md.LocalFilePath, filePath, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidOperationException($"The cached copy of '{md.FileName}' could not be replaced. Close it in other programs and try again.", ex);
                        }
                    }
                }

                baseWinApplication.DocumentMetadataCache.Delete(md);
                md = null;
            }
        }

        if (md == null)
        {
            md = new DocumentMetadata()
            {
                ContentHash = document.ContentHash,
                FileName = document.FileName,
                IsUploaded = document.IsUploaded,
                IsDownloaded = false,
                Id = document.Guid,
                LocalFilePath = filePath
            };

            baseWinApplication.DocumentMetadataCache.Create(md);
        }

        // This also covers an unchanged entry whose file was removed from disk: the content is
        // fetched again and written to the same path.
        if (!File.Exists(md.LocalFilePath))
        {
            var docContent = document.GetContent();
            if(!Directory.Exists(cacheDir))
            {
                Directory.CreateDirectory(cacheDir);
            }

            File.WriteAllBytes(md.LocalFilePath, docContent);
            File.SetAttributes(md.LocalFilePath, FileAttributes.ReadOnly);
        }

        // An entry already marked downloaded gets no Update call, so reopening an unchanged
        // document writes nothing to the cache.
        if (!md.IsDownloaded)
        {
            md.IsDownloaded = true;
            baseWinApplication.DocumentMetadataCache.Update(md, true);
        }

        return md;
    }

    /// <summary>
    /// Shows the Document lookup list as a modal dialog and returns the accepted documents, or an
    /// empty array. Accepting does not save the object space. In single-select mode, a document
    /// stored under the view's LastDocumentCreated metadata takes precedence over the selection and
    /// is fetched into objectSpace.
    /// </summary>
    public static Document[] OpenDocumentChooser(IElrivioObjectSpace objectSpace, XafApplication application, bool onlySingleSelect = false, DevExpress.ExpressApp.Frame? sourceFrame = null, ActionBase? soruceAction = null)
    {
        Document[] selectedObjectsFromDialog = Array.Empty<Document>();

        string documentChooserListViewId = "Document_LookupListView";
        DialogController dc = application.CreateController<DialogController>();
        CollectionSourceBase ds = application.CreateCollectionSource(objectSpace, typeof(Document), documentChooserListViewId, true, CollectionSourceMode.Proxy);
        ListView documentChooserView = application.CreateListView(documentChooserListViewId, ds, false);
        documentChooserView.SetMetadataValue("OnlySingleSelect", onlySingleSelect);
        documentChooserView.SelectionChanged += (sender, e) =>
        {
            // Accept stays enabled only while at least one selected object is a Document.
            dc.AcceptAction.Enabled["Must have selection"] = documentChooserView.GetSelectedObjects().OfType<Document>().Cast<object>().Any();
        };

        DevExpress.ExpressApp.ShowViewParameters svp = new(documentChooserView);
        svp.CreateAllControllers = true;
        svp.TargetWindow = DevExpress.ExpressApp.TargetWindow.NewModalWindow;
        svp.Controllers.Add(dc);

        dc.SaveOnAccept = false;
        dc.Accepting += (sender, e) =>
        {
            if (onlySingleSelect && documentChooserView.TryGetMetadataValue<Document>("LastDocumentCreated", out Document document))
            {
                selectedObjectsFromDialog = new Document[] { objectSpace.GetObject(document) };
            }
            else
            {
                selectedObjectsFromDialog = documentChooserView.GetSelectedObjects().OfType<Document>().ToArray();
            }
        };

        dc.AcceptAction.Enabled["Must have selection"] = false;

        // The result is read after ShowView returns; if the user accepted, the Accepting handler
        // has filled it by then.
        application.ShowViewStrategy.ShowView(svp, new DevExpress.ExpressApp.ShowViewSource(sourceFrame, soruceAction));

        // This check runs whether or not the dialog was accepted, so in single-select mode a
        // recorded LastDocumentCreated is returned even after Cancel.
        if (onlySingleSelect && documentChooserView.TryGetMetadataValue<Document>("LastDocumentCreated", out Document document2))
        {
            selectedObjectsFromDialog = new Document[] { objectSpace.GetObject(document2) };
        }

        return selectedObjectsFromDialog;
    }

    /// <summary>
    /// Asks for a type only when there are documents and the DMS configuration enables the choice,
    /// and applies that one type to all of them; a null choice leaves their types unchanged. In
    /// both paths the wait form ends up shown, either by the chooser after its dialog or by the
    /// hide and show here.
    /// </summary>
    private static void FillDocumentTypeByUserSelectionIfEnabledInConfiguration(XafApplication application, IElrivioObjectSpace objectSpace, params Document[] documents)
    {
        bool isDocumentTypeShown = false;
        if (documents?.Length > 0)
        {
            IDmsConfiguration dmsConfiguration = objectSpace.GetDmsConfiguration();
            if (dmsConfiguration.ShowDocumentTypeSelection)
            {
                isDocumentTypeShown = true;
                DocumentType? documentType = OpenDocumentTypeChooser(objectSpace, application);
                if (documentType != null)
                {
                    foreach (var document in documents)
                    {
                        document.DocumentType = documentType;
                    }
                }
            }
        }

        if (!isDocumentTypeShown)
        {
            application.HideWaitForm();
            application.ShowWaitForm();
        }
    }

    /// <summary>
    /// Shows DocumentType_Chooser_ListView as a popup modal dialog over a nested object space that
    /// is disposed on return. Accept needs exactly one selected type, while Cancel is captioned
    /// Skip and leaves the result null.
    /// </summary>
    private static DocumentType? OpenDocumentTypeChooser(IElrivioObjectSpace objectSpace, XafApplication application, DevExpress.ExpressApp.Frame? sourceFrame = null, ActionBase? sourceAction = null)
    {
        DocumentType? documentType = null;
        string documentChooserListViewId = "DocumentType_Chooser_ListView";
        using var nestedObjectSpace = objectSpace.CreateNestedObjectSpace();
        CollectionSourceBase ds = application.CreateCollectionSource(nestedObjectSpace, typeof(DocumentType), documentChooserListViewId);
        ListView documentChooserView = application.CreateListView(documentChooserListViewId, ds, true);
        DialogController dc = application.CreateController<DialogController>();
        dc.CancelAction.Caption = LocalizationResource.Skip;
        documentChooserView.SelectionChanged += (sender, e) =>
        {
            dc.AcceptAction.Enabled["Must have a single selection"] = documentChooserView.GetSelectedObjects().OfType<DocumentType>().Count() == 1;
        };

        // The form is activated and brought to front once when its controls are created and again
        // when it is first shown; the Shown handler unsubscribes itself, so it runs once.
        documentChooserView.ControlsCreated += (sender, e) =>
        {
            IFrameTemplate? template = dc.Frame.Template;
            if (template as XtraForm is XtraForm form)
            {
                form.Activate();
                form.BringToFront();
                EventHandler? shownHandler = null;
                shownHandler = (sender, e) =>
                {
                    form.Shown -= shownHandler;
                    form.Activate();
                    form.BringToFront();
                };
                form.Shown += shownHandler;
            }
        };

        dc.Accepting += (s, e) =>
        {
            // The selected objects belong to the nested space, which is disposed on return, so the
            // first one is fetched into the caller's objectSpace.
            var selectedObjects = nestedObjectSpace.EnsureBusinessObjects(e.AcceptActionArgs.SelectedObjects);
            if (selectedObjects.Count > 0)
            {
                documentType = objectSpace.GetObject(selectedObjects[0]) as DocumentType;
            }
        };

        DevExpress.ExpressApp.ShowViewParameters svp = new(documentChooserView);
        svp.TargetWindow = DevExpress.ExpressApp.TargetWindow.NewModalWindow;
        svp.Context = DevExpress.ExpressApp.TemplateContext.PopupWindow;
        svp.Controllers.Add(dc);

        // The wait form is hidden while the dialog is open and is shown again afterwards, even if
        // ShowView throws.
        try
        {
            application.HideWaitForm();
            application.ShowViewStrategy.ShowView(svp, new DevExpress.ExpressApp.ShowViewSource(sourceFrame, sourceAction));
        }
        finally
        {
            application.ShowWaitForm();
        }

        return documentType;
    }

    /// <summary>
    /// Creates one document per path in the nested session, in the order of filePaths. A null or
    /// empty array returns an empty array and skips the type chooser. The wait form reports
    /// progress, for three files from Document 1/3 to Document 3/3.
    /// </summary>
    public static Document[] CreateDocuments(string[] filePaths, XafApplication application, IElrivioNestedObjectSpace nestedObjectSpace, params IDocumentsSupported[]? masterObjects)
    {
        if (filePaths == null || filePaths.Length == 0)
        {
            return Array.Empty<Document>();
        }

        Document document = null;
        Document[] result = new Document[filePaths.Length];
        for (int i = 0; i < filePaths.Length; i++)
        {
            application.UpdateWaitForm(null, $"Document {i + 1}/{filePaths.Length}");

            var filePath = filePaths[i];
            document = DocumentManager.CreateFromFile(nestedObjectSpace.ElrivioSession, filePath);
            // With null masterObjects no link is made; both branches link every non-null master
            // and skip null entries.
            if (masterObjects != null)
            {
                if (masterObjects.Length == 1)
                {
                    masterObjects[0]?.LinkDocument(document);
                }
                else if (masterObjects.Length > 1)
                {
                    for (int o = 0; o < masterObjects.Length; o++)
                    {
                        masterObjects[o]?.LinkDocument(document);
                    }
                }
            }

            result[i] = document;
        }

        FillDocumentTypeByUserSelectionIfEnabledInConfiguration(application, nestedObjectSpace, result);
        return result;
    }

    /// <summary>
    /// Follows the same flow as the path overload, but builds each document from an in-memory
    /// stream and its FileName; a null or empty list returns an empty array.
    /// </summary>
    public static Document[] CreateDocuments(List<OutlookFileInMemory> files, XafApplication application, IElrivioNestedObjectSpace nestedObjectSpace, params IDocumentsSupported[]? masterObjects)
    {
        if (files == null || files.Count == 0)
        {
            return Array.Empty<Document>();
        }

        Document document = null;
        var documents = new List<Document>(5);
        for (int i = 0; i < files.Count; i++)
        {
            application.UpdateWaitForm(null, $"Document {i + 1}/{files.Count}");

            var file = files[i];
            document = DocumentManager.CreateFromStream(nestedObjectSpace.ElrivioSession, file.Stream, file.FileName);
            if (masterObjects != null)
            {
                if (masterObjects.Length == 1)
                {
                    masterObjects[0]?.LinkDocument(document);
                }
                else if (masterObjects.Length > 1)
                {
                    for (int o = 0; o < masterObjects.Length; o++)
                    {
                        masterObjects[o]?.LinkDocument(document);
                    }
                }
            }

            documents.Add(document);
        }

        var result = documents.ToArray();
        FillDocumentTypeByUserSelectionIfEnabledInConfiguration(application, nestedObjectSpace, result);
        return result;
    }
}
