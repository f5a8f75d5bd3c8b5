/*
 * Imports stored views, such as filters, headers and list views, into the database within one unit
 * of work. Import reads documents through the base class and keeps those that
 * StoredComponentDocument.ParseStoredView accepts. ExecuteStoredViewImport loads the existing
 * system views and lets HandleStoredViewObjects create or update one StoredView per document
 * before committing. An existing view is reused only when both its name and its target type match.
 * The import options control which documents count as system or user objects and whether stale
 * system views are deleted. Events fire before and after each view, and once for the clean-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.StoredComponents;

public class StoredComponentImporter : BaseImporter
{
    //--------------------
    // Properties
    //--------------------
    public event EventHandler<StoredViewImportArgs>? ImportBegin;
    /// <summary>
    /// ImportEnd receives the same args instance as ImportBegin, now carrying the StoredView that
    /// was created or updated.
    /// </summary>
    public event EventHandler<StoredViewImportArgs>? ImportEnd;
    /// <summary>
    /// Raised after the stale system views have been handed to session.Delete, while the unit of
    /// work is still uncommitted.
    /// </summary>
    public event EventHandler<StoredViewImportArgs>? BeforeDeleteLegacyObjects;

    //--------------------
    // Constructors
    //--------------------

    public StoredComponentImporter(IUnitOfWorkFactory uowFactory) : base(uowFactory)
    {
    }


    //--------------------
    // Methods
    //--------------------            
    public void Import(IDataImportSource source, ImportOptions importOptions, ILogger logger)
    {
        var documents = new List<StoredComponentDocument>();
        foreach (var doc in LoadDocuments(source))
        {
            // Documents that are not stored views, or that have neither JSON nor XML, are left
            // out.
            var storedDoc = StoredComponentDocument.ParseStoredView(doc);
            if (storedDoc is not null)
            { documents.Add(storedDoc); }
        }

        ExecuteStoredViewImport(logger, documents, importOptions);
    }

    protected void ExecuteStoredViewImport(ILogger logger, List<StoredComponentDocument> documents, ImportOptions importOptions)
    {
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, "Import 'Stored View' from file ...");
        }

        using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            // Only views flagged as system objects are loaded. Lookups below never reuse a user
            // view, and that view stays as it is.
            var existingObjects = new XPQuery<VELTETOR.Enterprise.BusinessModelling.StoredView>(uow.Session)
                .Where(x => x.IsSystemObject).ToArray();

            // HandleStoredViewObjects works on this same unit of work, and its edits and deletions
            // are saved together by the single CommitChanges. An exception skips the commit.
            HandleStoredViewObjects(uow, documents, existingObjects, importOptions, logger);

            uow.CommitChanges();
        }

        // The 'OK' message is logged only after the commit has returned.
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, "OK");
        }
    }


    //-------------------------------
    // Handle StoredObjects
    //-------------------------------
    private void HandleStoredViewObjects(IElrivioSession session,
        List<StoredComponentDocument> documents,
        VELTETOR.Enterprise.BusinessModelling.StoredView[] existingObjects,
        ImportOptions importOptions,
        ILogger logger)
    {
        // Collects the Guid of each view created or updated in this run. The legacy clean-up uses
        // it to tell kept system views from stale ones.
        HashSet<Guid> importedGuids = new HashSet<Guid>();
        foreach (var storedObjDoc in documents)
        {
            var objData = GetStoredViewData(storedObjDoc);

            // A null result skips the document, and no event is raised for it.
            if (objData == null)
            {
                continue;
            }

            // A document is a system object if the document says so or ForceSystemObjects is on.
            // SystemObjects mode keeps only those and UserObjects mode only the others. For
            // example, a plain document under ForceSystemObjects is skipped in UserObjects mode.
            bool forceSystemObject = importOptions.ForceSystemObjects || objData.IsSystemObject;
            if (!forceSystemObject && importOptions.ImportMode == SystemObjectImportMode.SystemObjects)
            {
                continue;
            }
            if (forceSystemObject && importOptions.ImportMode == SystemObjectImportMode.UserObjects)
            {
                continue;
            }

            StoredViewImportArgs importArgs = new StoredViewImportArgs(objData.Name);
            this.ImportBegin?.Invoke(this, importArgs);

            VELTETOR.Enterprise.BusinessModelling.StoredView? model = null;

            if (!string.IsNullOrWhiteSpace(objData.Name))
            {
                //lookup by name and TargetType in Session
                model = existingObjects.FirstOrDefault(x => x.Name == objData.Name && x.TargetType is not null && x.TargetType.IsValid && x.TargetType.SystemType == objData.TargetType.SystemType);
            }

            //create new Model and save in Session
            if (model == null)
            {
                model = new VELTETOR.Enterprise.BusinessModelling.StoredView(session.Session);
                model.Name = objData.Name;
            }

            // Under ForceSystemObjects the flag is written again after UpdateProperties. A forced
            // view therefore stays a system object whatever UpdateProperties sets.
            model.IsSystemObject = forceSystemObject;
            model.UpdateProperties(objData);
            importedGuids.Add(model.Guid);
            if (importOptions.ForceSystemObjects)
            { model.IsSystemObject = true; }
            importArgs.StoredView = model;
            this.ImportEnd?.Invoke(this, importArgs);
        }

        if (importOptions.DeleteLegacySystemObjects)
        {
            // Without imported system views, importedGuids cannot show which system views are
            // still wanted, so the clean-up returns early in UserObjects mode.
            if (importOptions.ImportMode == SystemObjectImportMode.UserObjects)
            { return; }

            var unusedSOs = new List<VELTETOR.Enterprise.BusinessModelling.StoredView>(15);
            foreach (var so in existingObjects)
            {
                // The flag is read again because the loop above may have changed it on a matched
                // view.
                if (!so.IsSystemObject)
                { continue; }
                if (importedGuids.Contains(so.Guid))
                { continue; }
                unusedSOs.Add(so);
            }

            var importArgs = new StoredViewImportArgs("Delete legacy stored objects");
            importArgs.ObjectsToDelete = unusedSOs.OfType<VELTETOR.Enterprise.BusinessModelling.StoredView>().ToArray();

            if (logger.IsEnabled(LogLevel.Debug))
            {
                var debugMsg = new System.Text.StringBuilder();
                debugMsg.AppendLine("Deleting legacy stored objects:");
                foreach (var x in importArgs.ObjectsToDelete)
                { debugMsg.AppendLine(x.Name); }
                logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, debugMsg.ToString());
            }

            // This call comes before CommitChanges in ExecuteStoredViewImport, so the deletion
            // goes into the same unit of work as the imports.
            session.Delete(importArgs.ObjectsToDelete);

            this.BeforeDeleteLegacyObjects?.Invoke(this, importArgs);
        }
    }

    /// <summary>
    /// JSON documents are converted with the unit of work factory. XML documents are dispatched by
    /// root name.
    /// </summary>
    private VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory.StoredViewData? GetStoredViewData(StoredComponentDocument importDocument)
    {
        if (importDocument.JsonObject is not null)
        {
            return VELTETOR.Enterprise.Persistent.Impl.UI.Serializers.StoredObjectSerializer.ToStoredView(this.UnitOfWorkFactory, importDocument.JsonObject);
        }
        else if (importDocument.XmlDocument is not null)
        {
            // A 'StoredHeader' root passes ParseStoredView but matches neither branch here, so it
            // yields null and is skipped.
            if (importDocument.XmlDocument.DocumentElement.Name == "StoredFilter")
            {
                return VELTETOR.Enterprise.Persistent.Impl.UI.Serializers.Deprecated.StoredObjectLegacy.GetStoredFilterFromXml(importDocument.XmlDocument);
            }
            if (importDocument.XmlDocument.DocumentElement.Name == "StoredListView")
            {
                return VELTETOR.Enterprise.Persistent.Impl.UI.Serializers.Deprecated.StoredObjectLegacy.GetStoredListViewFromXml(importDocument.XmlDocument);
            }
        }

        return null;
    }
}
