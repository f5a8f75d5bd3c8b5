/*
 * Extends the XAF XPO object space so that it works with ELRIVIO units of work and with
 * non-persistent objects supplied by event handlers. SetSession links each installed
 * ElrivioUnitOfWork back to this space and stores it in UnitOfWork, and the explicit data-access
 * interface members forward to that property. Collections of non-persistent domain component types
 * come only from NonPersistentObjectsGetting handlers. The objects they return are tracked in
 * NonPersistentObjects, matched by Guid in GetObject, and released again in ReloadCore and
 * Dispose. Trigger methods raise the change, calculated-property and validation events for
 * observers.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xpo
{
    internal sealed class ElrivioObjectSpace : XPObjectSpace, IElrivioObjectSpace, IElrivioDataAccesorInternal
    {
        #region Events for notification of observers
        public event EventHandler<ElrivioObjectChangeArgs> ElrivioObjectChanged;
        public event EventHandler<CalculatedPropertyUpdateRequestedArgs> CalculatedPropertyUpdateRequested;
        public event EventHandler<ElrivioUnitOfWorkChangingArgs> UnitOfWorkChanging;
        public event EventHandler<NestedObjectSpaceArgs> NestedObjectSpaceCreated;
        /// <summary>
        /// Declared with new, so handlers attached through an XPObjectSpace reference go to the
        /// base event, not this one; ReloadCore raises this one.
        /// </summary>
        public new event EventHandler Reloading;
        public event EventHandler<NonPersistentObjectsGettingArgs> NonPersistentObjectsGetting;
        public event EventHandler<SessionValidatedArgs> RulesValidated;
        #endregion

        /// <summary>
        /// True only while CreateElrivioNestedObjectSpace runs, including during
        /// NestedObjectSpaceCreated handlers; the finally block resets it even when construction or
        /// a handler throws.
        /// </summary>
        public bool IsCreatingNestedObjectSpace { get; private set; }
        /// <summary>
        /// Assigned only in SetSession when a non-null session is passed, so every member that
        /// forwards to it needs a session installed first.
        /// </summary>
        public IElrivioUnitOfWork UnitOfWork { get; private set; }
        /// <summary>
        /// Copied from the unit of work each time SetSession installs one.
        /// </summary>
        public bool IsCreatedFromTheXafApplication { get; private set; }
        /// <summary>
        /// Null until the first non-persistent collection is built; it holds the objects
        /// CreateCollection handed out, which GetObject matches by Guid.
        /// </summary>
        private HashSet<BaseNonPersistentClass> NonPersistentObjects { get; set; }
        /// <summary>
        /// This space always reports itself as the root; IsNestedObjectSpace likewise returns
        /// false.
        /// </summary>
        public bool IsNested => false;

        #region Constructors

        /// <summary>
        /// All three constructors only forward to the base; no ELRIVIO-specific state is set here.
        /// </summary>
        public ElrivioObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, CreateUnitOfWorkHandler createUnitOfWorkDelegate) : base(typesInfo, xpoTypeInfoSource, createUnitOfWorkDelegate)
        {
        }

        public ElrivioObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, ushort hostParametersMaxNumber, CreateUnitOfWorkHandler createUnitOfWorkDelegate) : base(typesInfo, xpoTypeInfoSource, hostParametersMaxNumber, createUnitOfWorkDelegate)
        {
        }

        public ElrivioObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, ushort hostParametersMaxNumber, UnitOfWork session) : base(typesInfo, xpoTypeInfoSource, hostParametersMaxNumber, session)
        {
        }
        #endregion

        public IElrivioSecurityUser GetCurrentUserFromSecurity() => UnitOfWork.GetCurrentUserFromSecurity();
        /// <summary>
        /// Non-persistent ELRIVIO objects have no associated collection criteria. Returning null keeps
        /// the base class from building criteria for them.
        /// </summary>
        protected override CriteriaOperator GetAssociatedCollectionCriteriaCore(object obj, IMemberInfo memberInfo)
        {
            if (obj is ElrivioNotifyPropertyChangedObject)
            {
                return null;
            }
            else
            {
                return base.GetAssociatedCollectionCriteriaCore(obj, memberInfo);
            }
        }
        public override bool Contains(object obj)
        {
            // A non-persistent object counts as contained when it shares this space's session; the
            // tracked set is not consulted.
            if (obj is BaseNonPersistentClass nonPersitentObject)
            {
                return Session == nonPersitentObject.Session;
            }
            else
            {
                return base.Contains(obj);
            }
        }
        /// <summary>
        /// Types the base rejects are still allowed unless they are ELRIVIO base objects. A null type
        /// is never instantiable.
        /// </summary>
        public override bool CanInstantiate(Type type)
        {
            if (type != null)
            {
                bool result = base.CanInstantiate(type);
                if (!result && !XpoCache.FindTypeInfo(type).IsElrivioBaseObject)
                {
                    result = true;
                }
                return result;
            }
            else
            {
                return false;
            }
        }
        public override object GetObject(object obj)
        {
            // Without tracked non-persistent objects every object goes to the base lookup,
            // non-persistent ones included.
            if (NonPersistentObjects is not null)
            {
                if (obj is BaseNonPersistentClass nonPersitentObject)
                {
                    // An object from another session is mapped to the tracked instance with the
                    // same Guid, or to null if none was loaded here. An object from this session
                    // is returned unchanged.
                    if (Session != nonPersitentObject.Session)
                    {
                        return NonPersistentObjects.FirstOrDefault(x => x.Guid == nonPersitentObject.Guid);
                    }
                    else
                    {
                        return obj;
                    }
                }
            }
            return base.GetObject(obj);
        }

        /// <summary>
        /// The old unit of work is captured before the base swap so that UnitOfWorkChanging
        /// handlers receive both the old and the new value. The new session is expected to be an
        /// ElrivioUnitOfWork; any other type gives a null cast and a failure on the next line.
        /// </summary>
        protected override void SetSession(UnitOfWork newSession)
        {
            IElrivioUnitOfWork oldUoW = UnitOfWork;
            base.SetSession(newSession);
            // A null session updates only the base, so UnitOfWork and
            // IsCreatedFromTheXafApplication keep their previous values.
            if (newSession is not null)
            {
                ElrivioUnitOfWork newUoW = newSession as ElrivioUnitOfWork;
                newUoW.ObjectSpace = this;
                ElrivioUnitOfWorkChangingArgs unitOfWorkChangingArgs = new(oldUoW, newUoW);
                // Raised before UnitOfWork is replaced, so handlers still see the old unit of work
                // through the property as well as through the args.
                UnitOfWorkChanging?.Invoke(this, unitOfWorkChangingArgs);
                this.UnitOfWork = newUoW;
                this.IsCreatedFromTheXafApplication = this.UnitOfWork.IsCreatedFromTheXafApplication;
            }
        }

        #region Observers invocation

        /// <summary>
        /// The args take the session from the object itself rather than from this space's
        /// UnitOfWork.
        /// </summary>
        public void TriggerElrivioObjectChanged(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue)
        {
            ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(obj.ElrivioSession, obj, memberInfo, oldValue, newValue));
        }
        public void TriggerElrivioObjectChanged(BaseNonPersistentClass obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue)
        {
            ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(obj.ElrivioSession, obj, memberInfo, oldValue, newValue));
        }
        public void TriggerCalculatedPropertyUpdateRequested(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo)
        {
            CalculatedPropertyUpdateRequested?.Invoke(this, new CalculatedPropertyUpdateRequestedArgs(obj, memberInfo));
        }
        public void TriggerSessionValidatedEvent(SessionValidatedArgs args)
        {
            RulesValidated?.Invoke(this, args);
        }
        #endregion
        #region Nested Object Space
        /// <summary>
        /// Makes XAF callers receive an ElrivioNestedObjectSpace built on the current unit of work
        /// as well.
        /// </summary>
        public override IObjectSpace CreateNestedObjectSpace() => CreateElrivioNestedObjectSpace();
        public ElrivioNestedObjectSpace CreateElrivioNestedObjectSpace()
        {
            ElrivioNestedObjectSpace result = null;
            try
            {
                IsCreatingNestedObjectSpace = true;
                result = new ElrivioNestedObjectSpace(UnitOfWork, XpoTypeInfoSource);
                // If a handler throws, the flag is still cleared and the exception propagates, so
                // nothing is returned.
                NestedObjectSpaceCreated?.Invoke(this, new NestedObjectSpaceArgs(result));
            }
            finally
            {
                IsCreatingNestedObjectSpace = false;
            }
            return result;
        }
        #endregion

        protected override IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting, bool inTransaction)
        {
            ElrivioTypeInfo eTypeInfo = XpoCache.FindTypeInfo(objectType);
            // Non-persistent domain components are never queried from the store. Criteria, sorting
            // and inTransaction are ignored, and with no handler or with null Objects the result
            // is an empty list.
            if (eTypeInfo.IsNonPersistentDomainComponent)
            {
                BindingList<object> list = new BindingList<object>();
                //To prevent unnecessary calls during initialization
                list.RaiseListChangedEvents = false;
                if (NonPersistentObjectsGetting is not null)
                {
                    NonPersistentObjectsGettingArgs args = new NonPersistentObjectsGettingArgs(this, eTypeInfo);
                    // Every handler receives the same args instance, so with several handlers the
                    // last assignment to Objects is the one read.
                    NonPersistentObjectsGetting(this, args);
                    if (args.Objects is not null)
                    {
                        if (NonPersistentObjects is null)
                        {
                            NonPersistentObjects = new HashSet<BaseNonPersistentClass>();
                        }
                        foreach (object obj in args.Objects)
                        {
                            if (obj is not BaseNonPersistentClass nonPersistentObj)
                            {
                                // The check runs per item, so items before the offending one stay
                                // tracked, subscribed and bound to this space.
                                throw new InvalidOperationException("Args.Objects in NonPersistentObjectsGetting event must be IEnumerable of BaseNonPersistentClass objects!");
                            }
                            NonPersistentObjects.Add(nonPersistentObj);
                            // Removing the handler before adding it keeps one PropertyChanged
                            // subscription from this space when the same object is returned by
                            // several calls.
                            UnsubscribeFromObjectEvents(nonPersistentObj);
                            SubscribeToObjectEvents(nonPersistentObj);
                            nonPersistentObj.ObjectSpace = this;
                            list.Add(obj);
                        }
                    }
                }
                // Notifications are re-enabled before returning, so later edits to the list raise
                // ListChanged again.
                list.RaiseListChangedEvents = true;
                return list;
            }
            else
            {
                return base.CreateCollection(objectType, criteria, sorting, inTransaction);
            }
        }
        public bool IsNestedObjectSpace(out IElrivioNestedObjectSpace nestedObjectSpace)
        {
            nestedObjectSpace = null;
            return false;
        }
        public override object GetKeyValue(object obj)
        {
            // Keys are resolved through the global XafTypesInfo instance rather than the typesInfo
            // passed to the constructor.
            return BaseObjectSpace.GetKeyValue(XafTypesInfo.Instance, obj);
        }
        public override string GetKeyValueAsString(object obj)
        {
            return BaseObjectSpace.GetKeyValueAsString(XafTypesInfo.Instance, obj);
        }
        private void SubscribeToObjectEvents(BaseNonPersistentClass obj)
        {
            obj.PropertyChanged += Object_PropertyChanged;
        }
        private void UnsubscribeFromObjectEvents(BaseNonPersistentClass obj)
        {
            obj.PropertyChanged -= Object_PropertyChanged;
        }

        protected override void ReloadCore(Action body, Action finalizer)
        {
            // Raised first, while NonPersistentObjects still holds the previous objects.
            Reloading?.Invoke(this, EventArgs.Empty);
            if (NonPersistentObjects is not null && NonPersistentObjects.Count > 0)
            {
                foreach (BaseNonPersistentClass nonPersitentObject in NonPersistentObjects)
                {
                    UnsubscribeFromObjectEvents(nonPersitentObject);
                }
                // After the clear, GetObject returns null for non-persistent objects from other
                // sessions until CreateCollection refills the set.
                this.NonPersistentObjects.Clear();
            }

            base.ReloadCore(body, finalizer);
        }
        public override void Dispose()
        {
            if (!IsDisposed)
            {
                // Drops all NonPersistentObjectsGetting handlers before the tracked objects are
                // released.
                this.NonPersistentObjectsGetting = null;
                if (NonPersistentObjects is not null)
                {
                    foreach (BaseNonPersistentClass nonPersitentObject in NonPersistentObjects)
                    {
                        UnsubscribeFromObjectEvents(nonPersitentObject);
                    }
                    NonPersistentObjects.Clear();
                    NonPersistentObjects = null;
                }
                base.Dispose();
                // The unit of work is disposed here, after the base, and only if it is not already
                // disposed.
                if (UnitOfWork != null && UnitOfWork.IsDisposed == false)
                {
                    UnitOfWork.Dispose();
                }
            }
        }
        public override object GetObjectByKey(Type objectType, object key)
        {
            // A Guid key for a type whose XPO key is not a Guid is resolved as an identifier. For
            // example, an integer-keyed class given a Guid goes to GetObjectByIdentifier, while a
            // Guid-keyed class or an unknown type falls through to the base.
            if (key is Guid guidKey)
            {
                if (IsKnownType(objectType))
                {
                    ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(objectType);
                    if (typeInfo is not null && typeInfo.XPClassInfo is not null && typeInfo.XPClassInfo.KeyProperty is not null && typeInfo.XPClassInfo.KeyProperty.MemberType != typeof(Guid))
                    {
                        return this.GetObjectByIdentifier(objectType, guidKey);
                    }
                }
            }
            return base.GetObjectByKey(objectType, key);
        }
        public override object GetObjectKey(Type objectType, string objectKeyString)
        {
            // Any string that parses as a Guid becomes a Guid key, whatever objectType's key type
            // is; GetObjectByKey then maps it for types whose key is not a Guid.
            if (Guid.TryParse(objectKeyString, out Guid guidKeyString))
            {
                return guidKeyString;
            }
            else
            {
                return base.GetObjectKey(objectType, objectKeyString);
            }
        }

        #region IElrivioSessionProvider implementation
        [Browsable(false)]
        IElrivioSession IElrivioSessionProvider.ElrivioSession => this.UnitOfWork;
        #endregion

        #region IElrivioObjectSpace implementation
        /// <summary>
        /// The provider interfaces all expose the same UnitOfWork instance.
        /// </summary>
        IElrivioUnitOfWork IElrivioObjectSpace.ElrivioUnitOfWork => UnitOfWork;
        IElrivioNestedObjectSpace IElrivioObjectSpace.CreateNestedObjectSpace() => CreateElrivioNestedObjectSpace();
        #endregion

        #region IElrivioUnitOfWorkProvider implementation
        [Browsable(false)]
        IElrivioUnitOfWork IElrivioUnitOfWorkProvider.ElrivioUnitOfWork => UnitOfWork;
        #endregion

        #region IElrivioDataAccessor implementation
        [Browsable(false)]
        CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request) => UnitOfWork.GetCustomMetadata(request);
        /// <summary>
        /// Query and QueryInTransaction differ only in the inTransaction flag passed to
        /// ElrivioXPQuery.
        /// </summary>
        IQueryable<T> IElrivioDataAccessor.Query<T>() => new ElrivioXPQuery<T>(UnitOfWork);
        IQueryable<T> IElrivioDataAccessor.QueryInTransaction<T>() => new ElrivioXPQuery<T>(UnitOfWork, true);
        [Browsable(false)]
        DatabaseProviderType IElrivioDataAccessor.DatabaseProvider => UnitOfWork.DatabaseProvider;

        [Browsable(false)]
        DB.ISequenceGenerator IElrivioDataAccessor.SequenceGenerator => UnitOfWork.SequenceGenerator;

        [Browsable(false)]
        long IElrivioDataAccessor.ChangesCounter { get => UnitOfWork.ChangesCounter; set => UnitOfWork.ChangesCounter = value; }
        
        [Browsable(false)]
        Cache.ObjectCache IElrivioDataAccessor.GetObjectCache(CustomMetadataRequest request) => UnitOfWork.GetObjectCache(request);
        
        ClassType IElrivioDataAccessor.GetObjectByKey<ClassType>(object id, bool alwaysGetFromDataStore)
            => this.UnitOfWork.GetObjectByKey<ClassType>(id, alwaysGetFromDataStore);

        object IElrivioDataAccessor.GetObjectByKey(Type type, object id, bool alwaysGetFromDataStore)
            => this.UnitOfWork.GetObjectByKey(type, id, alwaysGetFromDataStore);

        Task<ClassType> IElrivioDataAccessor.GetObjectByKeyAsync<ClassType>(object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken)
            => this.UnitOfWork.GetObjectByKeyAsync<ClassType>(id, alwaysGetFromDataStore, cancellationToken);

        Task<object> IElrivioDataAccessor.GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken)
            => this.UnitOfWork.GetObjectByKeyAsync(classType, id, alwaysGetFromDataStore, cancellationToken);
            
        /// <summary>
        /// Parses against the unit of work's underlying XPO session, unlike the overload below,
        /// which goes through UnitOfWork.ParseCriteria.
        /// </summary>
        CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, out OperandValue[] criteriaParametersList)
            => XpoObjectInCriteriaProcessingHelper.ParseCriteria(this.UnitOfWork.Session, stringCriteria, out criteriaParametersList);

        CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, params object[] parameters)
            => this.UnitOfWork.ParseCriteria(stringCriteria, parameters);
        #endregion
    }
}
