/*
 * Sorts a unit of work's changed objects into three groups keyed by type: persistent objects to
 * delete, persistent objects to save and non-persistent objects to save. Create walks the changed
 * objects and routes each through an add helper. Each helper creates a per-type collection on
 * first use, with type info from XpoCache. The persistent groups are hash sets, so an object added
 * twice is held once, while the non-persistent group is a list that keeps duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo
{
    public class SessionSnapshot
    {
        /// <summary>
        /// Each backing dictionary stays null until its property is first read.
        /// </summary>
        private Dictionary<Type, PersistentObjectCollection> persistentObjectsToDelete;

        private Dictionary<Type, PersistentObjectCollection> persistentObjectsToSave;

        private Dictionary<Type, NonPersistentObjectCollection> nonPersistentObjectsToSave;

        public IElrivioUnitOfWork ElrivioUnitOfWork { get; }

        public bool IsNested { get; }

        /// <summary>
        /// Created lazily with room for five types. Reading any of these properties, even just to
        /// check it, allocates its dictionary.
        /// </summary>
        public Dictionary<Type, PersistentObjectCollection> PersistentObjectsToDelete
        {
            get
            {
                if (this.persistentObjectsToDelete == null)
                {
                    this.persistentObjectsToDelete = new Dictionary<Type, PersistentObjectCollection>(5);
                }
                return this.persistentObjectsToDelete;
            }
        }
        public Dictionary<Type, PersistentObjectCollection> PersistentObjectsToSave
        {
            get
            {
                if (this.persistentObjectsToSave == null)
                {
                    this.persistentObjectsToSave = new Dictionary<Type, PersistentObjectCollection>(5);
                }
                return persistentObjectsToSave;
            }
        }

        public Dictionary<Type, NonPersistentObjectCollection> NonPersistentObjectsToSave
        {
            get
            {
                if (this.nonPersistentObjectsToSave == null)
                {
                    this.nonPersistentObjectsToSave = new Dictionary<Type, NonPersistentObjectCollection>(3);
                }
                return this.nonPersistentObjectsToSave;
            }
        }

        /// <summary>
        /// IsNested is copied once, so it reflects the unit of work's nesting at the time of the
        /// snapshot.
        /// </summary>
        private SessionSnapshot(IElrivioUnitOfWork uow)
        {
            this.ElrivioUnitOfWork = uow;
            this.IsNested = uow.IsNested;
        }

        /// <summary>
        /// A type's collection is created together with its first object, so every dictionary value
        /// holds at least one object.
        /// </summary>
        private void AddNonpersitentObjectToSave(Type targetType, Object obj)
        {
            if (!NonPersistentObjectsToSave.TryGetValue(targetType, out var objectCollection))
            {
                objectCollection = new NonPersistentObjectCollection(XpoCache.FindTypeInfo(targetType));

                NonPersistentObjectsToSave[targetType] = objectCollection;
            }

            objectCollection.Add(obj);
        }


        /// <summary>
        /// Public, unlike the other add helpers, so objects to save can still be added after
        /// Create. It groups by ClassInfo.ClassType rather than by runtime type.
        /// </summary>
        public void AddPersitentObjectToSave (ElrivioBaseObject persistentObject)
        {
            if (!PersistentObjectsToSave.TryGetValue (persistentObject.ClassInfo.ClassType, out var objectCollection))
            {
                objectCollection = new PersistentObjectCollection (XpoCache.FindTypeInfo (persistentObject.ClassInfo.ClassType));

                this.PersistentObjectsToSave[persistentObject.ClassInfo.ClassType] = objectCollection;
            }

            objectCollection.Add (persistentObject);
        }

        private void AddPerssitentObjectToDelete(ElrivioBaseObject persistentObject)
        {
            if (!PersistentObjectsToDelete.TryGetValue(persistentObject.ClassInfo.ClassType, out var objectCollection))
            {
                objectCollection = new PersistentObjectCollection(XpoCache.FindTypeInfo(persistentObject.ClassInfo.ClassType));

                PersistentObjectsToDelete[persistentObject.ClassInfo.ClassType] = objectCollection;
            }

            objectCollection.Add(persistentObject);
        }

        /// <summary>
        /// Snapshots every object that GetChangedObjects reports for the unit of work.
        /// </summary>
        public static SessionSnapshot Create (IElrivioUnitOfWork uow)
        {
            return Create(uow, uow.GetChangedObjects());
        }

        /// <summary>
        /// A persistent object goes to the delete or the save group by IsDeleted; non-persistent
        /// class info and non-Elrivio objects go to the non-persistent group.
        /// </summary>
        internal static SessionSnapshot Create(IElrivioUnitOfWork uow, IEnumerable<object> targetObjects)
        {
            var sessionSnapshot = new SessionSnapshot(uow);

            foreach (var targetObject in targetObjects)
            {
                // Example: a deleted object whose class info is persistent goes to
                // PersistentObjectsToDelete; the same object, not deleted, goes to
                // PersistentObjectsToSave.
                if (targetObject is ElrivioBaseObject persistentObject)
                {
                    if (persistentObject.ClassInfo.IsPersistent)
                    {
                        if (persistentObject.IsDeleted)
                        {
                            sessionSnapshot.AddPerssitentObjectToDelete(persistentObject);
                        }
                        else
                        {
                            sessionSnapshot.AddPersitentObjectToSave(persistentObject);
                        }
                    }
                    else
                    {
                        // Keyed by class-info type for Elrivio objects but by runtime type for other
                        // objects.
                        sessionSnapshot.AddNonpersitentObjectToSave(persistentObject.ClassInfo.ClassType, targetObject);
                    }
                }
                else
                {
                    sessionSnapshot.AddNonpersitentObjectToSave(targetObject.GetType(), targetObject);
                }
            }

            return sessionSnapshot;
        }
    }
}
