/*
 * Persistent link record that pairs one Person with one PersonGroup and is mapped to its own
 * table. A new instance gets a Guid from ElrivioObjectMetadata.SessionIdentificator, and that
 * Guid, as text, becomes IdOriginal. Each save refills a blank IdOriginal and stamps the insert
 * and update times. The nullable RefId properties let callers set either end by integer key,
 * looked up through the session. RegisterEntity declares the same members to a ModelBuilder
 * through the same name constants and association names as the attributes, so changes to one side
 * must be repeated on the other.
 */
using System;
using System.ComponentModel;

using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
[DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
[OptimisticLocking(false)][DeferredDeletion(false)]

    public sealed class PersonToPersonGroupLink : ElrivioBaseObject, IInt32ManyToManyLink
    {
                /// <summary>
                /// Backing field stored as column "DateInsert" through GeneralDateTimeConverter;
                /// the property has no setter, so OnSavingInternal is the only place that writes
                /// it.
                /// </summary>
                [PersistentAttribute("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateInsert = default;
        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// Stored as "DateUpdate"; OnSavingInternal overwrites it on every save, including the
        /// first.
        /// </summary>
        [PersistentAttribute("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateUpdate = default;
        public const string DateUpdatePropertyName = "DateUpdate";
        /// <summary>
        /// Filled in AfterConstructionInternal; the Guid property carries a unique index, so two
        /// links cannot share a value.
        /// </summary>
        private System.Guid guid = default;
        public const string GuidPropertyName = "Guid";
        /// <summary>
        /// The Id property is marked Key(true) here and in RegisterEntity.
        /// </summary>
        private int id = default;
        public const string IdPropertyName = "Id";
        /// <summary>
        /// Starts empty; OnSavingInternal replaces an empty or whitespace value with the Guid text
        /// before storing.
        /// </summary>
        private string idOriginal = string.Empty;
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        private Person person = default;
        public const string PersonPropertyName = "Person";
        private PersonGroup personGroup = default;
        public const string PersonGroupPropertyName = "PersonGroup";

        #region Constructors

        public PersonToPersonGroupLink(Session session) : base(session) { }

        /// <summary>
        /// Read-only alias over dateInsert, hidden from detail, list and lookup views and excluded
        /// from cloning.
        /// </summary>
        [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G"), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false), PersistentAlias("dateInsert"), NonCloneable, ReadOnlyPersistentProperty]
public DateTime DateInsert
        {
            get
            {
                return dateInsert;
            }
        }        [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G"), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false), PersistentAlias("dateUpdate"), NonCloneable, ReadOnlyPersistentProperty, IgnoreSystemObjectValidation, LockingDisabled]
public DateTime DateUpdate
        {
            get
            {
                return dateUpdate;
            }
        }        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false), NonCloneable, Indexed(Unique = true)]
public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue(GuidPropertyName, ref guid, value);
            }
        }        [ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", ""), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false), Key(true)]
public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // Assigned straight to the field; unlike the other setters, this does not go
                // through SetPropertyValue.
                id = value;
            }
        }        [ModelDefault("AllowEdit", "False"), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false), Indexed(Unique = true), Size(IdOriginalPropertySize), NonCloneable, LocalizableData(false)]
public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            set
            {
                // TrimToEmptyString normalises the value before it is stored, so surrounding
                // whitespace is dropped; an input of "  " becomes an empty string, which the next
                // save replaces with the Guid text.
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
            }
        }        [Association("PersonToPersonGroupLinks-Person"), ImmediatePostData, RuleRequiredField("VR_PersonToPersonGroupLink_Person_RequiredField", DefaultContexts.Save, Name = "RequiredField - aggregated composite")]
public Person Person
        {
            get
            {
                return person;
            }
            set
            {
                SetPropertyValue(PersonPropertyName, ref person, value);
            }
        }        [Browsable(false), PersistentAlias("Person.Id"), NonCloneable, RefId]
public int? PersonRefId
        {
            get
            {
                // Reads the key from the referenced Person; yields null when no Person is set.
                return Person?.Id;
            }
            set
            {
                // While the object is loading, assignments are ignored, so the link keeps the
                // Person reference instead of running a key lookup.
                if (IsLoading)
                {
                    return;
                }

                // Null clears the reference; the RuleRequiredField on Person then blocks the save.
                if (value == null)
                {
                    Person = null;
                }
                else
                {
                    // The key is resolved through the session cast to IElrivioDataAccessor. If no
                    // record matches, for example setting 42 when no Person 42 exists, an
                    // InvalidOperationException naming the type and key is thrown and Person keeps
                    // its previous value.
                    Person = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Person>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(Person)}' with the key '{value}' was not found!");
                }
            }
        }        [Association("PersonToPersonGroupLinks-PersonGroup"), ImmediatePostData, RuleRequiredField("VR_PersonToPersonGroupLink_PersonGroup_RequiredField", DefaultContexts.Save, Name = "RequiredField - aggregated composite")]
public PersonGroup PersonGroup
        {
            get
            {
                return personGroup;
            }
            set
            {
                SetPropertyValue(PersonGroupPropertyName, ref personGroup, value);
            }
        }        [Browsable(false), PersistentAlias("PersonGroup.Id"), NonCloneable, RefId]
public int? PersonGroupRefId
        {
            get
            {
                return PersonGroup?.Id;
            }
            set
            {
                // Same loading guard as PersonRefId: values arriving during load are skipped.
                if (IsLoading)
                {
                    return;
                }

                if (value == null)
                {
                    PersonGroup = null;
                }
                else
                {
                    // Same lookup as PersonRefId but for PersonGroup; an unknown key throws and
                    // leaves the current group in place.
                    PersonGroup = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PersonGroup>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(PersonGroup)}' with the key '{value}' was not found!");
                }
            }
        }
        /// <summary>
        /// Runs when a new object is created. Guid must be set before IdOriginal because IdOriginal
        /// is built from it.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
        }

        #endregion
        #region Events

        /// <summary>
        /// OnLoading, OnLoaded and OnChangedInternal only call the base class and add no behaviour
        /// of their own.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }


        /// <summary>
        /// The base hook runs first. Then a blank IdOriginal is refilled, and both timestamps are
        /// taken from one DateTimeProvider.Now reading, so on a first save DateInsert and
        /// DateUpdate hold the same value.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();


            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            var now = DateTimeProvider.Now;

            // DateInsert is written only while the object has not yet been saved, so later saves
            // leave it unchanged.
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }

            // Written through SetPropertyValue because the DateUpdate property has no setter.
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        }

        /// <summary>
        /// The saved and deleting/deleted hooks only delegate to the base class.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #endregion
                /// <summary>
                /// Adds no calculations of its own; the base class handles every property.
                /// </summary>
                public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }
                /// <summary>
                /// Registers the entity in its own table with a fixed TypeId. It repeats the class
                /// attributes OptimisticLocking(false) and DeferredDeletion(false) and turns on
                /// auditing and notification for the entity.
                /// </summary>
                public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<PersonToPersonGroupLink>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("7fc0ce41-0897-447c-9fb4-cea06c74a458"));

            // Factory that the model uses to create instances within a given session.
            entity.Constructor(x => new PersonToPersonGroupLink(x.Session));
            // The date members are registered as persistent aliases with a getter only, matching
            // their read-only properties, and are excluded from auditing and notification.
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
.NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
.NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Guid changes are audited but raise no notification.
            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
.NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // Id is the key and is neither audited nor notified.
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
.Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // The size comes from IdOriginalPropertySize, the same constant as the Size
            // attribute on the property.
            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
.Size(IdOriginalPropertySize)
.NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // The association name must match the one in the Person property's Association
            // attribute; changes are both audited and notified.
            entity.Property<Person>(PersonPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Association("PersonToPersonGroupLinks-Person", AssociationType.Association)
                .Getter(x => x.Person)
                .Setter((obj, value) => obj.Person = value)
.IsAuditable(true)
                .IsNotifiable(true);
            // Same pattern as Person; the name must match the PersonGroup property's Association
            // attribute.
            entity.Property<PersonGroup>(PersonGroupPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Association("PersonToPersonGroupLinks-PersonGroup", AssociationType.Association)
                .Getter(x => x.PersonGroup)
                .Setter((obj, value) => obj.PersonGroup = value)
.IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
