/*
 * Imports data into persistent objects by running a set of sync units, each of which supplies
 * DataTables for one target type that a DataTableImporter writes through a unit of work. Start
 * first works out the current run index, then reorders the units so that dependencies run first,
 * and optionally loads a shared source workbook. It then runs each active unit whose stored index
 * is below the run index, and dispatches it by TypeSyncUnitMethod to a single-table, batched or
 * per-batch-commit import. Importer events are re-raised as the processor's own events. Error and
 * reset progress records are written in separate units of work, and ShutDownDelegate is polled
 * between units and batches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DevExpress.Spreadsheet;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit {
    /// <summary>
    /// Holds per-run settings that are copied onto every DataTableImporter it creates, plus the
    /// state of the last Start call (IsRelationError, IndexSyncUnitInfo).
    /// </summary>
    public class SyncUnitProcessor : IDisposable {
        public event EventHandler<BaseSyncUnitArgs> SyncUnitImportBegin;
        public event EventHandler<BaseSyncUnitArgs> SyncUnitImportEnd;

        public event EventHandler<DataTableArgs> DataTableImportBegin;
        public event EventHandler<DataTableArgs> DataTableImportEnd;

        public event EventHandler<BeginImportObjectArgs> ObjectImportBegin;
        public event EventHandler<EndImportObjectArgs> ObjectImportEnd;

        /// <summary>
        /// When true, none of the four sync methods commit their import unit of work, but error and
        /// reset records written by SynchronizeUnit and Start are still committed in their own
        /// units of work.
        /// </summary>
        public bool OnlyAnalysis { get; set; }
        public bool ValidationImportObject { get; set; } = false;

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }
        public IAdoWrapper AdoWrapper { get; }

        public DataImportLogger DataImportLogger { get; private set; }
        /// <summary>
        /// Set by GenerateIndexSyncUnitInfo at the start of each Start call; a unit runs only if
        /// its stored index is lower than this value.
        /// </summary>
        public int IndexSyncUnitInfo { get; private set; }
        /// <summary>
        /// When true, SynchronizeUnit calls the unit's own PreValidationData first, and a false
        /// result marks the unit as failed without importing or raising its begin/end events.
        /// </summary>
        public bool PreValidationData { get; set; }
        /// <summary>
        /// Xlsx bytes; when set, Start loads them into one Workbook and assigns it to every unit it
        /// runs.
        /// </summary>
        public byte[] SourceWorkbookResoucesData { get; set; } = null;
        /// <summary>
        /// Reset to false at the start of each Start call and set after a unit fails with
        /// NotFoundObject errors logged for its own target type.
        /// </summary>
        public bool IsRelationError { get; private set; } = false;
        /// <summary>
        /// Polled by TryShutDown; while null, a run is never stopped early.
        /// </summary>
        public Func<bool> ShutDownDelegate { get; set; }
        public TypeLogLevel LogLevel { get; set; }

        protected ILogger Logger { get; }
        

        private bool disposedValue;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="uowFactory"  type="IUnitOfWorkFactory"> Service pro data. </param>     
        public SyncUnitProcessor(IUnitOfWorkFactory uowFactory, IAdoWrapper adoWrapper = null, ILogger logger = null, IStandardOutput output = null) {
            ElrivioArgumentException.ThrowIfNull(uowFactory, "uowFactory");
            this.AdoWrapper = adoWrapper;
            this.UnitOfWorkFactory = uowFactory;
            this.Logger = logger ?? ElrivioLogger.Get(this);
            this.DataImportLogger = new DataImportLogger(this.Logger, output);
        }

        /// <summary>
        /// Picks every concrete BaseSyncUnit subclass in the assembly, whatever its IsActive value;
        /// inactive ones still take part in dependency ordering.
        /// </summary>
        public virtual bool Start(Assembly assembly) {
            return Start(assembly.GetTypes().Where(i => typeof(BaseSyncUnit).IsAssignableFrom(i) && !i.IsAbstract).ToArray());
        }

        public virtual bool Start(Assembly assembly, string namespaceName) {
            return Start(assembly.GetTypes().Where(i => typeof(BaseSyncUnit).IsAssignableFrom(i) && !i.IsAbstract && i.Namespace == namespaceName).ToArray());
        }

        public virtual bool Start(params Type[] startUnitTypes) {
            // Each type needs a public constructor taking this processor; otherwise
            // Activator.CreateInstance throws.
            return Start(startUnitTypes.Select(i => (BaseSyncUnit)Activator.CreateInstance(i, this)).ToArray());
        }

        /// <summary>
        /// Spustení synchronizační akce
        /// </summary>
        public bool Start(params BaseSyncUnit[] startUnits) {
            // Must run before the loop so IndexSyncUnitInfo is known when each unit's stored index
            // is compared; DefOrderBySyncUnitChain then changes OrderIndex on the given instances.
            GenerateIndexSyncUnitInfo(startUnits);
            DefOrderBySyncUnitChain(startUnits);

            Workbook sourceWorkbook = null;
            if (SourceWorkbookResoucesData != null) {
                sourceWorkbook = new Workbook();
                sourceWorkbook.LoadDocument(SourceWorkbookResoucesData, DocumentFormat.Xlsx);
            }

            IsRelationError = false;
            // One unit of work is shared by every unit in the run, except the per-batch-commit
            // mode, which opens its own units of work per batch.
            using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork()) {
                // Units with a higher OrderIndex run first; DefOrderBySyncUnitChain places
                // dependencies above their dependents.
                foreach (BaseSyncUnit syncUnit in startUnits.Where(w => w.IsActive).OrderByDescending(o => o.OrderIndex)) {


                    // A shutdown ends the run with false, even if no error was logged.
                    if (TryShutDown()) {
                        return false;
                    }

                    // Skips units already finished for this run index. Example: with a run index
                    // of 5, a unit whose stored index is 5 is skipped and one stored at 4 is run.
                    if (syncUnit.GetIndexSyncUnitInfo(uow) < IndexSyncUnitInfo) {
                        syncUnit.SourceWorkbookData = sourceWorkbook;
                        SyncResult result = SynchronizeUnit(syncUnit, uow);

                        // Checks the logger as a whole rather than this unit's result, so errors
                        // logged earlier in the run also lead into this branch when the unit has
                        // dependencies.
                        if (DataImportLogger.IsAnyError && syncUnit.Dependencies != null) {
                            List<Type> synUnitsForResetInfoStatus = new List<Type>();

                            // Example: an Error entry of type NotFoundObject whose RowType is this
                            // unit's TargetType counts as a relation error; a NotFoundObject error
                            // for another type does not.
                            IsRelationError = DataImportLogger.Logs.Any(w => w.TypeMessage == TypesMessage.Error && w.TypesError == TypesError.NotFoundObject && w.RowType == syncUnit.TargetType);
                            if (IsRelationError) {
                                if (!synUnitsForResetInfoStatus.Contains(syncUnit.GetType())) {
                                    synUnitsForResetInfoStatus.Add(syncUnit.GetType());
                                }

                                foreach (Type itemDep in syncUnit.Dependencies) {
                                    if (!synUnitsForResetInfoStatus.Contains(itemDep)) {
                                        synUnitsForResetInfoStatus.Add(itemDep);
                                    }
                                }
                            }

                            // The unit and its dependencies get their stored progress reset in a
                            // separate, always-committed unit of work, and the break then stops
                            // the whole run.
                            if (synUnitsForResetInfoStatus.Count > 0) {
                                using (IElrivioUnitOfWork tuow = UnitOfWorkFactory.CreateUnitOfWork()) {
                                    foreach (Type itemDep in synUnitsForResetInfoStatus) {
                                        // Dependency types that are not among the given units have
                                        // nothing to reset and are skipped.
                                        var unitType = startUnits.FirstOrDefault(f => f.GetType() == itemDep);
                                        if (unitType != null) {
                                            unitType.SaveResetSyncUnitInfo(tuow);
                                        }
                                    }

                                    tuow.CommitChanges();
                                    break;
                                }
                            }
                        }

                        // Any failed unit stops the run; later units wait for the next Start call.
                        if (result.IsError) break;
                    }                   
                }
            }

            // The result comes from the logger, so an error logged by any unit makes Start return
            // false.
            return !DataImportLogger.IsAnyError;
        }

        /// <summary>
        /// Reuses the highest stored run index while some active unit has not finished it, so a
        /// rerun resumes where the last one stopped, and starts a new index otherwise.
        /// </summary>
        private void GenerateIndexSyncUnitInfo(BaseSyncUnit[] startUnits) {
            String[] activeSyncType = startUnits.Where(w => w.IsActive).Select(s => s.GetKeyTargetType()).ToArray();

            using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork()) {
                IndexSyncUnitInfo = uow.Query<SyncUnitInfo>().Max(s => s.IndexSyncUnitInfo);
                // True only if every stored record of an active unit type has reached the highest
                // index and is not marked as still running in batches.
                bool batchRunigsComplete = uow.Query<SyncUnitInfo>().Where(w => activeSyncType.Contains(w.SyncUnitType)).All(s => s.IndexSyncUnitInfo == IndexSyncUnitInfo && s.BatchRuning == false);
                // Compares record count with active key count, so an active unit type with no
                // stored record yet keeps the index from advancing.
                bool allSyncTypes = uow.Query<SyncUnitInfo>().Where(w => activeSyncType.Contains(w.SyncUnitType)).Count() == activeSyncType.Length;

                // && binds tighter than ||. Example: highest index 3, all active records at 3 and
                // not running → 4, so every unit runs; one record at 2 → stays 3, so only that
                // unit runs. An index of 0 always becomes 1.
                if (batchRunigsComplete && allSyncTypes || IndexSyncUnitInfo == 0) {
                    IndexSyncUnitInfo++;
                }
            }
        }

        /// <summary>
        /// Returns the mode's result, or an IsError result when pre-validation fails; an unknown
        /// method gives IsUnknow, which Start does not treat as an error.
        /// </summary>
        private SyncResult SynchronizeUnit(BaseSyncUnit syncUnit, IElrivioUnitOfWork uow) {
            SyncResult sr = null;

            if (PreValidationData && !syncUnit.PreValidationData(uow)) {
                sr = new SyncResult() { IsError = true };
            }
            else {
                OnSyncUnitImportBegin(this, new BaseSyncUnitArgs(syncUnit));

                switch (syncUnit.TypeSyncUnitMethod) {
                    case TypesSyncUnitMethod.SyncOneTable:
                        sr = SyncOneTable(syncUnit, uow);
                        break;

                    case TypesSyncUnitMethod.SyncBatchTable:
                        sr = SyncBatchTable(syncUnit, uow);
                        break;

                    case TypesSyncUnitMethod.SyncBatchTableBatchImport:
                        sr = SyncBatchTableBatchImport(syncUnit, uow);
                        break;

                    case TypesSyncUnitMethod.SyncBatchTableBatchImportCommit:
                        sr = SyncBatchTableBatchImportCommit(syncUnit, uow);
                        break;

                    default:
                        sr = new SyncResult() { IsUnknow = true };
                        break;
                }

                OnSyncUnitImportEnd(this, new BaseSyncUnitArgs(syncUnit));
            }

            // Error info is saved in its own unit of work and committed even when OnlyAnalysis is
            // set or the shared unit of work is never committed.
            if (DataImportLogger.IsAnyError || sr.IsError) {
                using (IElrivioUnitOfWork tUow = UnitOfWorkFactory.CreateUnitOfWork()) {
                    syncUnit.SaveErrorUnitInfo(tUow);
                    tUow.CommitChanges();
                }
            }

            return sr;
        }

        /// <summary>
        /// Synchronizace jedne tabulky bez dávkovaní
        /// </summary>
        private SyncResult SyncOneTable(BaseSyncUnit syncUnit, IElrivioUnitOfWork uow) {
            // Loads the whole source table at once; the shutdown check comes after the load,
            // before any import.
            XPClassInfo classInfo = uow.GetClassInfo(syncUnit.TargetType);

            using (DataTable sourceTable = syncUnit.GetDataTable(uow, null)) {
                if (TryShutDown()) return new SyncResult() { IsStopped = true };


                // importer
                using (DataTableImporter importer = new DataTableImporter(uow, classInfo, sourceTable, this.DataImportLogger)) {
                    importer.LogLevel = LogLevel;
                    importer.OnlyAnalysis = this.OnlyAnalysis;
                    RegisterDataImporterEvents(importer);

                    ImportOptions importOptions = GetImportOptions();
                    importer.ValidationImportObject = this.ValidationImportObject;
                    importer.Import(importOptions);

                    // Tree post-processing runs only after a successful import, and before events
                    // are detached, so its events still reach subscribers.
                    if (!importer.IsError && importer.IsTreeTable) {
                        importer.PostImportTreeTable(importOptions, null);
                    }

                    UnregisterDataImporterEvents(importer);

                    if (importer.IsError) return new SyncResult() { IsError = true };
                    else {
                        try {
                            // Progress is saved in the same unit of work as the imported objects,
                            // so both are committed together; a failure here is logged with its
                            // stack trace and turns into an error result.
                            syncUnit.SaveEndSyncUnitInfo(uow, sourceTable);

                            if (!OnlyAnalysis) {
                                uow.CommitChanges();
                            }
                        
                        }
                        catch (Exception ex) {
                            DataImportLogger.LogError($"SyncUnitProcessor Error: {ex.Message} \n\r {ex.StackTrace} ");
                            return new SyncResult() { IsError = true };
                        }

                        return new SyncResult();
                    }
                }
            }
        }

        /// <summary>
        /// Synchronizace tabulky pomocí dávkovaní
        /// </summary>
        private SyncResult SyncBatchTable(BaseSyncUnit syncUnit, IElrivioUnitOfWork uow) {
            // One importer is reused for every batch, and all batches go into the shared unit of
            // work, which is committed once after the last batch.
            XPClassInfo classInfo = uow.GetClassInfo(syncUnit.TargetType);

            IEnumerable<DataTable> batchTables = syncUnit.GetBatchDataTables(uow);

            // importer
            ImportOptions importOptions = GetImportOptions();
            using (DataTableImporter importer = new DataTableImporter(uow, classInfo, this.DataImportLogger)) {
                importer.LogLevel = LogLevel;
                importer.OnlyAnalysis = this.OnlyAnalysis;
                RegisterDataImporterEvents(importer);
                importer.ValidationImportObject = this.ValidationImportObject;

                int indexSyncUnitInfo = 0;
                // Keeps the last batch so it can be passed to SaveEndSyncUnitInfo; it stays null
                // if the unit yields no batches.
                DataTable sourceTable = null;
                // Every batch is imported even after an earlier one set IsError; the error is
                // checked once after the loop.
                foreach (DataTable tableBatch in batchTables) {
                    sourceTable = tableBatch;
                    indexSyncUnitInfo++;

                    // Stopping here returns before any commit, so the batches imported so far stay
                    // uncommitted in the shared unit of work.
                    if (TryShutDown()) {
                        return new SyncResult() { IsStopped = true };
                    }

                    importer.SetDataTable(tableBatch);
                    importer.Import(importOptions);
                }

                if (!importer.IsError && importer.IsTreeTable) {
                    importer.PostImportTreeTable(importOptions, null);
                }

                UnregisterDataImporterEvents(importer);

                if (importer.IsError) return new SyncResult() { IsError = true };
                else {
                    try {
                        syncUnit.SaveEndSyncUnitInfo(uow, sourceTable);

                        if (!OnlyAnalysis) {
                            uow.CommitChanges();
                        }
                        
                    }
                    catch (Exception ex) {
                        DataImportLogger.LogError($"SyncUnitProcessor Error: {ex.Message} \n\r {ex.StackTrace} ");
                        return new SyncResult() { IsError = true };
                    }

                    return new SyncResult();
                }
            }
        }

        /// <summary>
        /// Synchronizace tabulky pomocí dávkovaní s importem po dávkách
        /// </summary>
        private SyncResult SyncBatchTableBatchImport(BaseSyncUnit syncUnit, IElrivioUnitOfWork uow) {
            // The unit drives the batching: BatchDataTablesGenerate calls batchPerform once per
            // table, and the callback returns false once the importer has an error.
            XPClassInfo classInfo = uow.GetClassInfo(syncUnit.TargetType);


            using (DataTableImporter importer = new DataTableImporter(uow, classInfo, DataImportLogger)) {
                ImportOptions importOptions = GetImportOptions();
                importer.LogLevel = LogLevel;
                importer.OnlyAnalysis = OnlyAnalysis;
                RegisterDataImporterEvents(importer);
                importer.ValidationImportObject = this.ValidationImportObject;

                     
                Func<DataTable, int, bool> batchPerform = (dataTable, indexBatchSyncUnitInfo) => {
                    importer.SetDataTable(dataTable);  
                    importer.Import(importOptions);

                    return !importer.IsError;
                };

                syncUnit.BatchDataTablesGenerate(uow, batchPerform);

                if (!importer.IsError && importer.IsTreeTable) {
                    importer.PostImportTreeTable(importOptions, null);
                }

                UnregisterDataImporterEvents(importer);

                if (importer.IsError) return new SyncResult() { IsError = true };
                else {
                    try {
                        // No single source table exists in this mode, so null is passed as the
                        // table.
                        syncUnit.SaveEndSyncUnitInfo(uow, null);

                        if (!OnlyAnalysis) {
                            uow.CommitChanges();
                        }
                       
                    }
                    catch (Exception ex) {
                        DataImportLogger.LogError($"SyncUnitProcessor Error: {ex.Message} \n\r {ex.StackTrace} ");
                        return new SyncResult() { IsError = true };
                    }

                    return new SyncResult();
                }
            }
        }

        /// <summary>
        /// Each batch is imported and committed in its own new unit of work together with its batch
        /// progress record, so earlier batches stay saved if a later one fails. A final unit of
        /// work then runs the tree post-processing for the whole unit.
        /// </summary>
        private SyncResult SyncBatchTableBatchImportCommit(BaseSyncUnit syncUnit, IElrivioUnitOfWork uow) {
            XPClassInfo classInfo = uow.GetClassInfo(syncUnit.TargetType);

            // Rows from GetDataTableErrorRows are shared by every batch importer and by the final
            // tree pass.
            using (DataTable errorImportTreeTable = syncUnit.GetDataTableErrorRows(uow)) {
                Func<DataTable, int, bool> batchPerform = (dataTable, indexBatchSyncUnitInfo) => {
                    using (var nuow = UnitOfWorkFactory.CreateUnitOfWork()) {
                        DataTableImporter importer = new DataTableImporter(nuow, classInfo, this.DataImportLogger, errorImportTreeTable);
                        importer.OnlyAnalysis = this.OnlyAnalysis;
                        importer.LogLevel = LogLevel;
                        RegisterDataImporterEvents(importer);

                        ImportOptions importOptions = GetImportOptions();
                        importer.ValidationImportObject = this.ValidationImportObject;

                        importer.SetDataTable(dataTable);
                        // Only this mode applies the unit's custom date-time formats;
                        // GetImportOptions returns a new object per call, so the formats apply to
                        // this batch only.
                        importOptions.CustomDateTimeFormats = syncUnit.GetCustomDateTimeFormats();
                        importer.Import(importOptions);

                        if (!importer.IsError) {
                            try {
                                if (importer.IsTreeTable) {
                                    // For tree tables, the importer's key for rows in the error
                                    // tree table is stored with the batch progress record.
                                    string keyInRowErrorImportTreeTable = importer.GetKeyInRowErrorImportTreeTable();
                                    syncUnit.SaveEndBatchSyncUnitInfo(nuow, indexBatchSyncUnitInfo, dataTable, keyInRowErrorImportTreeTable);
                                }
                                else {
                                    syncUnit.SaveEndBatchSyncUnitInfo(nuow, indexBatchSyncUnitInfo, dataTable, null);
                                }

                                if (!OnlyAnalysis) {
                                    nuow.CommitChanges();
                                }                                    
                            }
                            catch (Exception ex) {
                                DataImportLogger.LogError($"SyncUnitProcessor Error: {ex.Message} \n\r {ex.StackTrace} ");
                                return false;
                            }
                        }

                        UnregisterDataImporterEvents(importer);

                        return !importer.IsError;
                    }
                };

                // A true return from BatchDataTablesGenerate is taken as failure, and the final
                // tree pass is skipped.
                if (syncUnit.BatchDataTablesGenerate(uow, batchPerform)) return new SyncResult() { IsError = true };

                using (var nuow = UnitOfWorkFactory.CreateUnitOfWork()) {
                    // This importer gets no data table; it only runs PostImportTreeTable, which is
                    // called here without checking IsTreeTable.
                    DataTableImporter importer = new DataTableImporter(nuow, classInfo, this.DataImportLogger, errorImportTreeTable);
                    importer.LogLevel = LogLevel;
                    importer.OnlyAnalysis = this.OnlyAnalysis;
                    RegisterDataImporterEvents(importer);

                    ImportOptions importOptions = GetImportOptions();
                    importer.ValidationImportObject = this.ValidationImportObject;

                    importer.PostImportTreeTable(importOptions, null);

                    UnregisterDataImporterEvents(importer);

                    if (importer.IsError) {
                        return new SyncResult() { IsError = true };
                    }
                    else {
                        // An exception from saving or committing here is not caught in this method
                        // and propagates out of Start.
                        syncUnit.SaveEndSyncUnitInfo(nuow, null);

                        if (!OnlyAnalysis) {
                            nuow.CommitChanges();
                        }
                        
                        return new SyncResult();
                    }
                }
            }
        }
                
        /// <summary>
        /// Vytvoření options pro import objektu z Dt
        /// </summary>
        private ImportOptions GetImportOptions() {
            // importer
            ImportOptions importOptions = new ImportOptions() {
                ThrowExceptionOnImportError = false
            };

            // With ThrowExceptionOnImportError off, import failures show up through the importer's
            // IsError and the shared logger instead of exceptions.
            return importOptions;
        }

        /// <summary>
        /// Získání pořadí synchronizací v závislosti na datových závislostech
        /// </summary>
        /// <param name="startUnits"></param>
        private void DefOrderBySyncUnitChain(BaseSyncUnit[] startUnits) {
            // Each unit pushes its dependencies above its own OrderIndex, recursively, so Start's
            // descending order runs a dependency before its dependents.
            startUnits.ForEach(i => {
                AddAndDefOrderForDependecies(i);
            });

            void AddAndDefOrderForDependecies(BaseSyncUnit syncUnit) {
                if (syncUnit.Dependencies != null) {
                    syncUnit.Dependencies.ForEach(i => {
                        var dependecySyncUnit = startUnits.FirstOrDefault(f => f.GetType() == i);
                        if (dependecySyncUnit != null) {
                            // Example: A depends on B. If A is 5 and B is 2, B becomes 6; if both
                            // are 0, B becomes 1. A dependency reached more than once is raised
                            // again on each visit.
                            if (syncUnit.OrderIndex > dependecySyncUnit.OrderIndex) {
                                dependecySyncUnit.OrderIndex = syncUnit.OrderIndex + 1;
                            }
                            else {
                                dependecySyncUnit.OrderIndex += 1;
                            }

                            // A cycle such as A→B→A keeps raising the indexes on each recursion,
                            // and the limit of 1000 turns it into an InvalidOperationException
                            // instead of endless recursion.
                            if (dependecySyncUnit.OrderIndex < 1000) {
                                AddAndDefOrderForDependecies(dependecySyncUnit);
                            }
                            else {
                                throw new InvalidOperationException("Není povolena Vazba A-B a zároven B-A. Nelze urcit, který SyncUnit se má spustit dríve.");
                            }
                        }
                    });
                }
            }

        }
        
        private bool TryShutDown() {
            // Returns false when no delegate is set.
            return ShutDownDelegate != null && ShutDownDelegate();
        }


        /// <summary>
        /// Relays importer events so handlers attached to the processor receive them, with the
        /// processor as sender.
        /// </summary>
        private void RegisterDataImporterEvents(DataTableImporter importer) {
            importer.DataTableImportBegin += OnDataTableImportBegin;
            importer.DataTableImportEnd += OnDataTableImportEnd;

            importer.ObjectImportBegin += OnObjectImportBegin;
            importer.ObjectImportEnd += OnObjectImportEnd;
        }

        private void UnregisterDataImporterEvents(DataTableImporter importer) {
            importer.DataTableImportBegin -= OnDataTableImportBegin;
            importer.DataTableImportEnd -= OnDataTableImportEnd;

            importer.ObjectImportBegin -= OnObjectImportBegin;
            importer.ObjectImportEnd -= OnObjectImportEnd;
        }


        /// <summary>
        /// Virtual so a subclass can intercept relayed importer events; the base just re-raises
        /// them with this processor as sender.
        /// </summary>
        public virtual void OnObjectImportBegin(object sender, BeginImportObjectArgs e) {
            ObjectImportBegin?.Invoke(this, e);
        }

        public virtual void OnObjectImportEnd(object sender, EndImportObjectArgs e) {
            ObjectImportEnd?.Invoke(this, e);
        }

        public virtual void OnDataTableImportBegin(object sender, DataTableArgs e) {
            DataTableImportBegin?.Invoke(this, e);
        }

        public virtual void OnDataTableImportEnd(object sender, DataTableArgs e) {
            DataTableImportEnd?.Invoke(this, e);
        }

        public virtual void OnSyncUnitImportBegin(object sender, BaseSyncUnitArgs e) {
            SyncUnitImportBegin?.Invoke(this, e);
        }

        public virtual void OnSyncUnitImportEnd(object sender, BaseSyncUnitArgs e) {
            SyncUnitImportEnd?.Invoke(this, e);
        }


        /// <summary>
        /// Only records that disposal happened, so repeated calls do nothing more.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                disposedValue = true;
            }
        }

        /// <summary>
        /// The Dispose method is called when the processor is no longer required by the caller and therefore may be disposed.
        /// </summary>
        public void Dispose() {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
