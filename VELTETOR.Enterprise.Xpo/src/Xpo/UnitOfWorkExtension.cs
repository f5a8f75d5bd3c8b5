using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using VELTETOR.Utils.Security;
using DevExpress.Xpo.DB;

namespace VELTETOR.Enterprise.Xpo
{
    public static class UnitOfWorkExtension
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ExecuteFinalPersistentCalculations(IElrivioUnitOfWork uow)
        {
            // The cast is unchecked, so a unit of work that does not also implement
            // IElrivioUnitOfWorkExecution throws InvalidCastException here.
            ExecuteFinalCalculations((IElrivioUnitOfWorkExecution)uow);
        }

        // During the calculation of persistent calculated properties, it is possible that these calculations
        // affect other persistent calculated properties. The recalculation is examined until no new
        // change requests are received.
        private static void ExecuteFinalCalculations(IElrivioUnitOfWorkExecution uow)
        {
            var sessionSavingCounter = 0;

            try
            {
                // A fresh hash per call marks which objects have already had their optimized
                // properties registered in this run, so each object is registered at most once
                // even across several loop passes.
                Guid processingHash = Guid.NewGuid();

                TypePropertyKeyMap typePropertyKeyMap = null;
                // Only the outermost unit of work builds a key map; nested ones run with a null
                // map and skip the optimized registration and prefetch.
                if (!uow.IsNested)
                {
                    typePropertyKeyMap = new TypePropertyKeyMap();

                    uow.SetOptimizedCalculationsMetadata(typePropertyKeyMap);
                }

                // A calculation can register further change requests, which sets the flag again;
                // the loop runs until a pass ends without a new request.
                while (uow.HasMetadataValue("PPCalculator_IsRegistered"))
                {
                    // The flag is cleared before recalculating, so only requests raised during
                    // this pass trigger another pass.
                    uow.RemoveMetadataValue("PPCalculator_IsRegistered");

                    //It is necessary to select sorted objects, it is not enough to use IElrivioUnitOfWorkExecutioin.ObjectsToSave,
                    //as the tenant objects do not return sorted enumeration (the uow.ObjectsToSave is used only to examine
                    //if there where any objects marked to save, it is not processed further).
                    IPersistentPropertyCalculatorOwner[] sortedPersistentObjectToSave = uow.GetObjectsToSave().OfType<IPersistentPropertyCalculatorOwner>().Where(x => !x.IsDeleted).ToArray();

                    // If typePropertyMap object is not null, it means that we are in the main transaction. When we collect metadata,
                    // we can use that information to pre-calculate only what is needed to decrease number of times
                    // PersistentPropertyColculation is saved.
                    if (typePropertyKeyMap != null)
                    {
                        // We recalculate the sorted values (ordered by level of target collections)
                        foreach (var persistentObject in sortedPersistentObjectToSave)
                        {
                            // New objects are skipped in the optimized registration.
                            if (persistentObject.IsNewObject == false)
                            {
                                if (persistentObject.PersistentPropertyCalculator.CurrentExectionHash != processingHash)
                                {
                                    foreach (string changedPropertyName in persistentObject.PersistentPropertyCalculator.GetOptimizedPropertiesToRecalculate())
                                    {
                                        CalculatedProperty changeObj = persistentObject.PersistentPropertyCalculator.RegisterChangeRequestInternal (changedPropertyName);
                                        typePropertyKeyMap.AddKey(persistentObject, changeObj);
                                    }

                                    persistentObject.PersistentPropertyCalculator.CurrentExectionHash = processingHash;
                                }
                            }
                        }

                        // Loads the data the registered keys need in one step before the
                        // per-object recalculation.
                        PersistentPropertyCalculator.PrefetchDataFromDatabase(uow, typePropertyKeyMap);
                    }

                    //we have to iterate objects for property recalculation again
                    foreach (var persistentObject in sortedPersistentObjectToSave)
                    {
                        // Runs over every non-deleted object, including new ones, whether or not
                        // the map is present.
                        persistentObject.PersistentPropertyCalculator.RecalculateRegisteredProperties();
                    }

                    // The counter only grows while the flag keeps being set again, so a chain of
                    // calculations that keeps re-registering ends in an exception.
                    sessionSavingCounter++;

                    // If we have more then 10 iterations, we must break to avoid end-less cycle.
                    if (sessionSavingCounter == 10)
                    {
                        // The exception is thrown on the tenth pass, so at most ten passes ever
                        // run.
                        throw new InvalidOperationException("Number of cycles where persistent properties are calculated is greater than 10!");
                    }
                }
            }
            finally
            {
                // Runs even after an exception so the metadata never outlives this call; the reset
                // to null is also called for nested units of work.
                uow.SetOptimizedCalculationsMetadata(null);
            }
        }

        internal static void ExecuteWaitingCalculationsAndValidateAll(this IElrivioUnitOfWorkExecution uow)
        {
            // Running OnSaved of all objects before commiting the session causes complications to the application. Therefore
            // we suggest that people mostly use the OnCommitted(). However, sometimes this is not enough as we just
            // need to somehow know that the OnSaved was called and run some piece of code. Such functionality is done
            // in the execute waiting calculations. Because the execution of certain events might add new objects
            // to the UnitOfWork, we have to run this multiple times.

            var onSavingExecuted = false;

            // Caps the combined calculate-then-OnSaving rounds at four; objects added by the
            // fourth round's OnSaving get no further calculation round.
            var executeOnSavingManuallyCounter = 0;
            
            do
            {
                // Calculations run before OnSaving each round, so objects added by OnSaving are
                // recalculated in the next round.
                ExecuteFinalCalculations(uow);

                onSavingExecuted = ExecuteDeferredOnSaving(uow);

                executeOnSavingManuallyCounter++;
            }
            while (onSavingExecuted == true && executeOnSavingManuallyCounter < 4);


            // The snapshot is taken after the before-validation event, so objects that event adds
            // or changes are included.
            uow.ExecuteBeforeValidationEvent();

            // All later checks and services share this single snapshot; changes made after this
            // point are not seen by them.
            var sessionSnapshot = SessionSnapshot.Create(uow);

            uow.ValidateSystemObjectsManipulation(sessionSnapshot);

            // Lock checks come before validation, so a locked object fails the save even when
            // validation is disabled.
            CheckObjectLocking(sessionSnapshot);

            if (!uow.HasMetadataValue("SYSTEM_INTERNAL_DISABLE_VALIDATION"))
            {
                uow.ValidatePersistentObjectsOnCommit(sessionSnapshot, "Save");
            }

            uow.ExecuteAfterValidationEvent();

            // Deletion, retention, notifications and auditing run only for the outermost unit of
            // work; the services are skipped when not configured.
            if (sessionSnapshot.IsNested == false)
            {
                // Deleting here changes the session but not the snapshot already passed to the
                // services below.
                DeleteIXpoAfterValidationObjects(sessionSnapshot);

                //mark all deleted documents for retention check (if any document was deleted we have to run retention in the server too)
                uow.UnitOfWorkFactory.GetDmsService()?.MarkDeletedDocumentsForRetentionCheck(sessionSnapshot);

                uow.UnitOfWorkFactory.GetNotificationService()?.HandleNotifications(sessionSnapshot);

                uow.UnitOfWorkFactory.GetAuditingService()?.HandleAuditing(sessionSnapshot);
            }
        }

        internal static void ExecuteOnCommittedCore(this IElrivioUnitOfWork uow)
        {
            if (!uow.IsNested)
            {
                uow.TagService?.HandleTagsOnCommitted(uow);
            }
        }

        private static bool ExecuteDeferredOnSaving(IElrivioUnitOfWorkExecution uow)
        {
            // Initialised empty so the loop condition is defined even if nothing is returned.
            var objectsToExecuteDeferredOnSaving = new ElrivioBaseObject[] { };
            var deferredOnSavingCounter = 0;
            bool performedOnSaving = false;

            do
            {
                // Re-queried each pass because an OnSaving call may add objects that have not run
                // OnSaving yet.
                objectsToExecuteDeferredOnSaving = uow.GetObjectsToSave()
                                                      .OfType<ElrivioBaseObject>()
                                                      .Where(x => x.OnSavingWasCalled() == false).ToArray();

                foreach (var persistentObject in objectsToExecuteDeferredOnSaving)
                {
                    persistentObject.ExecuteOnSavingManually();
                    performedOnSaving = true;
                }

                deferredOnSavingCounter++;

            } while (objectsToExecuteDeferredOnSaving.Length > 0 && deferredOnSavingCounter < 5);

            // True if any object ran OnSaving, which tells the caller to recalculate again.
            return performedOnSaving;
        }

        private static void CheckObjectLocking(SessionSnapshot snaphot)
        {
            foreach (var persistentObjectCollection in snaphot.PersistentObjectsToSave.Values)
            {
                // we check only object that can be locked
                if (persistentObjectCollection.TypeInfo.HasBaseObjectLockingInterface)
                {
                    // we go thougth objects we try to save
                    foreach (var persistentObject in persistentObjectCollection)
                    {
                        // and for an object with the locking we call checking method
                        if (persistentObject is Enterprise.BusinessModelling.ObjectLocking.IBaseObjectLocking baseObjectLocking)
                        {
                            // Called with false for every lockable object being saved; its
                            // behaviour on a locked object is defined by the implementation.
                            baseObjectLocking.CheckObjectLocked(false);
                        }
                    }
                }
            }
        }

        private static void DeleteIXpoAfterValidationObjects(SessionSnapshot snapshot)
        {
            foreach (var typeCollection in snapshot.PersistentObjectsToSave.Values.Where(x => x.TypeInfo.IsXpoAfterValidationObject))
            {
                foreach (IXpoAfterValidationObject obj in typeCollection.OfType<IXpoAfterValidationObject>())
                {
                    // Only objects of flagged types that ask for it are deleted.
                    if (obj.ShouldBeDeletedOnRepeatedCommit())
                    {
                        obj.Delete();
                    }
                }
            }
        }
        
        public static IEnumerable<ElrivioBaseObject> GetPersistentObjectsToDelete(this IElrivioSession uow, bool includeChangedGcRecord = true)
        {
            // The default also covers objects marked deleted through a changed GC record, which
            // the session's delete list may not hold.
            if (includeChangedGcRecord)
            {
                return uow.GetChangedObjects<ElrivioBaseObject>().Where(x => x.IsDeleted);
            }

            return uow.Session.GetObjectsToDelete().OfType<ElrivioBaseObject>();
        }

        public static void CommitChanges(this IElrivioUnitOfWork uow)
        {
            uow.UnitOfWork.CommitChanges();
        }

        /// <summary>
        /// Marked as an error, so any call fails to compile.
        /// </summary>
        [Obsolete ("Zatim nepouzivat! Vyhazuje cross-thread exception pokud se pri commitu nacitaji dalsi data a zatim nevim jak toto resit!", true)]
        public static Task CommitChangesAsync (this IElrivioUnitOfWork uow, CancellationToken cancellationToken = default(CancellationToken))
        {
            return uow.UnitOfWork.CommitChangesAsync (cancellationToken);
        }
    }
    [JetBrains.Annotations.UsedImplicitly]
    public static class ModelSetup
    {
        public static string BuildConfigurationHash { get; set; }

        public static Dictionary<Type, Dictionary<string, Enterprise.BusinessModelling.General.ExtenderDescriptor>> Extenders { get; private set; }

        public static void InitializeExtenders(Dictionary<Type, Dictionary<string, Enterprise.BusinessModelling.General.ExtenderDescriptor>> extenders)
        {
            // A null argument yields an empty dictionary so readers never see null after
            // initialisation.
            Extenders = extenders ?? new Dictionary<Type, Dictionary<string, Enterprise.BusinessModelling.General.ExtenderDescriptor>> ();
        }

        //defaultni datum pro nullable DateTime, pouziva se pro nullable System.DateTime s hodnotou null 
        public static DateTime ZERO_DATE_TIME { get; set; } = new DateTime(1980, 1, 1);

        public static Func<string, byte[]> GetImageInByteArrayDelegate { get; set; }

        /// <summary>
        /// Filled lazily without locking; concurrent first reads may each build the dictionary, and
        /// the last write wins.
        /// </summary>
        private static Dictionary<Type, Tuple<string, string>> numericEditorLimits = null;

        public static Dictionary<Type, Tuple<string, string>> NumericEditorLimits
        {
            get
            {
                if (numericEditorLimits == null)
                {
                    numericEditorLimits = new Dictionary<Type, Tuple<string, string>>
                    {
                            [typeof(byte)] = new Tuple<string, string>("0", "255"),
                            [typeof(sbyte)] = new Tuple<string, string>("-128", "127"),
                            [typeof(decimal)] = new Tuple<string, string>("-9999999999999999999999999999.99999999", "9999999999999999999999999999.99999999"),
                            [typeof(double)] = new Tuple<string, string>("-9999999", "9999999"),
                            [typeof(float)] = new Tuple<string, string>("-9999999", "9999999"),
                            [typeof(short)] = new Tuple<string, string>("-32768", "32767"),
                            [typeof(ushort)] = new Tuple<string, string>("0", "65535"),
                            [typeof(int)] = new Tuple<string, string>("-2147483648", "2147483647"),
                            [typeof(uint)] = new Tuple<string, string>("0", "4294967295"),
                            [typeof(long)] = new Tuple<string, string>("-9223372036854775808", "9223372036854775807"),
                            [typeof(ulong)] = new Tuple<string, string>("0", "18446744073709551615")
                    };
                }
                return numericEditorLimits;
            }
        }
    }


    #region Casting helpers (could be split to different file)
    /// <summary>
    /// Non-persistent objects are kept in a list, so the same object added twice appears twice.
    /// </summary>
    public class NonPersistentObjectCollection : List<Object>
    {
        public ElrivioTypeInfo TypeInfo { get; }
        public NonPersistentObjectCollection(ElrivioTypeInfo typeInfo)
            : base(5)
        {
            TypeInfo = typeInfo;
        }
    }
    /// <summary>
    /// A hash set, so adding the same object twice keeps it once.
    /// </summary>
    public class PersistentObjectCollection : HashSet<ElrivioBaseObject>
    {
        public ElrivioTypeInfo TypeInfo { get; }
        public PersistentObjectCollection(ElrivioTypeInfo typeInfo)
            : base(5)
        {
            TypeInfo = typeInfo;
        }
    }
    #endregion

}
