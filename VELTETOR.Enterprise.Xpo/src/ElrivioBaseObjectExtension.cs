using System;
using System.Linq;
using DevExpress.Xpo;
using System.Data;
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using VELTETOR.Enterprise.Xpo.Localization;
using System.Text;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Extension methods for object instances of type derived from ElrivioBaseObject class.
    /// </summary>
    public static class ElrivioBaseObjectExtension
    {
        /// <summary>
        /// Updates an association between two persistent objects, represented by a navigation property, based 
        /// on an object's identifier value. The concrete type of the object to retrieve is taken from the 
        /// 'ElrivioMemberInfo.MemberTypeInfo' of the metadata of the specified navigation property.
        /// </summary>
        /// <typeparam name="T">A type of ElrivioBaseObject.</typeparam>
        /// <param name="persistentObject">A persistent object to be updated.</param>
        /// <param name="propertyName">A name of the persistent object's navigation property.</param>
        /// <param name="identifier">An identifier of the associated object to retrieve. 
        /// If a null value is specified, the navigation property is cleared.
        /// If no object is retrieved, an exception of the System.InvalidOperationException type is raised.</param>
        /// <exception cref="ElrivioArgumentNullException">The 'persistentObject' parameter was not specified.</exception>
        /// <exception cref="ArgumentNullException">The 'propertyName' parameter was not specified.</exception>
        /// <exception cref="InvalidOperationException">No object was retrieved from the database.</exception>
        /// <exception cref="ElrivioObjectValidationException">Validation rules are failed.</exception>
        public static void UpdateAssociationByNavigationProperty<T>(this T persistentObject, string propertyName, int? identifier)
            where T : ElrivioBaseObject
        {
            ElrivioArgumentException.ThrowIfNull(persistentObject, nameof(persistentObject));
            // While the object is being loaded from the database, the association is left
            // untouched, so loading never triggers a lookup or a setter.
            if (persistentObject.IsLoading)
                return;

            ElrivioMemberInfo memberInfo = GuardMember(persistentObject, propertyName);

            object obj = null;
            // A null identifier clears the navigation property, because obj stays null.
            if (identifier.HasValue)
            {
                // The target type comes from the member metadata, not from T, so the identifier
                // must belong to the referenced class.
                obj = persistentObject.ElrivioSession.GetObjectByIdentifier(memberInfo.MemberTypeInfo.Type, identifier.Value);
                if (obj == null)
                    throw new InvalidOperationException($"The record of the given type {memberInfo.MemberTypeInfo.Type.ToString()} " +
                        $"and key {identifier.ToString()} was not found.");
            }

            memberInfo.SetValue(persistentObject, obj);
        }

        /// <summary>
        /// Updates an association between two persistent objects, represented by a navigation property, based 
        /// on an object's identifier value. The concrete type of the object to retrieve is taken from the 
        /// 'ElrivioMemberInfo.MemberTypeInfo' of the metadata of the specified navigation property.
        /// </summary>
        /// <typeparam name="T">A type of ElrivioBaseObject.</typeparam>
        /// <param name="persistentObject">A persistent object to be updated.</param>
        /// <param name="propertyName">A name of the persistent object's navigation property.</param>
        /// <param name="identifier">An identifier of the associated object to retrieve. 
        /// If a null value is specified, the navigation property is cleared.
        /// If no object is retrieved, an exception of the System.InvalidOperationException type is raised.</param>
        /// <exception cref="ElrivioArgumentNullException">The 'persistentObject' parameter was not specified.</exception>
        /// <exception cref="ArgumentNullException">The 'propertyName' parameter was not specified.</exception>
        /// <exception cref="InvalidOperationException">No object was retrieved from the database.</exception>
        /// <exception cref="ElrivioObjectValidationException">Validation rules are failed.</exception>
        public static void UpdateAssociationByNavigationProperty<T>(this T persistentObject, string propertyName, Guid? identifier)
            where T : ElrivioBaseObject
        {
            ElrivioArgumentException.ThrowIfNull(persistentObject, nameof(persistentObject));
            if (persistentObject.IsLoading)
                return;

            ElrivioMemberInfo memberInfo = GuardMember(persistentObject, propertyName);

            object obj = null;
            if (identifier.HasValue)
            {
                // Guid identifiers are looked up by key, while the int and long overloads go
                // through the identifier lookup.
                obj = persistentObject.ElrivioSession.GetObjectByKey(memberInfo.MemberTypeInfo.Type, identifier.Value);
                if (obj == null)
                    throw new InvalidOperationException($"The record of the given type {memberInfo.MemberTypeInfo.Type.ToString()} " +
                        $"and key {identifier.ToString()} was not found.");
            }

            memberInfo.SetValue(persistentObject, obj);
        }

        /// <summary>
        /// Updates an association between two persistent objects, represented by a navigation property, based 
        /// on an object's identifier value. The concrete type of the object to retrieve is taken from the 
        /// 'ElrivioMemberInfo.MemberTypeInfo' of the metadata of the specified navigation property.
        /// </summary>
        /// <typeparam name="T">A type of ElrivioBaseObject.</typeparam>
        /// <param name="persistentObject">A persistent object to be updated.</param>
        /// <param name="propertyName">A name of the persistent object's navigation property.</param>
        /// <param name="identifier">An identifier of the associated object to retrieve. 
        /// If a null value is specified, the navigation property is cleared.
        /// If no object is retrieved, an exception of the System.InvalidOperationException type is raised.</param>
        /// <exception cref="ElrivioArgumentNullException">The 'persistentObject' parameter was not specified.</exception>
        /// <exception cref="ArgumentNullException">The 'propertyName' parameter was not specified.</exception>
        /// <exception cref="InvalidOperationException">No object was retrieved from the database.</exception>
        /// <exception cref="ElrivioObjectValidationException">Validation rules are failed.</exception>
        public static void UpdateAssociationByNavigationProperty<T>(this T persistentObject, string propertyName, long? identifier)
            where T : ElrivioBaseObject
        {
            ElrivioArgumentException.ThrowIfNull(persistentObject, nameof(persistentObject));
            if (persistentObject.IsLoading)
                return;

            ElrivioMemberInfo memberInfo = GuardMember(persistentObject, propertyName);

            object obj = null;
            if (identifier.HasValue)
            {
                // Same lookup as the int overload; a missing record throws instead of silently
                // clearing the reference.
                obj = persistentObject.ElrivioSession.GetObjectByIdentifier(memberInfo.MemberTypeInfo.Type, identifier.Value);
                if (obj == null)
                    throw new InvalidOperationException($"The record of the given type {memberInfo.MemberTypeInfo.Type.ToString()} " +
                        $"and key {identifier.ToString()} was not found.");
            }

            memberInfo.SetValue(persistentObject, obj);
        }

        /// <summary>
        /// Shared guard for the association updates: the name must be non-blank, must exist on the
        /// type, and must point to another persistent type.
        /// </summary>
        private static ElrivioMemberInfo GuardMember<T>(T persistentObject, string propertyName)
            where T : ElrivioBaseObject
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentNullException(nameof(propertyName));

            ElrivioMemberInfo memberInfo = persistentObject.TypeInfo.FindMember(propertyName);
            if (memberInfo == null)
                throw new MissingMemberException(persistentObject.GetType().Name, propertyName);

            // A member without a member type info holds a simple value, not a reference, so it
            // cannot be set from an identifier.
            if (memberInfo.MemberTypeInfo == null)
                throw new InvalidOperationException($"Member {memberInfo.Owner.FullName}.{propertyName} does not " +
                    $"represent a reference to another persistent object.");

            return memberInfo;
        }

        /// <summary>
        /// Prints the persistent properties of an ElrivioBaseObject instance and their values as a plain text table 
        /// with two columns: the property name and its value.
        /// </summary>
        /// <param name="obj">A persistent object to be printed.</param>
        /// <exception cref="ArgumentNullException">The obj parameter was not specified.</exception>
        /// <returns>A string containing the printed table.</returns>
        public static string ToPlainTable(this ElrivioBaseObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj), "Argument 'obj' can not be NULL.");

            StringBuilder builder = new StringBuilder();
            // Print writes into this builder, so it has to be set before the table is printed.
            PrintDataExtensions.SetOutputStringBuilder(builder);

            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn(LocalizationResource.VELTETOR_ELRIVIO_XPBaseObjectExtension_ToPlainTable_Property));
            table.Columns.Add(new DataColumn(LocalizationResource.VELTETOR_ELRIVIO_XPBaseObjectExtension_ToPlainTable_ValueOrReference));

            // Properties are sorted by name so the output order is stable between calls.
            foreach (XPMemberInfo item in obj.ClassInfo.PersistentProperties.OfType<XPMemberInfo>().OrderBy((i) => i.Name).ToArray())
            {
                DataRow row = table.NewRow();
                row[0] = item.Name.ToFirstCharUpperCased();

                object value = item.GetValue(obj);
                // Null values print as the literal text NULL so they differ from empty strings.
                string result = "NULL";
                if (value != null)
                    result = value.ToString();

                row[1] = result;
                table.Rows.Add(row);
            }
            table.Print();

            return builder.ToString();
        }

        /// <summary>
        /// Returns the same object, or null if the object is null or marked for deletion.
        /// </summary>
        /// <typeparam name="T">The type of object to process.</typeparam>
        /// <param name="obj">An object.</param>
        public static T NotNullOrDeleted<T>(this T obj) where T : ElrivioBaseObject
        {
            // Returns null both for a null object and for one marked as deleted.
            if (obj.IsNullOrDeleted())
                return default(T);
            else
                return obj;
        }

        /// <summary>
        /// Extends ElrivioBaseObject with a method to fetch both old and updated value of a specified property.
        /// </summary>
        /// <param name="obj">An instance of ElrivioBaseObject.</param>
        /// <param name="currentValue">Current value of a property.</param>
        /// <param name="propertyName">Name of a property.</param>
        /// <typeparam name="T">Type of a property with which extended object is processed.</typeparam>
        /// <returns>Current and old value (tuple) of a specified property.</returns>
        public static (T oldValue, T currentValue) GetPropertyOldAndCurrentValue<T>(this ElrivioBaseObject obj, T currentValue, string propertyName)
        {
            // When the property has no recorded change, the old value is default(T), not the
            // current value.
            T oldValue = default(T);

            if (obj.Changes.IsPropertyChanged(propertyName, out IPropertyChange change))
            {
                // The cast throws if the recorded old value is not of type T.
                oldValue = (T)change.OldValue;
            }

            return (oldValue, currentValue);
        }

        /// <summary>
        /// Retrieve the underlying system type of an <see cref="ElrivioBaseObject"/> represented, in the EAP, as a <see cref="Enum"/> type, like <see cref="BinaryOperatorType"/>.
        /// <para/>
        /// A default value is returned if no appropriate value is defined within the provided <see cref="Enum"/> type.
        /// </summary>
        /// <typeparam name="T">Type of the underlying system enum type.</typeparam>
        /// <param name="obj">Instance of an <see cref="ElrivioBaseObject"/>.</param>
        /// <param name="defaultEnumValue">Enum value returned as default if some issues occur fetching the value.</param>
        /// <returns>Value of the underlying system enum type.</returns>
        /// <exception cref="InvalidOperationException">The type name cannot be converted and no default value was specified.</exception>
        public static T GetSystemTypeEnum<T>(this IElrivioObject obj, T? defaultEnumValue = null)
            where T : struct, Enum
        {
            // The type name must match an enum member name exactly as parsed; for example a type
            // named Equal maps to the Equal member.
            if (Enum.TryParse(obj.TypeInfo.Name, out T value))
            {
                return value;
            }
            else if (defaultEnumValue.HasValue)
            {
                return defaultEnumValue.Value;
            }
            else
            {
                throw new InvalidOperationException($"Cannot convert '{obj.TypeInfo.Name}' to enum of type '{typeof(T)}'.");
            }
        }
    }
}
