// Stands in for DevExpress.Xpo.Session (saving, deleting, transactions), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo
{
    public partial class Session
    {
        private static readonly Random gcRecordRandom = new Random();

        #region Save / Delete

        /// <summary>Marks the object to be saved; outside a transaction it is written at once.</summary>
        public void Save(object theObject)
        {
            ThrowIfDisposed();
            if (theObject == null || objectsToDelete.Contains(theObject))
            {
                return;
            }

            objectsToSave.Add(theObject);
            if (!InTransaction && !committing)
            {
                CommitTransactionCore();
            }
        }

        public void Save(ICollection objects)
        {
            ThrowIfDisposed();
            if (objects == null)
            {
                return;
            }

            foreach (var obj in objects.Cast<object>().ToList())
            {
                if (obj != null && !objectsToDelete.Contains(obj))
                {
                    objectsToSave.Add(obj);
                }
            }

            if (!InTransaction && !committing)
            {
                CommitTransactionCore();
            }
        }

        /// <summary>
        /// Cancellation is checked only once, before a synchronous Save runs, and the task it
        /// returns has already completed; XPO's SaveAsync does its work asynchronously instead.
        /// </summary>
        public Task SaveAsync(object theObject, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Save(theObject);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Like the single-object overload, this checks cancellation once, runs Save synchronously
        /// and returns a completed task, unlike XPO's asynchronous save.
        /// </summary>
        public Task SaveAsync(ICollection objects, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Save(objects);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes the object: aggregated parts are deleted with it, and references to it from associated objects
        /// are cleared. Outside a transaction the deletion is written at once.
        /// </summary>
        public void Delete(object theObject)
        {
            ThrowIfDisposed();
            if (theObject == null || objectsToDelete.Contains(theObject))
            {
                return;
            }

            var persistent = theObject as PersistentBase;
            (theObject as IXPObject)?.OnDeleting();
            objectsToSave.Remove(theObject);
            objectsToDelete.Add(theObject);
            if (persistent != null)
            {
                DeleteAssociated(persistent);
            }

            (theObject as IXPObject)?.OnDeleted();

            if (!InTransaction && !committing)
            {
                CommitTransactionCore();
            }
        }

        private void DeleteAssociated(PersistentBase obj)
        {
            // The associated collections go first, then the aggregated references: the parts that the collection
            // items reach through the object are still linked while the items are deleted.
            foreach (var member in obj.ClassInfo.Members.OrderBy(m => !m.IsAssociationList))
            {
                if (member.IsAssociationList)
                {
                    var associated = member.GetAssociatedMember();
                    var items = (member.GetValue(obj) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                    foreach (var item in items)
                    {
                        if (member.IsAggregated)
                        {
                            Delete(item);
                        }
                        else if (associated != null && !associated.IsCollection && ReferenceEquals(associated.GetValue(item), obj))
                        {
                            associated.SetValue(item, null);
                        }
                        else if (associated != null && associated.IsCollection && associated.GetValue(item) is XPBaseCollection otherSide)
                        {
                            otherSide.BaseRemove(obj);
                        }
                    }
                }
                else if (member.IsAggregated && member.ReferenceType != null && member.IsPersistent)
                {
                    var part = member.GetValue(obj);
                    if (part != null)
                    {
                        Delete(part);
                    }
                }
            }
        }

        public void Delete(ICollection objects)
        {
            if (objects == null)
            {
                return;
            }

            var wasInTransaction = explicitTransaction;
            var batch = !InTransaction;
            if (batch)
            {
                explicitTransaction = true;
            }

            try
            {
                foreach (var obj in objects.Cast<object>().ToList())
                {
                    Delete(obj);
                }
            }
            finally
            {
                if (batch)
                {
                    explicitTransaction = wasInTransaction;
                }
            }

            if (batch && !committing)
            {
                CommitTransactionCore();
            }
        }

        /// <summary>
        /// Cancellation is checked only once, before a synchronous Delete runs, and a completed
        /// task is returned; XPO's DeleteAsync does its work asynchronously instead.
        /// </summary>
        public Task DeleteAsync(object theObject, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Delete(theObject);
            return Task.CompletedTask;
        }

        public Task DeleteAsync(ICollection objects, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Delete(objects);
            return Task.CompletedTask;
        }

        #endregion

        #region transactions

        public void BeginTransaction()
        {
            ThrowIfDisposed();
            if (explicitTransaction)
            {
                throw new InvalidOperationException("A transaction is already running.");
            }

            explicitTransaction = true;
        }

        /// <summary>Writes the objects to save and to delete (for a nested unit of work: into its parent session).</summary>
        public virtual void CommitTransaction()
        {
            ThrowIfDisposed();
            CommitTransactionCore();
            explicitTransaction = false;
        }

        protected virtual void OnBeforeCommitTransaction()
        {
            BeforeCommitTransaction?.Invoke(this, new SessionManipulationEventArgs(this));
        }

        protected virtual void OnAfterCommitTransaction()
        {
            AfterCommitTransaction?.Invoke(this, new SessionManipulationEventArgs(this));
        }

        protected virtual void OnBeforeFlushChanges()
        {
        }

        /// <summary>
        /// The commit: BeforeCommitTransaction, OnBeforeFlushChanges, OnSaving of every object to save (objects that
        /// become "to save" meanwhile are included), writing, OnSaved, AfterCommitTransaction.
        /// If writing fails, nothing is written and the objects stay to be saved.
        /// </summary>
        internal void CommitTransactionCore()
        {
            if (committing)
            {
                throw new InvalidOperationException("The session is already committing its changes.");
            }

            OnBeforeCommitTransaction();
            List<object> saved;
            List<object> deleted;
            committing = true;
            try
            {
                OnBeforeFlushChanges();
                var processed = new HashSet<object>(RefComparer.Instance);
                bool again;
                do
                {
                    again = false;
                    foreach (var obj in objectsToSave.ToList())
                    {
                        if (processed.Add(obj) && !objectsToDelete.Contains(obj))
                        {
                            again = true;
                            (obj as IXPObject)?.OnSaving();
                        }
                    }
                }
                while (again);

                saved = objectsToSave.Where(o => !objectsToDelete.Contains(o)).ToList();
                deleted = objectsToDelete.ToList();
                Log($"commit {GetType().Name}: {saved.Count} to save, {deleted.Count} to delete");
                PersistChanges(saved, deleted);
                foreach (var obj in saved)
                {
                    objectsToSave.Remove(obj);
                }

                foreach (var obj in deleted)
                {
                    objectsToDelete.Remove(obj);
                    objectsToSave.Remove(obj);
                }
            }
            finally
            {
                committing = false;
            }

            foreach (var obj in saved)
            {
                (obj as IXPObject)?.OnSaved();
            }

            OnAfterCommitTransaction();
        }

        /// <summary>Drops the unsaved changes: new objects are discarded, changed and deleted objects read their stored values again.</summary>
        public virtual void RollbackTransaction()
        {
            ThrowIfDisposed();
            var changed = objectsToSave.ToList();
            var deleted = objectsToDelete.ToList();
            objectsToSave.Clear();
            objectsToDelete.Clear();
            foreach (var obj in changed.Concat(deleted))
            {
                if (newObjects.Contains(obj))
                {
                    newObjects.Remove(obj);
                    if (obj is PersistentBase persistent)
                    {
                        persistent.Invalidated = true;
                    }
                }
                else
                {
                    ReloadFromSource(obj);
                }
            }

            explicitTransaction = false;
        }

        /// <summary>The members written on insert or update of the object: its persistent members.</summary>
        protected virtual MemberInfoCollection GetPropertiesListForUpdateInsert(object theObject, bool isUpdate, bool addDelayedReference)
        {
            var classInfo = GetClassInfo(theObject);
            return new MemberInfoCollection(classInfo, classInfo.PersistentProperties.Cast<XPMemberInfo>());
        }

        #endregion

        #region writing to the data layer

        /// <summary>Writes saved and deleted objects to the layer below (the data layer; a nested unit of work overrides this).</summary>
        internal virtual void PersistChanges(List<object> saved, List<object> deleted)
        {
            FlushToDataLayer(saved, deleted);
        }

        private sealed class PendingInsert
        {
            public PersistentBase Object;
            public XPClassInfo ClassInfo;
            public ParameterValue Identity;
            public object Key;
        }

        private void FlushToDataLayer(List<object> saved, List<object> deleted)
        {
            if (dataLayer == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // new objects referenced by saved objects are saved with them
            var toSave = new List<PersistentBase>();
            var seen = new HashSet<object>(RefComparer.Instance);
            void AddWithReferences(PersistentBase obj)
            {
                if (obj == null || !seen.Add(obj) || objectsToDelete.Contains(obj) || obj.Invalidated)
                {
                    return;
                }

                toSave.Add(obj);
                foreach (var member in obj.ClassInfo.ObjectProperties.Cast<XPMemberInfo>())
                {
                    if (member.Converter == null && member.GetValue(obj) is PersistentBase referenced && ReferenceEquals(referenced.Session, this) && newObjects.Contains(referenced))
                    {
                        AddWithReferences(referenced);
                    }
                }
            }

            foreach (var obj in saved.OfType<PersistentBase>())
            {
                AddWithReferences(obj);
            }

            foreach (var extra in toSave.Where(o => !saved.Contains(o, RefComparer.Instance)))
            {
                saved.Add(extra);
            }

            var deletedObjects = deleted.OfType<PersistentBase>().Where(o => !newObjects.Contains(o)).ToList();
            var classes = toSave.Select(o => o.ClassInfo).Concat(deletedObjects.Select(o => o.ClassInfo)).Distinct().ToArray();
            EnsureSchema(classes);

            var statements = new List<ModificationStatement>();
            var inserts = new List<PendingInsert>();
            var identities = new Dictionary<object, PendingInsert>(RefComparer.Instance);
            var inserted = new HashSet<PersistentBase>(RefComparer.Instance);
            var tag = 0;

            // keys and identities of new objects
            foreach (var obj in toSave.Where(o => newObjects.Contains(o)))
            {
                var classInfo = obj.ClassInfo;
                var root = classInfo.IdClass ?? throw new InvalidOperationException($"The class '{classInfo.FullName}' is not persistent.");
                var keyMember = root.KeyProperty ?? throw new Exceptions.KeyPropertyAbsentException(root.FullName);
                var pending = new PendingInsert { Object = obj, ClassInfo = classInfo };
                var key = keyMember.GetValue(obj);
                var keyType = Nullable.GetUnderlyingType(keyMember.StorageType) ?? keyMember.StorageType;
                if (keyMember.IsAutoGenerate && keyType == typeof(Guid) && (key == null || (Guid)key == Guid.Empty))
                {
                    key = Guid.NewGuid();
                    obj.BeginLoading();
                    try
                    {
                        keyMember.SetValue(obj, key);
                    }
                    finally
                    {
                        obj.EndLoading();
                    }
                }

                if (keyMember.IsAutoGenerate && keyType != typeof(Guid) && IsDefaultKey(NormalizeKey(root, key)))
                {
                    pending.Identity = new ParameterValue(++tag);
                }
                else
                {
                    pending.Key = NormalizeKey(root, key) ?? throw new InvalidOperationException($"The new object '{obj}' has no key.");
                }

                inserts.Add(pending);
                identities[obj] = pending;
            }

            OperandValue KeyOperand(PersistentBase obj)
            {
                if (identities.TryGetValue(obj, out var pending) && pending.Identity != null)
                {
                    return pending.Identity;
                }

                return new OperandValue(NormalizeKey(obj.ClassInfo, obj.ClassInfo.GetId(obj)));
            }

            object StoredValue(PersistentBase obj, XPMemberInfo member, List<(XPMemberInfo, PersistentBase)> deferred)
            {
                var value = member.GetValue(obj);
                if (member.Converter == null && member.ReferenceType != null && value is PersistentBase referenced)
                {
                    if (identities.TryGetValue(referenced, out var pending))
                    {
                        // a new object inserted earlier in the batch is referred to by the identity its insert reads
                        // back; one inserted later is set by an update after the inserts
                        if (pending.Identity != null)
                        {
                            if (deferred == null || inserted.Contains(referenced))
                            {
                                return pending.Identity;
                            }

                            deferred.Add((member, referenced));
                            return null;
                        }

                        return pending.Key;
                    }

                    return NormalizeKey(referenced.ClassInfo, referenced.ClassInfo.GetId(referenced));
                }

                return member.ConvertToStorage(value);
            }

            var deferredReferences = new List<(PersistentBase Object, XPClassInfo Owner, XPMemberInfo Member, PersistentBase Referenced)>();

            // inserts: each table of the object's chain, the root table first
            foreach (var pending in inserts)
            {
                var obj = pending.Object;
                var classInfo = pending.ClassInfo;
                var root = classInfo.IdClass;
                var keyMember = root.KeyProperty;
                foreach (var owner in TableOwnersOf(classInfo))
                {
                    var insert = new InsertStatement(owner.Table, "N0") { RecordsAffected = 1 };
                    if (ReferenceEquals(owner, root) && pending.Identity != null)
                    {
                        insert.IdentityParameter = pending.Identity;
                        insert.IdentityColumn = keyMember.MappingField;
                        insert.IdentityColumnType = DBColumn.GetColumnType(keyMember.StorageType);
                    }
                    else
                    {
                        AddValue(insert, keyMember.MappingField, keyMember.MappingFieldDBType, pending.Identity ?? new OperandValue(pending.Key));
                    }

                    if (ReferenceEquals(owner, root))
                    {
                        if (root.ObjectTypeMember != null)
                        {
                            AddValue(insert, root.ObjectTypeMember.MappingField, DBColumnType.Int32, new OperandValue(EnsureObjectTypeRecord(classInfo)));
                        }

                        if (root.OptimisticLockField != null)
                        {
                            AddValue(insert, root.OptimisticLockField.MappingField, DBColumnType.Int32, new OperandValue(0));
                        }
                    }

                    foreach (var member in MembersStoredIn(classInfo, owner))
                    {
                        var deferred = new List<(XPMemberInfo, PersistentBase)>();
                        var value = StoredValue(obj, member, deferred);
                        foreach (var d in deferred)
                        {
                            deferredReferences.Add((obj, owner, d.Item1, d.Item2));
                        }

                        AddValue(insert, member.MappingField, member.MappingFieldDBType, value as OperandValue ?? new OperandValue(value));
                    }

                    statements.Add(insert);
                }

                inserted.Add(obj);
            }

            // references between new objects whose identities are handed out in this batch
            foreach (var group in deferredReferences.GroupBy(d => (d.Object, d.Owner)))
            {
                var obj = group.Key.Object;
                var owner = group.Key.Owner;
                var root = obj.ClassInfo.IdClass;
                var update = new UpdateStatement(owner.Table, "N0") { RecordsAffected = 1 };
                update.Condition = new BinaryOperator(new QueryOperand(root.KeyProperty.MappingField, "N0"), KeyOperand(obj), BinaryOperatorType.Equal);
                foreach (var d in group)
                {
                    AddValue(update, d.Member.MappingField, d.Member.MappingFieldDBType, KeyOperand(d.Referenced));
                }

                statements.Add(update);
            }

            // updates of stored objects
            var lockUpdates = new List<(PersistentBase Object, int NewValue)>();
            foreach (var obj in toSave.Where(o => !newObjects.Contains(o)))
            {
                var classInfo = obj.ClassInfo;
                var root = classInfo.IdClass;
                if (root == null)
                {
                    continue;
                }

                var key = NormalizeKey(root, classInfo.GetId(obj));
                var written = new HashSet<string>(GetPropertiesListForUpdateInsert(obj, true, false).Select(m => m.Name));
                foreach (var owner in TableOwnersOf(classInfo))
                {
                    var update = new UpdateStatement(owner.Table, "N0") { RecordsAffected = 1 };
                    CriteriaOperator condition = new BinaryOperator(new QueryOperand(root.KeyProperty.MappingField, "N0"), new OperandValue(key), BinaryOperatorType.Equal);
                    if (ReferenceEquals(owner, root) && root.OptimisticLockField != null)
                    {
                        var lockMember = root.OptimisticLockField;
                        var current = lockMember.GetValue(obj) as int?;
                        if (LockingOption == LockingOption.Optimistic)
                        {
                            var lockOperand = new QueryOperand(lockMember.MappingField, "N0");
                            condition = CriteriaOperator.And(condition, current == null
                                ? (CriteriaOperator)new UnaryOperator(UnaryOperatorType.IsNull, lockOperand)
                                : new BinaryOperator(lockOperand, new OperandValue(current.Value), BinaryOperatorType.Equal));
                        }

                        var next = (current ?? -1) + 1;
                        AddValue(update, lockMember.MappingField, DBColumnType.Int32, new OperandValue(next));
                        lockUpdates.Add((obj, next));
                    }

                    update.Condition = condition;
                    foreach (var member in MembersStoredIn(classInfo, owner))
                    {
                        if (written.Contains(member.Name))
                        {
                            var value = StoredValue(obj, member, null);
                            AddValue(update, member.MappingField, member.MappingFieldDBType, value as OperandValue ?? new OperandValue(value));
                        }
                    }

                    if (update.Operands.Count > 0)
                    {
                        statements.Add(update);
                    }
                }
            }

            // deletions
            var gcValues = new List<(PersistentBase Object, int Value)>();
            var physicalDeletes = 0;
            foreach (var obj in deletedObjects)
            {
                var classInfo = obj.ClassInfo;
                var root = classInfo.IdClass;
                if (root == null)
                {
                    continue;
                }

                var key = NormalizeKey(root, classInfo.GetId(obj));
                CriteriaOperator keyCondition = new BinaryOperator(new QueryOperand(root.KeyProperty.MappingField, "N0"), new OperandValue(key), BinaryOperatorType.Equal);
                CriteriaOperator rootCondition = keyCondition;
                if (root.OptimisticLockField != null && LockingOption == LockingOption.Optimistic)
                {
                    var current = root.OptimisticLockField.GetValue(obj) as int?;
                    var lockOperand = new QueryOperand(root.OptimisticLockField.MappingField, "N0");
                    rootCondition = CriteriaOperator.And(keyCondition, current == null
                        ? (CriteriaOperator)new UnaryOperator(UnaryOperatorType.IsNull, lockOperand)
                        : new BinaryOperator(lockOperand, new OperandValue(current.Value), BinaryOperatorType.Equal));
                }

                if (root.GCRecordMember != null)
                {
                    int gc;
                    lock (gcRecordRandom)
                    {
                        gc = gcRecordRandom.Next(1, int.MaxValue);
                    }

                    var update = new UpdateStatement(root.Table, "N0") { RecordsAffected = 1, Condition = rootCondition };
                    AddValue(update, root.GCRecordMember.MappingField, DBColumnType.Int32, new OperandValue(gc));
                    if (root.OptimisticLockField != null)
                    {
                        var next = ((root.OptimisticLockField.GetValue(obj) as int?) ?? -1) + 1;
                        AddValue(update, root.OptimisticLockField.MappingField, DBColumnType.Int32, new OperandValue(next));
                    }

                    statements.Add(update);
                    foreach (var owner in TableOwnersOf(classInfo).Where(o => !ReferenceEquals(o, root)))
                    {
                        var mark = new UpdateStatement(owner.Table, "N0") { RecordsAffected = 1, Condition = keyCondition };
                        AddValue(mark, root.GCRecordMember.MappingField, DBColumnType.Int32, new OperandValue(gc));
                        statements.Add(mark);
                    }

                    gcValues.Add((obj, gc));
                }
                else
                {
                    foreach (var owner in TableOwnersOf(classInfo).Reverse())
                    {
                        statements.Insert(physicalDeletes++, new DeleteStatement(owner.Table, "N0")
                        {
                            RecordsAffected = 1,
                            Condition = ReferenceEquals(owner, root) ? rootCondition : keyCondition
                        });
                    }
                }
            }

            if (statements.Count > 0)
            {
                dataLayer.ModifyData(statements.ToArray());
            }

            // the objects take their keys, lock values and deletion marks
            foreach (var pending in inserts)
            {
                var obj = pending.Object;
                var root = pending.ClassInfo.IdClass;
                obj.BeginLoading();
                try
                {
                    if (pending.Identity != null)
                    {
                        root.KeyProperty.SetValue(obj, ValueConversion.ConvertTo(pending.Identity.Value, root.KeyProperty.MemberType));
                    }

                    root.OptimisticLockField?.SetValue(obj, 0);
                    if (root.ObjectTypeMember != null)
                    {
                        var typeOid = EnsureObjectTypeRecord(pending.ClassInfo);
                        root.ObjectTypeMember.SetValue(obj, GetObjectByKeyCore(XPObjectTypeClassInfo, NormalizeKey(XPObjectTypeClassInfo, typeOid), true, false));
                    }
                }
                finally
                {
                    obj.EndLoading();
                }

                newObjects.Remove(obj);
                AddToIdentityMap(obj);
            }

            foreach (var (obj, value) in lockUpdates)
            {
                obj.ClassInfo.OptimisticLockField?.SetValue(obj, value);
            }

            foreach (var obj in deleted.OfType<PersistentBase>())
            {
                newObjects.Remove(obj);
                RemoveFromIdentityMap(obj);
                obj.Invalidated = true;
            }

            foreach (var (obj, value) in gcValues)
            {
                obj.ClassInfo.GCRecordMember?.SetValue(obj, value);
                var lockField = obj.ClassInfo.OptimisticLockField;
                if (lockField != null)
                {
                    lockField.SetValue(obj, ((lockField.GetValue(obj) as int?) ?? -1) + 1);
                }
            }
        }

        private static void AddValue(ModificationStatement statement, string column, DBColumnType type, OperandValue value)
        {
            statement.Operands.Add(new QueryOperand(column, "N0", type));
            statement.Parameters.Add(value);
        }

        /// <summary>The classes whose tables hold an object of the class, the root's table first.</summary>
        private static IEnumerable<XPClassInfo> TableOwnersOf(XPClassInfo classInfo)
        {
            return classInfo.PersistentChain.Select(c => c.TableOwner).Distinct().Reverse().ToList();
        }

        /// <summary>Members of an object of the class stored in the table owned by <paramref name="owner"/> (service members excluded).</summary>
        private static IEnumerable<XPMemberInfo> MembersStoredIn(XPClassInfo classInfo, XPClassInfo owner)
        {
            foreach (var c in classInfo.PersistentChain)
            {
                if (!ReferenceEquals(c.TableOwner, owner))
                {
                    continue;
                }

                foreach (var member in c.StoredOwnMembers)
                {
                    if (!member.IsService)
                    {
                        yield return member;
                    }
                }
            }
        }

        #endregion

        #region purge

        /// <summary>Removes the records marked deleted (GCRecord) from the data store.</summary>
        public PurgeResult PurgeDeletedObjects()
        {
            ThrowIfDisposed();
            var processed = 0;
            var purged = 0;
            foreach (var root in dictionary.Classes.OfType<XPClassInfo>().Where(c => c.IsPersistent && c.PersistentBaseClass == null && c.GCRecordMember != null).ToList())
            {
                EnsureSchema(HierarchyOf(root).ToArray());
                var keyColumn = root.KeyProperty?.MappingField;
                if (keyColumn == null)
                {
                    continue;
                }

                var deletedCondition = new UnaryOperator(UnaryOperatorType.Not, new UnaryOperator(UnaryOperatorType.IsNull, new QueryOperand(root.GCRecordMember.MappingField, "N0")));
                var deletedRows = ReadTable(root.Table, keyColumn, root, deletedCondition);
                processed += deletedRows.Rows.Count;
                if (deletedRows.Rows.Count == 0)
                {
                    continue;
                }

                var keys = deletedRows.ByKey.Keys.Select(k => new OperandValue(k)).ToArray();
                var statements = new List<ModificationStatement>();
                foreach (var owner in HierarchyOf(root).Select(c => c.TableOwner).Distinct().Where(o => !ReferenceEquals(o, root)))
                {
                    statements.Add(new DeleteStatement(owner.Table, "N0") { Condition = new InOperator(new QueryOperand(keyColumn, "N0"), keys) });
                }

                // Every row with a deletion mark is removed here, without checking whether live
                // objects still reference it. XPO keeps such records and reports them in its purge
                // result.
                statements.Add(new DeleteStatement(root.Table, "N0") { Condition = deletedCondition });
                dataLayer.ModifyData(statements.ToArray());
                purged += deletedRows.Rows.Count;
            }

            // Purged always equals processed in this stub, so the non-purged count is always 0,
            // and the referenced-by-live-objects count is fixed at 0.
            return new PurgeResult(processed, purged, processed - purged, 0);
        }

        #endregion
    }
}
