/*
 * Records the history of single property values as persistent change objects.
 * RegisterStoredPropertyChange hooks a one-shot handler onto the root session's
 * BeforeCommitTransaction event. That handler reads the property at commit time and creates a
 * change object whose class is looked up from the property's type.
 * GetStoredPropertyChangeCollection queries those records for one owner and property. The type
 * lookup depends on STORED_PROPERTY_TYPES, so AddStoredPropertyType must be called for each
 * property type before a change of that type is committed.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Type = System.Type;

namespace VELTETOR.Enterprise.BusinessModelling.SystemInformation
{
	public static class StoredPropertyChangeManager
	{
		/// <summary>
		/// Maps a change-record class (key) to the property value type it stores (value); lookups
		/// go from value to key, and the map is static, shared by every caller.
		/// </summary>
		private static Dictionary<Type, Type> STORED_PROPERTY_TYPES = new Dictionary<Type, Type>();
		/// <summary>
		/// Filters on property name, owner Guid and owner CLR type, combined with And; the three
		/// member-name parameters let a change class whose properties are named differently use the
		/// same filter.
		/// </summary>
		public static XPCollection<T> GetStoredPropertyChangeCollection<T>(IXpoPersistentObject propertyOwner, string propertyName, string propertyPropertyName = nameof(IStoredPropertyChange.PropertyName), string changedObjectIdPropertyName = nameof(IStoredPropertyChange.ChangedObjectId), string changedObjectTypePropertyName = nameof(IStoredPropertyChange.ChangedObjectType)) where T : ElrivioBaseObject, IStoredPropertyChange
		{
			if (!(propertyOwner is IGuidIdentifiedObject))
			{
				throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_StoredPropertyChangeExtension_GetStoredPropertyChangeCollection_MissingInterface, typeof(IGuidIdentifiedObject).FullName));
			}

			XPCollection<T> collection = new XPCollection<T>(propertyOwner.Session);
			collection.Criteria = new GroupOperator(
				GroupOperatorType.And,
				new BinaryOperator(propertyPropertyName, propertyName),
				new BinaryOperator(changedObjectIdPropertyName, ((IGuidIdentifiedObject)propertyOwner).Guid),
				new BinaryOperator(changedObjectTypePropertyName, propertyOwner.GetType())
			  );

			// AllowNone turns off adding and removing items through data binding, so the
			// collection serves as a view of the recorded history.
			collection.BindingBehavior = CollectionBindingBehavior.AllowNone;
			return collection;
		}

		public static void RegisterStoredPropertyChange(IXpoPersistentObject propertyOwner, string propertyName)
		{
			RegisterStoredPropertyChange(propertyOwner, propertyName, null);
		}

		public static void RegisterStoredPropertyChange(IXpoPersistentObject propertyOwner, string propertyName, string collectionName)
		{
			if (propertyOwner == null)
			{
				throw new ArgumentNullException(nameof(propertyOwner), LocalizationResource.VELTETOR_ELRIVIO_StoredPropertyChangeExtension_RegisterStoredPropertyChange_PropertyOwnerNullException);
			}

			if (string.IsNullOrWhiteSpace(propertyName))
			{
				throw new ArgumentNullException(nameof(propertyName), LocalizationResource.VELTETOR_ELRIVIO_StoredPropertyChangeExtension_RegisterStoredPropertyChange_PropertyNameNullException);
			}

			IElrivioSession session = propertyOwner.ElrivioSession;
			// The handler is attached to the session from GetRootSession, not to the owner's own
			// session, so the record is created when that session commits.
			IElrivioSession rootSession = session.GetRootSession();
			XPMemberInfo property = propertyOwner.ClassInfo.FindMember(propertyName);
			if (property == null)
			{
				throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_StoredPropertyChangeExtension_RegisterStoredPropertyChange_PropertyNullException, propertyOwner, propertyOwner.GetType().Name, propertyName));
			}

			// Declared before it is assigned so the lambda can refer to itself and unsubscribe
			// after its first run; each registration therefore yields one change record, on the
			// next commit only.
			SessionManipulationEventHandler beforeCommitTransactionHandler = null;
			beforeCommitTransactionHandler = (object sender, SessionManipulationEventArgs args) =>
			{
				// The value is read when the commit starts, not at registration, so edits made
				// between registration and commit are what gets recorded.
				object value = property.GetValue(propertyOwner);
				Type storedPropertyType = GetStoredPropertyChangeType(property.MemberType);
				// The record is created in the session that raised the event (sender), using the
				// class found for the property's type.
				IStoredPropertyChange change = (IStoredPropertyChange)session.GetClassInfo(storedPropertyType).CreateNewObject((Session)sender);
				change.PropertyName = property.Name;
				change.DateChanged = DateTime.Now;
				change.ChangedObjectId = ((IGuidIdentifiedObject)propertyOwner).Guid;
				change.ChangedObjectType = propertyOwner.GetType();
				change.ChangedBy = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(((Session)sender).ToElrivioSession(), false);
				change.SetChangedValue(value);

				rootSession.Session.BeforeCommitTransaction -= beforeCommitTransactionHandler;
			};
			rootSession.Session.BeforeCommitTransaction += beforeCommitTransactionHandler;
		}

		public static void AddStoredPropertyType<T>(Type primitiveType) where T : ElrivioBaseObject, IXpoPersistentObject
		{
			STORED_PROPERTY_TYPES[typeof(T)] = primitiveType;
		}

		private static Type GetStoredPropertyChangeType(Type propertyType)
		{
			// Nullable property types map to the same record class as their underlying type; for
			// example, a property of type int? is looked up as int.
			Type nullableUnderlyingType = Nullable.GetUnderlyingType(propertyType);
			if (nullableUnderlyingType != null)
			{
				propertyType = nullableUnderlyingType;
			}

			Type foundKey = null;
			// Keys are searched by value, so if two record classes register the same value type,
			// GetFirstKeyByValue decides which one is used; an unregistered type throws with a
			// message naming AddStoredPropertyType.
			if (STORED_PROPERTY_TYPES.ContainsValue(propertyType))
			{
				foundKey = STORED_PROPERTY_TYPES.GetFirstKeyByValue(propertyType);
			}
			else
			{
				throw new InvalidOperationException($"Type '{propertyType}' doesn't have StoredProperty type registered! Please call {nameof(AddStoredPropertyType)}<STORED_PROPERTY_TYPE>({propertyType.Name}) method!");
			}

			return foundKey;
		}
	}
}
