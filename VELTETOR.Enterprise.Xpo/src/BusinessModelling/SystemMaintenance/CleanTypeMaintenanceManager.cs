/*
 * Deletes old or surplus records of configured persistent types in batches, optionally archiving
 * each deleted object to a text file first. ExecuteAsync takes the enabled settings one at a time.
 * It first runs an age phase through RemoveDatabaseRecordsAsync until a batch comes back short,
 * then, if MaxRecordCount is set, a trimming phase through
 * RemoveDatebaseRecordByMaxRecordCountAsync that deletes the oldest rows by the driving date
 * property. Each batch uses its own unit of work and commits on its own, so batches already
 * removed stay removed if a later one fails. Archived objects go to a per-day folder under the
 * maintenance's archiving directory.
 */
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;
using System.Text.Json.Nodes;


namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance
{
    /// <summary>
    /// Owns no resources of its own; it holds only the maintenance source, a unit-of-work factory
    /// and a logger.
    /// </summary>
    public class CleanTypeMaintenanceManager : IDisposable
    {
        //__________________________________________________________________________________________
        #region Constants
        //__________________________________________________________________________________________

        const String ARCHIVING_FILE_SUFFIX = ".txt";
        /// <summary>
        /// Gives per-day archive folder names with a two-digit day and month and a four-digit year,
        /// dot separated; both day-name helpers use it.
        /// </summary>
        const String ARCHIVING_DIRECTORY_DATE_FORMAT = "dd.MM.yyyy";

        //__________________________________________________________________________________________
        #endregion Constants
        //__________________________________________________________________________________________
        #region Properties
        //__________________________________________________________________________________________

        public ICleanTypeMaintenance CleanTypeMaintenance { get; }
        private ILogger Logger { get; }
        /// <summary>
        /// Every delete batch and the record count each open a fresh unit of work from this
        /// factory, and the direct-SQL branches switch on its DatabaseProvider.
        /// </summary>
        private IUnitOfWorkFactory UnitOfWorkFactory { get; }

        //__________________________________________________________________________________________
        #endregion Properties
        //__________________________________________________________________________________________
        #region Constructor
        //__________________________________________________________________________________________


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uowFactory"></param>
        /// <param name="cleanTypeMaintenance"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public CleanTypeMaintenanceManager(IUnitOfWorkFactory uowFactory, ICleanTypeMaintenance cleanTypeMaintenance)
        {
            // Both dependencies are required, so a null argument fails at construction rather than
            // during a maintenance run.
            ElrivioArgumentException.ThrowIfNull(uowFactory, nameof(uowFactory));
            ElrivioArgumentException.ThrowIfNull(cleanTypeMaintenance, nameof(cleanTypeMaintenance));
            CleanTypeMaintenance = cleanTypeMaintenance;
            UnitOfWorkFactory = uowFactory;
            Logger = ElrivioLogger.Get(this);
        }

        //__________________________________________________________________________________________
        #endregion Constructor
        //__________________________________________________________________________________________
        #region Destructor / Dispose
        //__________________________________________________________________________________________


        /// <summary>
        /// Destructor
        /// </summary>
        ~CleanTypeMaintenanceManager() => Dispose();

        /// <summary>
        /// Releases all resources used
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already run, so the finalizer is suppressed and the cleanup does
            // not run a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="isDisposingManagedResourcesEnabled">I parameters are true managed resources should be released.</param>
        protected virtual void Dispose(Boolean isDisposingManagedResourcesEnabled)
        {
        }

        //__________________________________________________________________________________________
        #endregion Destructor / Dispose
        //__________________________________________________________________________________________
        #region Methods
        //__________________________________________________________________________________________


        /// <summary>
        /// Executes the clean type maintenance of all CleanTypeSettings that are defined in the DB.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Loads every stored setting and hands it to the overload below, which does the
            // filtering and the work.
            var cleanTypeSettings = await CleanTypeMaintenance.GetCleanTypeSettingsAsync(cancellationToken);
            await ExecuteAsync(cleanTypeSettings, cancellationToken);
        }

        /// <summary>
        /// Executes the clean type maintenance for the specified settings.
        /// </summary>
        /// <param name="cleanTypeSettings"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task ExecuteAsync(IEnumerable<ICleanTypeSetting> cleanTypeSettings, CancellationToken cancellationToken = default)
        {
            // A null sequence is a no-op, and settings with IsEnabled false are skipped.
            if (cleanTypeSettings is { })
            {
                cleanTypeSettings = cleanTypeSettings.Where(x => x.IsEnabled);
                foreach (var cleanTypeSetting in cleanTypeSettings)
                {
                    Int32 totalRemoveCount = 0;
                    // Taken once per setting and reused in the success log and in both error
                    // messages.
                    var startDate = DateTimeProvider.Now;
                    try
                    {
                        // Repeats batches until one removes fewer rows than RemoveBatchItemCount.
                        // With a batch size of 100, batches of 100, 100 and 37 stop after the
                        // third, for a total of 237.
                        while (true)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            var removeCount = await RemoveDatabaseRecordsAsync(cleanTypeSetting, cancellationToken);
                            totalRemoveCount += removeCount;
                            // A zero result always ends the loop, which also covers a batch size
                            // of 0 and providers with no direct-SQL case.
                            if (removeCount != 0 && removeCount == cleanTypeSetting.RemoveBatchItemCount)
                            {
                                if (CleanTypeMaintenance.TypeCleanOperationSleepInterval > TimeSpan.Zero)
                                {
                                    // The optional pause between full batches can itself be
                                    // cancelled through the token.
                                    await Task.Delay(CleanTypeMaintenance.TypeCleanOperationSleepInterval, cancellationToken);
                                }
                                continue;
                            }
                            break;
                        }

                        var message = $"Clean maintenance was successful. Type: {cleanTypeSetting.PersistentType}," +
              $" Start: {startDate:G}, Removed object count: {totalRemoveCount}";
                        Logger.LogInformation(ElrivioLogSections.DATABASE_MAINTENANCE, message);
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including cancellation, is wrapped with the counts so far
                        // and rethrown. This stops the whole run, so later settings are not
                        // processed.
                        throw new InvalidOperationException($"There was an error while deleting the data! Type: {cleanTypeSetting.PersistentType}," +
                            $" Start: {startDate:G}, Removed object count: {totalRemoveCount}", ex);
                    }

                    // The trimming phase runs only after the age phase, so it counts what is left
                    // after old rows are gone.
                    if (cleanTypeSetting.MaxRecordCount.HasValue)
                    {
                        try
                        {
                            // Trimming deletes in ascending order of the driving property, so that
                            // property name is required.
                            if (String.IsNullOrWhiteSpace(cleanTypeSetting.DrivingDateTimePropertyName))
                            {
                                throw new InvalidOperationException("DrivingDateTimePropertyName has to be set in combination with MaxRecordCount !");
                            }

                            Int32 totalCount = 0;
                            CriteriaOperator criteria = null;

                            cancellationToken.ThrowIfCancellationRequested();
                            XPClassInfo classInfo;
                            // This unit of work serves only for the class lookup and the count,
                            // and it is disposed before any deletion starts.
                            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
                            {
                                classInfo = uow.GetClassInfoSafely(cleanTypeSetting.PersistentType);
                                if (classInfo == null)
                                {
                                    throw new InvalidOperationException(string.Format("ClassInfo for Type {0} does not exists !",
                                        cleanTypeSetting.PersistentType.FullName));
                                }

                                if (!String.IsNullOrWhiteSpace(cleanTypeSetting.CriteriaString))
                                {
                                    criteria = CriteriaOperator.Parse(cleanTypeSetting.CriteriaString);
                                }

                                // Counts rows through a Count() aggregate limited by
                                // CriteriaString when given. OlderThanInterval is not applied
                                // here.
                                var countResult = await uow.EvaluateAsync(classInfo, CriteriaOperator.Parse("Count()"), criteria, cancellationToken);
                                if (countResult != null)
                                {
                                    // A null count leaves totalCount at 0, which makes toRemove
                                    // negative or zero, so nothing is trimmed.
                                    totalCount = (Int32)countResult;
                                }
                            }

                            Int32 removedCount = 0;
                            // Nullable arithmetic on MaxRecordCount. With 1250 rows and a maximum
                            // of 1000, toRemove is 250.
                            var toRemove = totalCount - cleanTypeSetting.MaxRecordCount;
                            while (toRemove > 0 && toRemove > removedCount)
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                // Asks for no more than remains. With batch size 100 and toRemove
                                // 250, the requests are 100, 100 and then 50.
                                var removeCount = await RemoveDatebaseRecordByMaxRecordCountAsync(cleanTypeSetting, Math.Min(cleanTypeSetting.RemoveBatchItemCount, toRemove.Value - removedCount), classInfo, criteria, cancellationToken);
                                removedCount += removeCount;
                                totalRemoveCount += removeCount;
                                // A batch smaller than RemoveBatchItemCount ends trimming. In the
                                // example, the final 50 stops the loop at exactly 250 removed.
                                if (removeCount == 0 || removeCount != cleanTypeSetting.RemoveBatchItemCount)
                                {
                                    break;
                                }
                                if (CleanTypeMaintenance.TypeCleanOperationSleepInterval > TimeSpan.Zero)
                                {
                                    await Task.Delay(CleanTypeMaintenance.TypeCleanOperationSleepInterval, cancellationToken);
                                }
                            }

                            criteria = null;
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidOperationException($"There was an error while deleting the data! Type: {cleanTypeSetting.PersistentType}," +
                                $" Start: {startDate:G}, Removed object count: {totalRemoveCount}", ex);
                        }

                        // Pauses once after trimming, before the next setting is processed.
                        if (CleanTypeMaintenance.TypeCleanOperationSleepInterval > TimeSpan.Zero)
                        {
                            await Task.Delay(CleanTypeMaintenance.TypeCleanOperationSleepInterval, cancellationToken);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Deletes up to batchItemCount rows of the type, oldest first by
        /// DrivingDateTimePropertyName, and returns how many went. Direct SQL ignores the criteria
        /// parameter. Providers without a case here return 0, which ends the caller's loop.
        /// </summary>
        private async Task<Int32> RemoveDatebaseRecordByMaxRecordCountAsync(ICleanTypeSetting cleanTypeSetting, Int32 batchItemCount, XPClassInfo classInfo, CriteriaOperator criteria, CancellationToken cancellationToken = default)
        {
            Int32 removedRecords = 0;
            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
            {
                // Raw SQL bypasses XPO object loading, so no archiving happens on this path even
                // when IsDataArchivingEnabled is set.
                if (cleanTypeSetting.UseDeleteByDirectSql)
                {
                    if (!string.IsNullOrEmpty(cleanTypeSetting.CriteriaString))
                    {
                        throw new InvalidOperationException("Clean type Settings with UseDeleteByDirectSql=true cannot have CriteriaString! It is not supported!");
                    }
                    switch (this.UnitOfWorkFactory.DatabaseProvider)
                    {
                        case DatabaseProviderType.SQLSERVER:
                            // The Id subquery picks the batchItemCount oldest rows by the
                            // driving property. CriteriaString is rejected above, so the whole
                            // table is the scope.
                            removedRecords = await uow.ExecuteNonQueryAsync(
                                $@"
DELETE FROM ""{classInfo.TableName}""
WHERE ""Id"" IN (
	SELECT TOP  {batchItemCount} ""Id""
    FROM ""{classInfo.TableName}""	
    ORDER BY ""{cleanTypeSetting.DrivingDateTimePropertyName}"" ASC    
    )
", cancellationToken).ConfigureAwait(false);
                            break;
                        // Same oldest-first selection as the SQL Server branch, with LIMIT in
                        // place of TOP.
                        case DatabaseProviderType.SQLITE:
                            removedRecords = await uow.ExecuteNonQueryAsync(
                                $@"
DELETE FROM ""{classInfo.TableName}""
WHERE ""Id"" IN (
	SELECT ""Id""
    FROM ""{classInfo.TableName}""	
    ORDER BY ""{cleanTypeSetting.DrivingDateTimePropertyName}"" ASC
    LIMIT {batchItemCount}
    )
", cancellationToken).ConfigureAwait(false);
                            break;
                    }
                }
                else
                {
                    // Sorting ascending makes the first batchItemCount loaded objects the oldest
                    // ones that match the criteria.
                    var sortingCollection = new SortingCollection();
                    sortingCollection.Add(new SortProperty(cleanTypeSetting.DrivingDateTimePropertyName, DevExpress.Xpo.DB.SortingDirection.Ascending));
                    var collection = (await uow.GetObjectsAsync(classInfo, criteria, sortingCollection,
                                                                      0, batchItemCount,
                                                                      false, true, cancellationToken))
                                                                     .OfType<ElrivioBaseObject>().ToList();
                    // Taken before RemoveCollection, which empties the list when archiving.
                    removedRecords = collection.Count;
                    // Deletion and optional archiving only mark the objects; nothing reaches the
                    // database until the commit on the next line.
                    RemoveCollection(uow, collection, cleanTypeSetting.IsDataArchivingEnabled, cancellationToken);
                    uow.CommitChanges();
                }
            }
            return removedRecords;
        }

        /// <summary>
        /// Deletes up to RemoveBatchItemCount rows matching the age cutoff and CriteriaString, and
        /// returns the count. With direct SQL it deletes without ordering, so which matching rows
        /// go first is up to the database.
        /// </summary>
        private async Task<Int32> RemoveDatabaseRecordsAsync(ICleanTypeSetting typeCleanInfo, CancellationToken cancellationToken = default)
        {
            ElrivioArgumentException.ThrowIfNotType<ElrivioBaseObject>(typeCleanInfo, nameof(typeCleanInfo));
            ElrivioArgumentException.ThrowIfNull(typeCleanInfo.PersistentType, nameof(typeCleanInfo.PersistentType));

            // An age limit needs a date property to compare against; without OlderThanInterval,
            // every row of the type is in scope.
            if (typeCleanInfo.OlderThanInterval.HasValue && String.IsNullOrEmpty(typeCleanInfo.DrivingDateTimePropertyName))
            {
                throw new InvalidOperationException($"The clean type setting under which data in the database are to be deleted does not have the DrivingDateTimePropertyName property set! Type: {typeCleanInfo.PersistentType}");
            }

            Int32 removedRecords = 0;

            using (var uow = UnitOfWorkFactory.CreateUnitOfWork())
            {
                DateTime? time = null;
                CriteriaOperator criteria = null;
                if (typeCleanInfo.OlderThanInterval.HasValue)
                {
                    var now = DateTimeProvider.Now;
                    // The cutoff is now minus the interval. With a 30-day interval, rows whose
                    // driving date is more than 30 days before now qualify.
                    time = now.Add(TimeSpanUtils.ToNegative(typeCleanInfo.OlderThanInterval.Value));
                    criteria = new BinaryOperator(typeCleanInfo.DrivingDateTimePropertyName, time.Value, BinaryOperatorType.Less);
                }
                var classInfo = uow.GetClassInfoSafely(typeCleanInfo.PersistentType);
                if (classInfo == null)
                {
                    throw new InvalidOperationException(string.Format("ClassInfo for Type {0} does not exists !",
                        typeCleanInfo.PersistentType.FullName));
                }
                var removeBatchItemCount = typeCleanInfo.RemoveBatchItemCount;

                if (typeCleanInfo.UseDeleteByDirectSql)
                {
                    if (!string.IsNullOrEmpty(typeCleanInfo.CriteriaString))
                    {
                        throw new InvalidOperationException("Clean type Settings with UseDeleteByDirectSql=true cannot have CriteriaString! It is not supported!");
                    }
                    switch (this.UnitOfWorkFactory.DatabaseProvider)
                    {
                        case DatabaseProviderType.SQLSERVER:
                            if (time.HasValue)
                            {
                                // The cutoff is sent to SQL Server as UTC text in year-month-day
                                // hour:minute:second form, so fractions of a second are dropped.
                                var timeString = time.Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                                removedRecords = await uow.ExecuteNonQueryAsync(
                                    $@"
DELETE TOP ({removeBatchItemCount}) FROM ""{classInfo.TableName}""
WHERE ""{typeCleanInfo.DrivingDateTimePropertyName}"" < '{timeString}'
", cancellationToken).ConfigureAwait(false);
                            }
                            else
                            {
                                // With no age limit, up to the batch size of arbitrary rows of the
                                // whole table are deleted.
                                removedRecords = await uow.ExecuteNonQueryAsync(
                                    $@"
DELETE TOP ({removeBatchItemCount}) FROM ""{classInfo.TableName}""
", cancellationToken).ConfigureAwait(false);
                            }

                            break;
                        case DatabaseProviderType.SQLITE:
                            if (time.HasValue)
                            {
                                var timeString = time.Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                                // SQLite picks up to the batch size of qualifying Ids in a
                                // subquery and deletes those rows.
                                removedRecords = await uow.ExecuteNonQueryAsync(
                                    $@"
DELETE FROM ""{classInfo.TableName}""
WHERE ""Id"" IN (
	SELECT ""Id""
    FROM ""{classInfo.TableName}""
	WHERE ""{typeCleanInfo.DrivingDateTimePropertyName}""<'{timeString}'
    LIMIT {removeBatchItemCount}
    )
", cancellationToken).ConfigureAwait(false);
                            }
                            else
                            {
                                removedRecords = await uow.ExecuteNonQueryAsync(
                                    $@"
DELETE FROM ""{classInfo.TableName}""
WHERE ""Id"" IN (
	SELECT ""Id""
    FROM ""{classInfo.TableName}""
    LIMIT {removeBatchItemCount}
    )
", cancellationToken).ConfigureAwait(false);
                            }

                            break;
                    }

                    // Providers without a case reach this commit with nothing executed and return
                    // 0.
                    uow.CommitChanges();
                    return removedRecords;
                }

                // CriteriaString is ANDed with the age cutoff when both exist; otherwise whichever
                // one is present is used alone.
                if (!String.IsNullOrWhiteSpace(typeCleanInfo.CriteriaString))
                {
                    criteria = (criteria is { })
                        ? CriteriaOperator.And(criteria, CriteriaOperator.Parse(typeCleanInfo.CriteriaString))
                        : CriteriaOperator.Parse(typeCleanInfo.CriteriaString);
                }

                // Loads at most RemoveBatchItemCount matching objects, starting from the first,
                // with no sort order.
                var collection = (await uow.GetObjectsAsync(classInfo, criteria, null,
                                                            0, removeBatchItemCount,
                                                            false, true, cancellationToken))
                                                            .OfType<ElrivioBaseObject>().ToList();
                // Counted before RemoveCollection, because archiving empties the list.
                removedRecords = collection.Count;

                // Objects are only marked deleted here; the following commit writes all of them in
                // one go.
                RemoveCollection(uow, collection, typeCleanInfo.IsDataArchivingEnabled, cancellationToken);
                uow.CommitChanges();
            }

            return removedRecords;
        }

        /// <summary>
        /// Marks every listed object deleted in the given session. Without archiving, this is one
        /// bulk Delete call. With archiving, each object is written to a file and then deleted, one
        /// at a time, and the list is emptied in the process. The caller must commit afterward.
        /// </summary>
        private void RemoveCollection(IElrivioSession session, List<ElrivioBaseObject> objectForDeleteList, Boolean isDataArchivingEnabled, CancellationToken cancellationToken = default)
        {
            if (objectForDeleteList.Count > 0)
            {
                if (!isDataArchivingEnabled)
                {
                    session.Delete(objectForDeleteList);
                }
                else
                {
                    while (objectForDeleteList.Count > 0)
                    {
                        // Cancellation is checked per object. If it fires, files written so far
                        // stay on disk while the caller never commits the deletions.
                        cancellationToken.ThrowIfCancellationRequested();
                        // The archive file is written before Delete, so an archiving error leaves
                        // that object not yet deleted in the session.
                        ArichiveObjectToFile(session, objectForDeleteList[0], CleanTypeMaintenance.DataArchivingDirectoryPath);
                        objectForDeleteList[0].Delete();
                        objectForDeleteList.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a text dump of one object into today's subfolder of the archiving directory and
        /// creates the folder when needed. The object must implement IGuidIdentifiedObject, which
        /// supplies the file name.
        /// </summary>
        private void ArichiveObjectToFile(IElrivioSession session, ElrivioBaseObject xpCustomObject, String archivingDirectoryPath)
        {
            archivingDirectoryPath = Path.Combine(archivingDirectoryPath, GetTodayDirectoryName());
            if (!Directory.Exists(archivingDirectoryPath))
            {
                Directory.CreateDirectory(archivingDirectoryPath);
            }

            // This check runs after the folder is created, so a rejected object can still leave an
            // empty day folder.
            if (!typeof(IGuidIdentifiedObject).IsAssignableFrom(xpCustomObject.GetType()))
            {
                throw new InvalidCastException("The object that was dedicated for deletion does not implement the IGuidIdentifiedObject interface");
            }

            // The name is the type's full name followed directly by the Guid and ".txt", with no
            // separator in between.
            var fileName = xpCustomObject.GetType().FullName + ((IGuidIdentifiedObject)xpCustomObject).Guid + ARCHIVING_FILE_SUFFIX;
            var filePath = Path.Combine(archivingDirectoryPath, fileName);

            if (File.Exists(filePath))
            {
                // On a clash, a counter suffix is added after the full name, so the write goes to
                // a new file.
                filePath = GetUniqFilePaht(filePath);
            }

            using (var sw = new StreamWriter(filePath, true, Encoding.UTF8))
            {
                sw.Write(xpCustomObject.DumpObjectToString(session.Dictionary, 1, false, typeof(IXpoPersistentObject), false));
            }
        }

        /// <summary>
        /// Builds two blank lines, then a rule of 25 dashes, "NEW OBJECT" and 25 more dashes, then
        /// a newline.
        /// </summary>
        private String GetObjectSeparator()
        {
            var separator = Environment.NewLine + Environment.NewLine;
            separator += "NEW OBJECT".PadLeft(35, '-').PadRight(60, '-') + Environment.NewLine;
            return separator;
        }

        /// <summary>
        /// Packs the previous day's archive folder into a file with the same path plus "_zip". The
        /// folder is deleted only when that file exists afterward.
        /// </summary>
        private void ZipYesterdayDirectoty()
        {
            var yesterdayDirectory = Path.Combine(CleanTypeMaintenance.DataArchivingDirectoryPath, GetYesterdayDirectoryName());
            if (Directory.Exists(yesterdayDirectory))
            {
                var zipFileName = yesterdayDirectory + "_zip";
                CompressDirectory(yesterdayDirectory, zipFileName);
                if (File.Exists(zipFileName))
                {
                    Directory.Delete(yesterdayDirectory);
                }
            }
        }

        /// <summary>
        /// Writes every file under sInDir, including subfolders, into one GZip stream. Each file is
        /// entered under its path relative to sInDir.
        /// </summary>
        private static void CompressDirectory(String sInDir, String sOutFile)
        {
            String[] sFiles = Directory.GetFiles(sInDir, "*.*", SearchOption.AllDirectories);
            // Skips the separator after the folder. For "/data/x", iDirLen is 8, so
            // "/data/x/f.txt" becomes "f.txt", and the same holds for "/data/x/".
            int iDirLen = (sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar) ? sInDir.Length : sInDir.Length + 1;

            using (FileStream outFile = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
            using (GZipStream str = new GZipStream(outFile, CompressionMode.Compress))
            {

                foreach (String sFilePath in sFiles)
                {
                    String sRelativePath = sFilePath.Substring(iDirLen);
                    CompressFile(sInDir, sRelativePath, str);
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Writes one record: the path length as a 4-byte int, each path char as 2 bytes, the
        /// content length as a 4-byte int, and the raw bytes, all in the machine's byte order. For
        /// "f.txt" this gives 4 + 10 + 4 header bytes before the content.
        /// </summary>
        private static void CompressFile(String sDir, String sRelativePath, GZipStream zipStream)
        {
            char[] chars = sRelativePath.ToCharArray();
            zipStream.Write(BitConverter.GetBytes(chars.Length), 0, sizeof(int));
            foreach (char c in chars)
            {
                zipStream.Write(BitConverter.GetBytes(c), 0, sizeof(char));
            }

            byte[] bytes = File.ReadAllBytes(Path.Combine(sDir, sRelativePath));
            zipStream.Write(BitConverter.GetBytes(bytes.Length), 0, sizeof(int));
            zipStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Uses the local date, so the folder changes at local midnight.
        /// </summary>
        private String GetTodayDirectoryName()
        {
            return DateTime.Today.ToString(ARCHIVING_DIRECTORY_DATE_FORMAT);
        }

        private String GetYesterdayDirectoryName()
        {
            // Now minus one day yields yesterday's local date, in the same format as today's
            // folder name.
            return DateTime.Now.AddDays(-1).ToString(ARCHIVING_DIRECTORY_DATE_FORMAT);
        }

        /// <summary>
        /// Tries "path(1)", "path(2)" and so on until a free name is found, then returns it. The
        /// original path is returned unchanged if it does not exist.
        /// </summary>
        private String GetUniqFilePaht(String filePath)
        {
            var newFilePath = filePath;
            var i = 1;
            while (File.Exists(newFilePath))
            {
                newFilePath = filePath + "(" + i + ")";
                i++;
            }
            return newFilePath;
        }


        //__________________________________________________________________________________________
        #endregion Methods
        //__________________________________________________________________________________________
    }
}
