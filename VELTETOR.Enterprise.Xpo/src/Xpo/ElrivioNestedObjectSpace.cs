/*
 * Provides a nested object space whose unit of work is an ElrivioNestedUnitOfWork layered over a
 * parent Elrivio object space. Persistent types use the XPObjectSpace base behaviour.
 * Non-persistent domain components are obtained by raising NonPersistentObjectsGetting in
 * CreateCollection; the returned objects are kept in a set and subscribed to PropertyChanged, then
 * released again on reload and dispose. A commit marks the matching parent objects as modified.
 * SetSession raises UnitOfWorkChanging before NestedUnitOfWork is updated, and most explicit
 * interface members pass data access straight to NestedUnitOfWork.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Validation;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using VELTETOR.Utils.Metadata;
using VELTETOR.Enterprise.Xpo.Cache;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;
using System.Linq;
using System.Threading;

namespace VELTETOR.Enterprise.Xpo;

internal sealed partial class ElrivioNestedObjectSpace : XPObjectSpace, IElrivioNestedObjectSpace
{
	public event EventHandler<ElrivioObjectChangeArgs> ElrivioObjectChanged;
	public event EventHandler<CalculatedPropertyUpdateRequestedArgs> CalculatedPropertyUpdateRequested;
	public event EventHandler<ElrivioUnitOfWorkChangingArgs> UnitOfWorkChanging;
	public event EventHandler<NestedObjectSpaceArgs> NestedObjectSpaceCreated;
	public event EventHandler Reloading;
	public event EventHandler<NonPersistentObjectsGettingArgs> NonPersistentObjectsGetting;
	public event EventHandler<SessionValidatedArgs> RulesValidated;

	public bool IsCreatingNestedObjectSpace { get; private set; }

	public new ElrivioNestedUnitOfWork NestedUnitOfWork { get; private set; }

	public IElrivioObjectSpace ParentElrivioObjectSpace { get; }

	public bool IsCreatedFromTheXafApplication { get; }

	public bool IsNested
	{
		get { return true; }
	}

	/// <summary>
	/// Null until CreateCollection first receives non-persistent objects; GetObject relies on that
	/// null to fall back to the base. Reload clears the set but keeps it, while Dispose sets it
	/// back to null.
	/// </summary>
	private HashSet<BaseNonPersistentClass> NonPersistentObjects { get; set; }

	public IElrivioSecurityUser GetCurrentUserFromSecurity()
	{
		return NestedUnitOfWork.GetCurrentUserFromSecurity();
	}

	protected override CriteriaOperator GetAssociatedCollectionCriteriaCore(object obj, IMemberInfo memberInfo)
	{
		// Non-persistent owners get no association criteria at all; persistent owners use the base
		// lookup.
		if (obj is BaseNonPersistentClass)
		{
			return null;
		}

		return base.GetAssociatedCollectionCriteriaCore(obj, memberInfo);
	}

	public override bool Contains(object obj)
	{
		if (obj is BaseNonPersistentClass nonPersistentObject)
		{
			// The object casts force a reference comparison, so the object belongs here only when
			// it carries this exact Session instance.
			return (object)Session == (object)nonPersistentObject.Session;
		}

		return base.Contains(obj);
	}

	public override object GetObject(object obj)
	{
		if (NonPersistentObjects != null)
		{
			if (obj is BaseNonPersistentClass nonPersistentObject)
			{
				// An object from another session is matched by Guid against the held set; if none
				// matches, FirstOrDefault gives null.
				if ((object)Session != (object)nonPersistentObject.Session)
				{
					return NonPersistentObjects.FirstOrDefault(x => x.Guid == nonPersistentObject.Guid);
				}

				return obj;
			}
		}

		return base.GetObject(obj);
	}

	public override bool CanInstantiate(Type type)
	{
		if (type != null)
		{
			bool isInstantiable = base.CanInstantiate(type);

			// A type the base rejects is still allowed when it is not an ElrivioBaseObject, which lets
			// transient and plain classes be created here.
			if (!isInstantiable && !XpoCache.FindTypeInfo(type).IsElrivioBaseObject)
			{
				isInstantiable = true;
			}

			return isInstantiable;
		}

		return false;
	}

	public override void Dispose()
	{
		if (!IsDisposed)
		{
			// Handlers are dropped and each held object is unsubscribed so that those objects no
			// longer reference this space. The nested unit of work is disposed after the base, and
			// only if it is not already disposed.
			NonPersistentObjectsGetting = null;

			if (NonPersistentObjects != null)
			{
				foreach (BaseNonPersistentClass obj in NonPersistentObjects)
				{
					UnsubscribeFromObjectEvents(obj);
				}

				NonPersistentObjects.Clear();
				NonPersistentObjects = null;
			}

			base.Dispose();

			if (NestedUnitOfWork != null && !NestedUnitOfWork.IsDisposed)
			{
				((Component)NestedUnitOfWork).Dispose();
			}
		}
	}

	public bool IsNestedObjectSpace(out IElrivioNestedObjectSpace nestedObjectSpace)
	{
		// Always succeeds and hands back this instance.
		nestedObjectSpace = this;

		return true;
	}

	public override object GetKeyValue(object obj)
	{
		// Key lookups go through the static BaseObjectSpace helpers with the global XafTypesInfo
		// rather than through the base instance methods.
		return BaseObjectSpace.GetKeyValue(XafTypesInfo.Instance, obj);
	}

	public override string GetKeyValueAsString(object obj)
	{
		return BaseObjectSpace.GetKeyValueAsString(XafTypesInfo.Instance, obj);
	}

	protected override void SetSession(UnitOfWork newSession)
	{
		// The old unit of work is captured before base.SetSession replaces it, so the event can
		// carry both the old and the new one.
		ElrivioNestedUnitOfWork oldUow = NestedUnitOfWork;

		base.SetSession(newSession);

		if (newSession != null)
		{
			newSession.LockingOption = LockingOption.None; //nested object space uou uz je 'lockovany' z rodicovskeho objektu
			// Sessions given to this space are expected to be ElrivioNestedUnitOfWork; any other type
			// makes nestedUow null and the next line throws.
			ElrivioNestedUnitOfWork nestedUow = newSession as ElrivioNestedUnitOfWork;
			nestedUow.ObjectSpace = this;

			// UnitOfWorkChanging handlers run while NestedUnitOfWork still returns the old unit of
			// work; the new one is reachable only through the args.
			var args = new ElrivioUnitOfWorkChangingArgs(oldUow, nestedUow);
			UnitOfWorkChanging?.Invoke(this, args);

			NestedUnitOfWork = nestedUow;
		}
	}

	public override IObjectSpace CreateNestedObjectSpace()
	{
		return CreateElrivioNestedObjectSpace();
	}

	public ElrivioNestedObjectSpace CreateElrivioNestedObjectSpace()
	{
		ElrivioNestedObjectSpace result = null;

		try
		{
			// The flag is true only while the child is built and NestedObjectSpaceCreated runs.
			// The finally block resets it even if either step throws, and in that case the
			// exception still propagates.
			IsCreatingNestedObjectSpace = true;

			// The child is built over this space's own NestedUnitOfWork, so each level nests one
			// step deeper.
			result = new ElrivioNestedObjectSpace(NestedUnitOfWork, XpoTypeInfoSource);

			NestedObjectSpaceCreated?.Invoke(this, new NestedObjectSpaceArgs(result));
		}
		finally
		{
			IsCreatingNestedObjectSpace = false;
		}

		return result;
	}

	protected override UnitOfWork RecreateUnitOfWork()
	{
		// A fresh nested unit of work is built over the parent space's current ElrivioUnitOfWork
		// instead of reusing the old one.
		return new ElrivioNestedUnitOfWork(ParentElrivioObjectSpace.ElrivioUnitOfWork);
	}

	protected override IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting, bool inTransaction)
	{
		var typeInfo = XpoCache.FindTypeInfo(objectType);
		// Only non-persistent domain components take the event path; every other type gets the
		// base collection.
		if (!typeInfo.IsNonPersistentDomainComponent)
		{
			return base.CreateCollection(objectType, criteria, sorting, inTransaction);
		}

		// ListChanged stays off while the list is filled, so adding items raises no per-item
		// events, and it is switched back on before the list is returned.
		BindingList<object> result = new BindingList<object>
		{
			RaiseListChangedEvents = false
		};

		// With no handler, or when a handler leaves Objects null, the result is an empty list.
		if (NonPersistentObjectsGetting != null)
		{
			var args = new NonPersistentObjectsGettingArgs(this, typeInfo);
			NonPersistentObjectsGetting(this, args);

			if (args.Objects != null)
			{
				if (NonPersistentObjects == null)
				{
					NonPersistentObjects = new HashSet<BaseNonPersistentClass>();
				}

				foreach (object i in args.Objects)
				{
					BaseNonPersistentClass nonPersistentObject = i as BaseNonPersistentClass;

					// An item of any other type throws, but the items already processed stay in
					// the set and remain subscribed.
					if (nonPersistentObject == null)
					{
						throw new InvalidOperationException("Args.Objects in NonPersistentObjectsGetting event must be IEnumerable of BaseNonPersistentClass objects!");
					}

					NonPersistentObjects.Add(nonPersistentObject);

					// Unsubscribing first means an object that is returned again gets exactly one
					// handler, and HashSet.Add ignores the duplicate.
					UnsubscribeFromObjectEvents(nonPersistentObject);
					SubscribeToObjectEvents(nonPersistentObject);

					nonPersistentObject.ObjectSpace = this;

					result.Add(i);
				}
			}
		}

		result.RaiseListChangedEvents = true;

		return result;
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
		// Reloading handlers run before the held objects are released. The set is cleared but not
		// nulled, so GetObject keeps using the set path afterwards.
		Reloading?.Invoke(this, EventArgs.Empty);

		if (NonPersistentObjects != null
			&& NonPersistentObjects.Count > 0)
		{
			foreach (BaseNonPersistentClass obj in NonPersistentObjects)
			{
				UnsubscribeFromObjectEvents(obj);
			}

			NonPersistentObjects.Clear();
		}

		base.ReloadCore(body, finalizer);
	}

	protected override void DoCommit()
	{
		// These snapshots are taken before base.DoCommit, and the saved list is copied into a new
		// ArrayList, so the loop below works on this commit's objects.
		int deletedObjectsCount = Session.GetObjectsToDelete().Count;
		ArrayList updatedObjects = new ArrayList(Session.GetObjectsToSave());

		base.DoCommit();

		foreach (object updatedObject in updatedObjects)
		{
			// Each saved object is resolved in the parent, and those found there are marked
			// modified. For example, with zero saves and two deletions only SetModified(null)
			// runs, which still flags the parent as changed.
			object parentObject = ParentElrivioObjectSpace.GetObject(updatedObject);

			if (parentObject != null)
			{
				ParentElrivioObjectSpace.SetModified(parentObject);
			}
		}

		if (updatedObjects.Count > 0 || deletedObjectsCount > 0)
		{
			ParentElrivioObjectSpace.SetModified(null);
		}
	}

	/// <summary>
	/// The empty override skips the base locking check for this space.
	/// </summary>
	protected override void CheckLocking()
	{
	}

	protected override bool IsNewObjectCore(object obj)
	{
		// Object records never count as new. Any other object is new when the nested unit of work
		// has no parent counterpart for it.
		if (obj is IObjectRecord)
		{
			return false;
		}

		return NestedUnitOfWork.GetParentObject(obj) == null;
	}

	protected override object GetObjectInCurrentSession(object obj, DevExpress.Xpo.Metadata.XPClassInfo classInfo)
	{
		// The nested-session lookup is tried first; if it fails, the object is resolved in the
		// parent space and mapped back into this unit of work.
		object result = base.GetObjectInCurrentSessionFromNestedSession(obj);

		if (result == null)
		{
			result = GetObjectInCurrentSessionFromParentSession(obj);
		}

		return result;
	}

	private object GetObjectInCurrentSessionFromParentSession(object obj)
	{
		object result = null;
		object parentSessionObject = ParentElrivioObjectSpace.GetObject(obj);

		if (parentSessionObject != null)
		{
			result = NestedUnitOfWork.GetNestedObject(parentSessionObject);
		}

		return result;
	}

	public void TriggerElrivioObjectChanged(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue)
	{
		// Both overloads build the args with the object's own ElrivioSession, not with this
		// space's session.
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

	#region Explicit interface implementation

	/// <summary>
	/// Both the session and unit-of-work interface views return NestedUnitOfWork. Most data-access
	/// members below are forwarded to it through IElrivioDataAccessor.
	/// </summary>
	IElrivioSession IElrivioSessionProvider.ElrivioSession => NestedUnitOfWork;

	IElrivioNestedObjectSpace IElrivioObjectSpace.CreateNestedObjectSpace()
	{
		return CreateElrivioNestedObjectSpace();
	}

	IElrivioUnitOfWork IElrivioObjectSpace.ElrivioUnitOfWork => NestedUnitOfWork;

	IElrivioUnitOfWork IElrivioUnitOfWorkProvider.ElrivioUnitOfWork => NestedUnitOfWork;

	IElrivioObjectSpace IElrivioNestedObjectSpace.ParentObjectSpace => ParentElrivioObjectSpace;

	IObjectSpace INestedObjectSpace.ParentObjectSpace => ParentElrivioObjectSpace;

	CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request)
	{
		return ((ICustomMetadataProvider)NestedUnitOfWork).GetCustomMetadata(request);
	}

	IQueryable<T> IElrivioDataAccessor.Query<T>()
	{
		return new ElrivioXPQuery<T>(NestedUnitOfWork);
	}

	/// <summary>
	/// This differs from Query only by the true passed to the ElrivioXPQuery constructor.
	/// </summary>
	IQueryable<T> IElrivioDataAccessor.QueryInTransaction<T>()
	{
		return new ElrivioXPQuery<T>(NestedUnitOfWork, true);
	}

	ClassType IElrivioDataAccessor.GetObjectByKey<ClassType>(object id, bool alwaysGetFromDataStore)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).GetObjectByKey<ClassType>(id, alwaysGetFromDataStore);
	}

	object IElrivioDataAccessor.GetObjectByKey(Type type, object id, bool alwaysGetFromDataStore)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).GetObjectByKey(type, id, alwaysGetFromDataStore);
	}

	Task<ClassType> IElrivioDataAccessor.GetObjectByKeyAsync<ClassType>(object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).GetObjectByKeyAsync<ClassType>(id, alwaysGetFromDataStore, cancellationToken);
	}

	Task<object> IElrivioDataAccessor.GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).GetObjectByKeyAsync(classType, id, alwaysGetFromDataStore, cancellationToken);
	}

	DatabaseProviderType IElrivioDataAccessor.DatabaseProvider
	{
		get { return ((IElrivioDataAccessor)NestedUnitOfWork).DatabaseProvider; }
	}

	ISequenceGenerator IElrivioDataAccessor.SequenceGenerator
	{
		get { return ((IElrivioDataAccessor)NestedUnitOfWork).SequenceGenerator; }
	}

	long IElrivioDataAccessor.ChangesCounter
	{
		// Reads and writes go straight to the unit of work, so the counter is shared with it
		// rather than kept here.
		get { return NestedUnitOfWork.ChangesCounter; }
		set { NestedUnitOfWork.ChangesCounter = value; }
	}

	ObjectCache IElrivioDataAccessor.GetObjectCache(CustomMetadataRequest request)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).GetObjectCache(request);
	}

	CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, out OperandValue[] criteriaParametersList)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).ParseCriteria(stringCriteria, out criteriaParametersList);
	}

	CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, params object[] parameters)
	{
		return ((IElrivioDataAccessor)NestedUnitOfWork).ParseCriteria(stringCriteria, parameters);
	}

	#endregion
}
