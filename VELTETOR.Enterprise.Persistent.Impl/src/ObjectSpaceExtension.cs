/*
 * Helpers for walking and committing chains of nested object spaces, plus two setup helpers.
 * GetParentObjectSpace steps one level up, and GetRootObjectSpace repeats that step until the
 * space is no longer nested. Each of the three commit helpers commits the given space first. It
 * then decides whether to commit the parent by whether the parent had pending changes, as captured
 * before the child committed. GetDmsRuntimeOptions reads options from the unit-of-work factory's
 * data layer factory, and AddNonPersistentObjectSpace attaches one non-persistent companion to an
 * XPO object space.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VELTETOR.Enterprise
{
	public static class ObjectSpaceExtension
	{
		/// <summary>
		/// EXCEPTION CAN BE THROWN IF NotImplementedException is thrown from ProcessOptions(dataLayer)!!
		/// </summary>
		/// <param name="uowFactory"></param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]

		public static DmsRuntimeOptions GetDmsRuntimeOptions(this IUnitOfWorkFactory uowFactory)
		{
			// Assumes the factory's data layer factory is an ElrivioDataLayerFactoryImpl; the cast
			// throws otherwise. Null options become a new default instance.
			return ((ElrivioDataLayerFactoryImpl)uowFactory.DataLayerFactory).DmsRuntimeOptions ?? new DmsRuntimeOptions();
		}

		public static IObjectSpace GetRootObjectSpace(this IObjectSpace objectSpace)
		{
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));

			IObjectSpace parentObjectSpace = objectSpace;
			// The loop ends at the first space that is not nested. GetParentObjectSpace throws for
			// a nested space without a parent, so a broken chain raises an error instead of
			// returning null.
			while (parentObjectSpace is INestedObjectSpace)
			{
				parentObjectSpace = parentObjectSpace.GetParentObjectSpace();
			}

			return parentObjectSpace;
		}

		public static IObjectSpace GetParentObjectSpace(this IObjectSpace objectSpace)
		{
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));

			IObjectSpace retVal = objectSpace;

			// A space that is not nested is returned as is, so calling this on a root yields the
			// root itself.
			if (retVal is INestedObjectSpace nestedObjectSpace)
			{
				if (nestedObjectSpace.ParentObjectSpace == null)
				{
					throw new InvalidOperationException(
						string.Format(
							LocalizationResource.VELTETOR_ELRIVIO_ObjectSpaceExtension_GetParentObjectSpace_NoParent,
							retVal.ToString()));
				}

				retVal = nestedObjectSpace.ParentObjectSpace;
			}

			return retVal;
		}

		public static void CommitChangesIncludingAllParentObjectSpaces(this IObjectSpace objectSpace, bool commitModifiedParentOjbectSpace = true)
		{
			INestedObjectSpace nestedOs = objectSpace as INestedObjectSpace;

			IObjectSpace parentOs = null;
			// With no parent this default never matters. With a parent it records whether the
			// parent already had its own changes before this commit.
			bool parentObjectSpaceWasModified = true;

			if (nestedOs != null && nestedOs.ParentObjectSpace != null)
			{
				parentOs = nestedOs.ParentObjectSpace;
				parentObjectSpaceWasModified = parentOs.IsModified;
			}

			objectSpace.CommitChanges();

			// The parent is committed when it was clean beforehand, or when the caller allows
			// committing parents that had their own changes. Example: the parent was modified and
			// the flag is false, so only the child commits and the recursion stops.
			if (parentOs != null && ((!parentObjectSpaceWasModified) || commitModifiedParentOjbectSpace))
			{
				// The recursive call passes the flag on, so every parent honours the caller's
				// choice.
				CommitChangesIncludingAllParentObjectSpaces(parentOs, commitModifiedParentOjbectSpace);
			}
		}

		public static void CommitChangesIncludingOneParentObjectSpace(this IObjectSpace objectSpace, bool commitModifiedParentOjbectSpace = true)
		{
			INestedObjectSpace nestedOs = objectSpace as INestedObjectSpace;

			if (nestedOs != null)
			{
				IObjectSpace parentOs = nestedOs.ParentObjectSpace;
				bool parentObjectSpaceWasModified = parentOs.IsModified;

				objectSpace.CommitChanges();

				if (parentOs != null && ((!parentObjectSpaceWasModified) || commitModifiedParentOjbectSpace))
				{
					parentOs.CommitChanges();
				}
			}
			else
			{
				objectSpace.CommitChanges();
			}
		}

		public static void CommitChangesIncludingParentObjectSpace(this IObjectSpace objectSpace)
		{
			INestedObjectSpace nestedOs = objectSpace as INestedObjectSpace;

			IObjectSpace parentOs = null;
			bool parentObjectSpaceWasModified = true;

			if (nestedOs != null && nestedOs.ParentObjectSpace != null)
			{
				parentOs = nestedOs.ParentObjectSpace;
				parentObjectSpaceWasModified = parentOs.IsModified;
			}

			objectSpace.CommitChanges();

			// Unlike the flagged variants, a parent that already had changes is never committed
			// here, and at most one level above is committed.
			if (!parentObjectSpaceWasModified && parentOs != null)
			{
				parentOs.CommitChanges();
			}
		}

		public static void AddNonPersistentObjectSpace(this IObjectSpace objectSpace)
		{
			// Only XPObjectSpace instances get a companion space; other object spaces are left
			// unchanged.
			if (objectSpace is XPObjectSpace elrivioObjectSpaceProvider)
			{
				// ENSURE ONLY ONE NonPersistentObjectSpace exists.
				if (elrivioObjectSpaceProvider.AdditionalObjectSpaces.Any(x => x is NonPersistentObjectSpace) is false)
				{
					// The companion is linked back through PersistentObjectSpace, and the cast
					// requires the XPObjectSpace to also implement IElrivioObjectSpace.
					var npos = new ElrivioNonPersistentObjectSpace(elrivioObjectSpaceProvider.TypesInfo);
					npos.PersistentObjectSpace = (IElrivioObjectSpace)elrivioObjectSpaceProvider;
					elrivioObjectSpaceProvider.AdditionalObjectSpaces.Add(npos);
					// The added space is disposed together with the owning object space.
					elrivioObjectSpaceProvider.AutoDisposeAdditionalObjectSpaces = true;
				}
			}
		}
	}
}
