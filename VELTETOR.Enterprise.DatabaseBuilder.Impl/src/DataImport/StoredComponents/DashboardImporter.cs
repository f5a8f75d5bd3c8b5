/*
 * Imports dashboard definitions into the database within one unit of work. Import reads documents
 * through the base class and keeps those that StoredComponentDocument.ParseDashboard accepts. It
 * passes them to ExecuteDashboardImport, which loads the existing system dashboards, lets
 * HandleDashboardObjects update or create one DashboardData per document, and then commits. The
 * import options decide which documents are skipped as system or user objects, and whether system
 * dashboards untouched by this run are deleted.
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

public class DashboardImporter : BaseImporter
{
    //--------------------
    // Properties
    //--------------------

    public event EventHandler<DashboardImportArgs>? ImportBegin;
    /// <summary>
    /// ImportEnd gets the same args instance as ImportBegin, with DashboardData set to the created
    /// or updated model.
    /// </summary>
    public event EventHandler<DashboardImportArgs>? ImportEnd;
    /// <summary>
    /// Raised at most once per run, after the unreferenced system dashboards have been passed to
    /// session.Delete but before the commit. ObjectsToDelete holds those dashboards.
    /// </summary>
    public event EventHandler<DashboardImportArgs>? BeforeDeleteLegacyObjects;

    //--------------------
    // Constructors
    //--------------------

    public DashboardImporter(IUnitOfWorkFactory uowFactory) : base(uowFactory)
    {
    }


    //--------------------
    // Methods
    //--------------------            
    public void Import(IDataImportSource source, ImportOptions importOptions, ILogger logger)
    {
        // Documents rejected by ParseDashboard, such as other object types or documents with
        // neither JSON nor XML, are dropped without notice.
        var documents = new List<StoredComponentDocument>();
        foreach (var doc in LoadDocuments(source))
        {
            var storedDoc = StoredComponentDocument.ParseDashboard(doc);
            if (storedDoc is not null)
            { documents.Add(storedDoc); }
        }

        ExecuteDashboardImport(logger, documents, importOptions);
    }

    protected void ExecuteDashboardImport(ILogger logger, List<StoredComponentDocument> documents, ImportOptions importOptions)
    {
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, "Import 'Dashboard' from file ...");
        }

        using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
        {
            // Only system dashboards are loaded. The name lookup below can therefore reuse only a
            // system dashboard, and a document named like a user dashboard creates a new record.
            var existingObjects = new XPQuery<VELTETOR.Enterprise.BusinessModelling.DashboardData>(uow.Session)
                .Where(x => x.IsSystemObject).ToArray();

            // All changes go through this one unit of work and are written by the single
            // CommitChanges. An exception before that point skips the commit.
            HandleDashboardObjects(uow, documents, existingObjects, importOptions, logger);

            uow.CommitChanges();
        }
    }



    //-------------------------------
    // Handle StoredObjects
    //-------------------------------
    private void HandleDashboardObjects(IElrivioSession session, List<StoredComponentDocument> documents, VELTETOR.Enterprise.BusinessModelling.DashboardData[] existingObjects,
        ImportOptions importOptions, ILogger logger)
    {
        // Holds the Guid of every dashboard created or updated in this run. The clean-up step uses
        // it afterwards to find system dashboards that no document refers to.
        HashSet<Guid> importedGuids = new HashSet<Guid>();
        foreach (var storedObjDoc in documents)
        {
            var objData = GetStoredDashboardData(storedObjDoc);

            // A null result, for example from a document with neither JSON nor XML, skips the
            // document without raising any event.
            if (objData == null)
            {
                continue;
            }

            // A document counts as a system object if it says so or if ForceSystemObjects is set.
            // SystemObjects mode imports only those and UserObjects mode only the rest. For
            // example, a user dashboard under ForceSystemObjects becomes a system one and is then
            // skipped in UserObjects mode. Other modes are not filtered here.
            bool forceSystemObject = importOptions.ForceSystemObjects || objData.IsSystemObject;
            if (!forceSystemObject && importOptions.ImportMode == SystemObjectImportMode.SystemObjects)
            {
                continue;
            }
            if (forceSystemObject && importOptions.ImportMode == SystemObjectImportMode.UserObjects)
            {
                continue;
            }

            DashboardImportArgs importArgs = new DashboardImportArgs(objData.Name);
            this.ImportBegin?.Invoke(this, importArgs);

            VELTETOR.Enterprise.BusinessModelling.DashboardData? model = null;

            // A blank name never matches, so such a document always creates a new dashboard. When
            // names are duplicated, the first existing match is taken.
            if (!string.IsNullOrWhiteSpace(objData.Name))
            {
                //lookup by name in Session
                model = existingObjects.FirstOrDefault(x => x.Name == objData.Name);
            }

            //create new Model and save in Session
            if (model == null)
            {
                model = new VELTETOR.Enterprise.BusinessModelling.DashboardData(session.Session);
                model.Name = objData.Name;
            }

            // When ForceSystemObjects is on, the flag is set again after UpdateProperties. A
            // forced import therefore ends as a system object whatever UpdateProperties writes.
            model.IsSystemObject = forceSystemObject;
            model.UpdateProperties(objData);
            importedGuids.Add(model.Guid);
            if (importOptions.ForceSystemObjects)
            { model.IsSystemObject = true; }
            importArgs.DashboardData = model;
            this.ImportEnd?.Invoke(this, importArgs);
        }

        if (importOptions.DeleteLegacySystemObjects)
        {
            // UserObjects mode imports no system documents, so importedGuids cannot show which
            // system dashboards are still wanted. The deletion is skipped in that mode.
            if (importOptions.ImportMode == SystemObjectImportMode.UserObjects)
            { return; }

            var unusedSOs = new List<VELTETOR.Enterprise.BusinessModelling.DashboardData>(15);
            foreach (var so in existingObjects)
            {
                // The flag is read again here because the loop above may have changed it on
                // matched dashboards.
                if (!so.IsSystemObject)
                { continue; }
                if (importedGuids.Contains(so.Guid))
                { continue; }
                unusedSOs.Add(so);
            }

            var importArgs = new DashboardImportArgs("Delete legacy stored objects");
            importArgs.ObjectsToDelete = unusedSOs.OfType<VELTETOR.Enterprise.BusinessModelling.DashboardData>().ToArray();

            if (logger.IsEnabled(LogLevel.Debug))
            {
                var debugMsg = new System.Text.StringBuilder();
                debugMsg.AppendLine("Deleting legacy stored objects:");
                foreach (var x in importArgs.ObjectsToDelete)
                { debugMsg.AppendLine(x.Name); }
                logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, debugMsg.ToString());
            }

            // This call runs before the CommitChanges in ExecuteDashboardImport, so it belongs to
            // the same unit of work as the updates.
            session.Delete(importArgs.ObjectsToDelete);

            this.BeforeDeleteLegacyObjects?.Invoke(this, importArgs);
        }
    }

    /// <summary>
    /// Each document holds either JSON or XML, as set by its constructor. JSON goes through
    /// StoredObjectSerializer and XML through the legacy reader. Null is returned when neither is
    /// present.
    /// </summary>
    private VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory.StoredDashboardData? GetStoredDashboardData(StoredComponentDocument importDocument)
    {
        if (importDocument.JsonObject is not null)
        {
            return VELTETOR.Enterprise.Persistent.Impl.UI.Serializers.StoredObjectSerializer.ToDashboardData(importDocument.JsonObject);
        }
        else if (importDocument.XmlDocument is not null)
        {
            return VELTETOR.Enterprise.Persistent.Impl.UI.Serializers.Deprecated.StoredObjectLegacy.GetStoredDashboardFromXml(importDocument.XmlDocument);
        }

        return null;
    }
}
