/*
 * Provides a non-persistent object space that creates BaseNonPersistentClass objects with the
 * Session of a linked persistent object space and creates other types with no arguments. It also
 * raises Reloading before each reload.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils.Reflection;
using BaseNonPersistentClass = VELTETOR.Enterprise.BusinessModelling.BaseNonPersistentClass;
using System;

namespace VELTETOR.Enterprise.Xpo;

public class ElrivioNonPersistentObjectSpace : NonPersistentObjectSpace
{
	public IElrivioObjectSpace PersistentObjectSpace { get; set; }

	public event EventHandler Reloading;

	public ElrivioNonPersistentObjectSpace(ITypesInfo typesInfo)
			: base(typesInfo, (XafTypesInfo.Instance as TypesInfo)?.FindEntityStore(typeof(NonPersistentTypeInfoSource))) { }

	protected override object CreateObjectCore(Type objectType)
	{
		object result = null;
		if (typeof(BaseNonPersistentClass).IsAssignableFrom(objectType))
		{
			// PersistentObjectSpace must be set before such objects are created, or this throws.
			// AcceptNewObject registers the result in both branches.
			if (PersistentObjectSpace == null)
			{
				throw new InvalidOperationException("NonPersistentObjectSpace cannot create BaseNonPersistent class, because there is no persistent ObjectSpace set in the PersistentObjectSpace property!");
			}

			result = TypeHelper.CreateInstance(objectType, PersistentObjectSpace.ElrivioUnitOfWork.Session);
		}
		else
		{
			result = TypeHelper.CreateInstance(objectType);
		}
		AcceptNewObject(result);
		return result;
	}

	protected override void ReloadCore(Action body, Action finalizer)
	{
		Reloading?.Invoke(this, EventArgs.Empty);
		base.ReloadCore(body, finalizer);
	}
}
