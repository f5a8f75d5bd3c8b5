// Stands in for DevExpress.ExpressApp.Xpo.XPObjectSpace (the XAF object space over an XPO unit of work), written from
// this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.Xpo
{
    /// <summary>Creates the unit of work an <see cref="XPObjectSpace"/> works in.</summary>
    public delegate UnitOfWork CreateUnitOfWorkHandler();

    /// <summary>
    /// An object space over an XPO unit of work: objects are created, read, changed and deleted in <see cref="Session"/>
    /// and <see cref="BaseObjectSpace.CommitChanges"/> commits it; the unit of work is disposed with the space.
    /// </summary>
    public class XPObjectSpace : BaseObjectSpace, ISessionProvider, IDataLockingManager
    {
        private readonly CreateUnitOfWorkHandler createUnitOfWorkDelegate;
        private UnitOfWork session;

        public XPObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, CreateUnitOfWorkHandler createUnitOfWorkDelegate)
            : this(typesInfo, xpoTypeInfoSource, 0, createUnitOfWorkDelegate)
        {
        }

        public XPObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, ushort hostParametersMaxNumber, CreateUnitOfWorkHandler createUnitOfWorkDelegate)
            : base(typesInfo, xpoTypeInfoSource)
        {
            XpoTypeInfoSource = xpoTypeInfoSource;
            HostParametersMaxNumber = hostParametersMaxNumber;
            this.createUnitOfWorkDelegate = createUnitOfWorkDelegate;
            SetSession(RecreateUnitOfWork());
        }

        public XPObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, ushort hostParametersMaxNumber, UnitOfWork session)
            : base(typesInfo, xpoTypeInfoSource)
        {
            XpoTypeInfoSource = xpoTypeInfoSource;
            HostParametersMaxNumber = hostParametersMaxNumber;
            SetSession(session);
        }

        public XpoTypeInfoSource XpoTypeInfoSource { get; }

        /// <summary>How many parameters one query may take; 0 for no limit.</summary>
        public ushort HostParametersMaxNumber { get; }

        /// <summary>The unit of work of the space.</summary>
        public UnitOfWork Session => session;

        Session ISessionProvider.Session => session;

        /// <summary>The database of the SQL connection the session's data layer works on; null for the in-memory store.</summary>
        /// <summary>The objects the unit of work saves at the next commit.</summary>
        public override ICollection GetObjectsToSave(bool includeParent) => session.GetObjectsToSave(includeParent);

        public override bool IsObjectToSave(object obj) => obj != null && session.IsObjectToSave(obj);

        public override string Database => ((session?.DataLayer as BaseDataLayer)?.ConnectionProvider as DevExpress.Xpo.DB.ConnectionProviderSql)?.Connection?.Database;

        /// <summary>A new unit of work from the handler given to the constructor; null without one.</summary>
        protected virtual UnitOfWork RecreateUnitOfWork() => createUnitOfWorkDelegate?.Invoke();

        /// <summary>Puts the space onto another unit of work; changes of its objects mark the space modified.</summary>
        protected virtual void SetSession(UnitOfWork newSession)
        {
            if (session != null)
            {
                session.ObjectChanged -= Session_ObjectChanged;
                spacesBySession.Remove(session);
            }

            session = newSession;
            if (session != null)
            {
                session.ObjectChanged += Session_ObjectChanged;
                spacesBySession.Remove(session);
                spacesBySession.Add(session, this);
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Session, XPObjectSpace> spacesBySession =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Session, XPObjectSpace>();

        /// <summary>The object space whose unit of work the persistent object belongs to; null when there is none.</summary>
        public static XPObjectSpace FindObjectSpaceByObject(object obj)
        {
            var objectSession = (obj as ISessionProvider)?.Session;
            return objectSession != null && spacesBySession.TryGetValue(objectSession, out var space) && !space.IsDisposed ? space : null;
        }

        /// <summary>Reads criteria text as the unit of work does (the objects it names are looked up there).</summary>
        public override CriteriaOperator ParseCriteria(string criteria) => ActiveSession.ParseCriteria(criteria);

        private void Session_ObjectChanged(object sender, ObjectChangeEventArgs e)
        {
            if (!IsDisposed && e.Object != null)
            {
                SetModified(e.Object);
            }
        }

        private UnitOfWork ActiveSession => session ?? throw new InvalidOperationException("The object space has no unit of work.");

        private XPClassInfo FindClassInfo(Type type) => type == null ? null : ActiveSession.Dictionary.QueryClassInfo(type);

        /// <summary>Types XPO describes in the space's dictionary.</summary>
        public override bool IsKnownType(Type type) => FindClassInfo(type) != null;

        public override bool CanInstantiate(Type type)
        {
            var classInfo = FindClassInfo(type);
            return classInfo != null && classInfo.IsPersistent && !type.IsAbstract && TypesInfo.CanInstantiate(type);
        }

        protected override object CreateObjectCore(Type type)
        {
            var classInfo = FindClassInfo(type);
            if (classInfo == null)
            {
                // A non-persistent object made with the space's session (the dialogs of the project take one).
                var withSession = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(ActiveSession));
                return withSession?.Invoke(new object[] { ActiveSession }) ?? throw new InvalidOperationException($"The type '{type.FullName}' is no XPO class the object space knows.");
            }

            var result = classInfo.CreateNewObject(ActiveSession);
            AcceptNewObject(result);
            return result;
        }

        public override object ReloadObject(object obj)
        {
            var own = GetObject(obj);
            if (own != null)
            {
                session.Reload(own);
            }

            return own;
        }

        /// <summary>The objects of the type; those of a type XPO does not store come from the additional object space that knows it.</summary>
        public override IList GetObjects(Type type, CriteriaOperator criteria) =>
            FindClassInfo(type) == null && AdditionalObjectSpaces.FirstOrDefault(s => s.IsKnownType(type)) is IObjectSpace additional
                ? additional.GetObjects(type, criteria)
                : CreateCollection(type, criteria, null, false);

        /// <summary>The objects of the type that fit the criteria: as stored, or with the space's changes when <paramref name="inTransaction"/>.</summary>
        protected virtual IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting, bool inTransaction)
        {
            if (objectType.IsInterface && FindClassInfo(objectType) == null)
            {
                // An interface: the objects of the XPO classes implementing it (the topmost ones, so that none comes twice).
                return TypesInfo.FindTypeInfo(objectType).Implementors
                    .Where(t => FindClassInfo(t.Type) != null && (t.Type.BaseType == null || !objectType.IsAssignableFrom(t.Type.BaseType)))
                    .SelectMany(t => CreateCollection(t.Type, criteria, sorting, inTransaction).Cast<object>())
                    .ToList();
            }

            var classInfo = FindClassInfo(objectType) ?? throw new InvalidOperationException($"The type '{objectType.FullName}' is no XPO class the object space knows.");
            ICollection found;
            if (inTransaction)
            {
                found = ActiveSession.GetObjectsInTransaction(classInfo, criteria, false);
            }
            else
            {
                SortingCollection sortingCollection = null;
                if (sorting != null && sorting.Count > 0)
                {
                    sortingCollection = new SortingCollection();
                    sortingCollection.AddRange(sorting);
                }

                found = ActiveSession.GetObjects(classInfo, criteria, sortingCollection, 0, 0, false, false);
            }

            var result = new List<object>(found.Count);
            foreach (var item in found)
            {
                result.Add(item);
            }

            // a binding list, as XPO's collections are: its users see objects added to it
            return new System.ComponentModel.BindingList<object>(result);
        }

        public override object FindObject(Type type, CriteriaOperator criteria) => FindObject(type, criteria, false);

        public object FindObject(Type type, CriteriaOperator criteria, bool inTransaction)
        {
            var behavior = inTransaction ? PersistentCriteriaEvaluationBehavior.InTransaction : PersistentCriteriaEvaluationBehavior.BeforeTransaction;
            return ActiveSession.FindObject(behavior, type, criteria);
        }

        public override object GetObjectByKey(Type type, object key)
        {
            if (key == null)
            {
                return null;
            }

            return ActiveSession.GetObjectByKey(type, key);
        }

        public override object GetKeyValue(object obj)
        {
            if (obj != null && FindClassInfo(obj.GetType()) is XPClassInfo classInfo)
            {
                return classInfo.GetId(obj);
            }

            return base.GetKeyValue(obj);
        }

        public override bool IsNewObject(object obj) => obj != null && IsNewObjectCore(obj);

        /// <summary>Whether the session deletes the object at commit or has it marked deleted.</summary>
        public override bool IsDeletedObject(object obj) => obj != null && session != null && (session.IsObjectToDelete(obj, true) || session.IsObjectMarkedDeleted(obj));

        protected virtual bool IsNewObjectCore(object obj) => ActiveSession.IsNewObject(obj);

        /// <summary>Whether the object belongs to the space's unit of work.</summary>
        public override bool Contains(object obj)
        {
            return obj is ISessionProvider provider && ReferenceEquals(provider.Session, session);
        }

        /// <summary>The same record as an object of this space's unit of work; null when it has none.</summary>
        public override object GetObject(object obj)
        {
            if (obj == null || Contains(obj))
            {
                return obj;
            }

            var classInfo = FindClassInfo(obj.GetType());
            if (classInfo == null)
            {
                return obj;
            }

            return GetObjectInCurrentSession(obj, classInfo);
        }

        protected virtual object GetObjectInCurrentSession(object obj, XPClassInfo classInfo)
        {
            var result = GetObjectInCurrentSessionFromNestedSession(obj);
            if (result != null)
            {
                return result;
            }

            var owner = (obj as ISessionProvider)?.Session;
            if (owner != null && owner.IsNewObject(obj))
            {
                return null;
            }

            var key = classInfo.GetId(obj);
            return key == null ? null : ActiveSession.GetObjectByKey(classInfo, key);
        }

        /// <summary>The parent object of an object of a nested unit of work working inside this space's unit of work.</summary>
        protected object GetObjectInCurrentSessionFromNestedSession(object obj)
        {
            if ((obj as ISessionProvider)?.Session is NestedUnitOfWork nested && ReferenceEquals(nested.Parent, session))
            {
                return nested.GetParentObject(obj);
            }

            return null;
        }

        public override void Delete(object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is IEnumerable list && !(obj is string))
            {
                foreach (var item in list.Cast<object>().ToList())
                {
                    Delete(item);
                }

                return;
            }

            ActiveSession.Delete(obj);
            SetModified(obj);
        }

        /// <summary>The criteria of the objects in the member's collection: those whose associated reference is the object.</summary>
        protected virtual CriteriaOperator GetAssociatedCollectionCriteriaCore(object obj, IMemberInfo memberInfo)
        {
            var associated = memberInfo?.AssociatedMemberInfo;
            if (obj == null || associated == null || associated.IsList)
            {
                return null;
            }

            return new BinaryOperator(new OperandProperty(associated.Name), new OperandValue(obj), BinaryOperatorType.Equal);
        }

        /// <summary>An evaluator that reads the objects' members (and collections) through the space's session.</summary>
        public override ExpressionEvaluator GetExpressionEvaluator(Type type, CriteriaOperator criteria)
        {
            return new ExpressionEvaluator(new XpoEvaluatorContextDescriptor(ActiveSession), criteria, false);
        }

        /// <summary>A space over a nested unit of work of this one's, committing into it.</summary>
        public override IObjectSpace CreateNestedObjectSpace()
        {
            return new XPObjectSpace(TypesInfo, XpoTypeInfoSource, HostParametersMaxNumber, ActiveSession.BeginNestedUnitOfWork());
        }

        /// <summary>Checks before a commit whether others changed the objects; XPO's own optimistic locking does that here.</summary>
        protected virtual void CheckLocking()
        {
        }

        /// <summary>Locking is checked while the unit of work locks optimistically.</summary>
        public bool IsActive => session != null && session.LockingOption == LockingOption.Optimistic;

        /// <summary>
        /// The changed objects whose stored lock count moved on (or whose record went) since they were loaded: the lock
        /// column of each record is read as the commit's lock check reads it.
        /// </summary>
        public DataLockingInfo GetDataLockingInfo()
        {
            var locked = ActiveSession.GetObjectsToSave().Cast<object>().Where(obj =>
            {
                var root = ActiveSession.GetClassInfo(obj).IdClass;
                var lockField = root?.OptimisticLockField;
                if (lockField == null || ActiveSession.IsNewObject(obj))
                {
                    return false;
                }

                var select = new DevExpress.Xpo.DB.SelectStatement(root.Table, "N0")
                {
                    Condition = new BinaryOperator(new DevExpress.Xpo.DB.QueryOperand(root.KeyProperty.MappingField, "N0"), new OperandValue(DevExpress.Xpo.Session.NormalizeKey(root, root.GetId(obj))), BinaryOperatorType.Equal)
                };
                select.Operands.Add(new DevExpress.Xpo.DB.QueryOperand(lockField.MappingField, "N0"));
                var rows = ActiveSession.DataLayer.SelectData(select).ResultSet[0].Rows;
                var stored = rows.Length == 0 ? null : rows[0].Values[0];
                return rows.Length == 0 || (stored == null || stored is DBNull ? null : (int?)Convert.ToInt32(stored)) != lockField.GetValue(obj) as int?;
            }).ToList();
            return locked.Count == 0 ? DataLockingInfo.Empty : new DataLockingInfo(true, locked);
        }

        protected override void DoCommit()
        {
            CheckLocking();
            ActiveSession.CommitChanges();
        }

        protected override void DoRollback()
        {
            ActiveSession.DropChanges();
        }

        protected override void DoReload()
        {
            ActiveSession.DropChanges();
            ActiveSession.ReloadLoadedObjects();
        }

        protected override void DisposeCore()
        {
            var current = session;
            SetSession(null);
            current?.Dispose();
        }
    }
}
