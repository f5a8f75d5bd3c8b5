// Stands in for DevExpress.Xpo.UnitOfWork and NestedUnitOfWork (DevExpress XPO), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>A session that collects new, changed and deleted objects and writes them together on <see cref="CommitChanges"/>.</summary>
    public class UnitOfWork : Session
    {
        public UnitOfWork() : base()
        {
        }

        public UnitOfWork(IDataLayer layer, params IDisposable[] disposeOnDisconnect) : base(layer, disposeOnDisconnect)
        {
        }

        public UnitOfWork(XPDictionary dictionary) : base(dictionary)
        {
        }

        internal UnitOfWork(Session parent) : base(parent)
        {
        }

        public override bool InTransaction => true;

        /// <summary>Writes the collected changes (into the parent session for a nested unit of work).</summary>
        public void CommitChanges()
        {
            CommitTransaction();
        }

        /// <summary>
        /// Unlike XPO's CommitChangesAsync, which writes asynchronously, this stub commits to the
        /// end on the calling thread and returns a task that has already completed. A token that is
        /// already cancelled throws from the call itself instead of giving a cancelled task.
        /// </summary>
        public Task CommitChangesAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            CommitChanges();
            return Task.CompletedTask;
        }

        /// <summary>Drops the collected changes.</summary>
        public void DropChanges()
        {
            RollbackTransaction();
        }
    }

    /// <summary>
    /// A unit of work over another session: it works on its own copies of the parent's objects and commits its
    /// changes into the parent (the parent writes them on its own commit).
    /// </summary>
    public class NestedUnitOfWork : UnitOfWork
    {
        private readonly Dictionary<object, object> nestedToParent = new Dictionary<object, object>(RefComparer.Instance);
        private readonly Dictionary<object, object> parentToNested = new Dictionary<object, object>(RefComparer.Instance);

        public NestedUnitOfWork(Session parent) : base(parent)
        {
            LockingOption = parent.LockingOption;
        }

        public Session Parent => ParentSession;

        #region object mapping

        /// <summary>This session's copy of an object of the parent session (created and filled on first request).</summary>
        public object GetNestedObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (obj is PersistentBase own && ReferenceEquals(own.Session, this))
            {
                return obj;
            }

            if (parentToNested.TryGetValue(obj, out var known))
            {
                return known;
            }

            if (obj is PersistentBase foreign && !ReferenceEquals(foreign.Session, ParentSession) && ParentSession is NestedUnitOfWork parentNested)
            {
                var inParent = parentNested.GetNestedObject(obj);
                if (!ReferenceEquals(inParent, obj))
                {
                    return GetNestedObject(inParent);
                }
            }

            if (!(obj is PersistentBase source))
            {
                return obj;
            }

            var classInfo = source.ClassInfo;
            var copy = (PersistentBase)CreateObjectForLoading(classInfo);
            parentToNested[obj] = copy;
            nestedToParent[copy] = obj;
            copy.BeginLoading();
            try
            {
                ((IXPObject)copy).OnLoading();
                CopyValues(source, copy, GetNestedObject);
                ((IXPObject)copy).OnLoaded();
            }
            finally
            {
                copy.EndLoading();
            }

            return copy;
        }

        public T GetNestedObject<T>(T obj) => (T)GetNestedObject((object)obj);

        public object[] GetNestedObjects(object[] objects) => objects?.Select(GetNestedObject).ToArray();

        public ICollection GetNestedObjects(ICollection objects) => objects?.Cast<object>().Select(GetNestedObject).ToList();

        /// <summary>The parent session's object this copy stands for; null for an object created here and not committed yet.</summary>
        public object GetParentObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return nestedToParent.TryGetValue(obj, out var parent) ? parent : null;
        }

        public T GetParentObject<T>(T obj) => (T)GetParentObject((object)obj);

        internal override bool IsNewInParent(object theObject)
        {
            var parent = GetParentObject(theObject);
            return parent != null && ParentSession.IsNewObject(parent);
        }

        /// <summary>Copies the stored members (the key and service members included); references are mapped between the sessions.</summary>
        private static List<(XPMemberInfo Member, object OldValue, object NewValue)> CopyValues(PersistentBase source, PersistentBase target, Func<object, object> mapReference)
        {
            var changedReferences = new List<(XPMemberInfo, object, object)>();
            foreach (var member in target.ClassInfo.Members)
            {
                if (!member.IsPersistent || member.IsReadOnly)
                {
                    continue;
                }

                var value = member.GetValue(source);
                if (value is PersistentBase && member.Converter == null)
                {
                    value = mapReference(value);
                }

                if (member.ReferenceType != null && !member.IsKey)
                {
                    var old = member.GetValue(target);
                    if (!ReferenceEquals(old, value))
                    {
                        changedReferences.Add((member, old, value));
                    }
                }

                member.SetValue(target, value);
            }

            return changedReferences;
        }

        #endregion

        #region reading through the parent

        internal override IEnumerable<object> GetSourceObjects(XPClassInfo classInfo, bool selectDeleted, bool force)
        {
            return ParentSession.GetCandidates(classInfo, selectDeleted, force, true).Select(GetNestedObject).ToList();
        }

        internal override object GetObjectByKeyCore(XPClassInfo classInfo, object key, bool selectDeleted, bool alwaysGetFromDataStore)
        {
            var parentObject = ParentSession.GetObjectByKeyCore(classInfo, key, selectDeleted, alwaysGetFromDataStore);
            if (parentObject == null)
            {
                return null;
            }

            var nested = GetNestedObject(parentObject);
            if (alwaysGetFromDataStore && !IsObjectToSave(nested))
            {
                ReloadFromSource(nested);
            }

            return nested;
        }

        internal override void ReloadFromSource(object obj)
        {
            if (obj is PersistentBase nested && GetParentObject(obj) is PersistentBase parent)
            {
                nested.BeginLoading();
                try
                {
                    CopyValues(parent, nested, GetNestedObject);
                }
                finally
                {
                    nested.EndLoading();
                }
            }
        }

        #endregion

        #region committing into the parent

        internal override void PersistChanges(List<object> saved, List<object> deleted)
        {
            var parentSession = ParentSession;
            object ParentOf(object nested)
            {
                if (nested == null)
                {
                    return null;
                }

                if (nestedToParent.TryGetValue(nested, out var known))
                {
                    return known;
                }

                if (nested is PersistentBase persistent && ReferenceEquals(persistent.Session, this) && IsNewHere(nested) && !IsObjectToDelete(nested))
                {
                    var created = persistent.ClassInfo.CreateNewObject(parentSession);
                    nestedToParent[nested] = created;
                    parentToNested[created] = nested;
                    return created;
                }

                return nested;
            }

            foreach (var obj in saved)
            {
                ParentOf(obj);
            }

            foreach (var obj in saved.OfType<PersistentBase>())
            {
                if (!(ParentOf(obj) is PersistentBase parentObject))
                {
                    continue;
                }

                List<(XPMemberInfo Member, object OldValue, object NewValue)> changed;
                parentObject.BeginLoading();
                try
                {
                    changed = CopyValues(obj, parentObject, ParentOf);
                }
                finally
                {
                    parentObject.EndLoading();
                }

                foreach (var change in changed)
                {
                    parentSession.SyncAssociation(parentObject, change.Member, change.OldValue, change.NewValue);
                }

                parentSession.Save(parentObject);
            }

            foreach (var obj in deleted)
            {
                var parentObject = GetParentObject(obj);
                if (parentObject != null)
                {
                    parentSession.Delete(parentObject);
                }

                ForgetNew(obj);
            }

            foreach (var obj in saved)
            {
                ForgetNew(obj);
            }
        }

        #endregion

        internal override void OnDisposing()
        {
            nestedToParent.Clear();
            parentToNested.Clear();
        }
    }
}
