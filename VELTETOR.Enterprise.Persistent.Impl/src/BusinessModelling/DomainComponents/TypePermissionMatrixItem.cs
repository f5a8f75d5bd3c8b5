/*
 * A non-persistent row of a permission matrix for one secured type, holding nullable read, write,
 * create, delete and navigate states. GetPermissionMatrix builds the whole matrix for a role in
 * two steps. First it collects the role's existing type permissions keyed by system type: from the
 * in-memory collection for a new role, or through an XPView query over stored permission objects
 * otherwise. Then it walks the secured types, skips excluded and hidden ones, and emits either the
 * existing item or a blank one. The result follows the order of GetSecuredTypes, and permissions
 * for types outside that set are left out.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.Security;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    [DomainComponent]
    [TypeId("91404368-d9c9-4eb3-bfb1-ef4a8e625f22")]
    [ImageName("BO_Security_Permission_Type")]
    [RemoveXafView(RemoveViewType.Delete)]
    public class TypePermissionMatrixItem : BaseNonPersistentClass
    {
        private ElrivioPermissionState? readState;
        private ElrivioPermissionState? writeState;
        private ElrivioPermissionState? createState;
        private ElrivioPermissionState? deleteState;
        private ElrivioPermissionState? navigateState;


        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string TypeFullName => (TargetType)?.FullName;
        [TypeConverter(typeof(SecurityTargetTypeConverter))]
        [Size(2000)]
        public Type TargetType { get; }


        [DisplayName("Read")]
        public ElrivioPermissionState? ReadState
        {
            get => readState;
            set => SetPropertyValue(nameof(ReadState), ref readState, value);
        }

        [DisplayName("Write")]
        public ElrivioPermissionState? WriteState
        {
            get => writeState;
            set => SetPropertyValue(nameof(WriteState), ref writeState, value);
        }


        [DisplayName("Create")]
        public ElrivioPermissionState? CreateState
        {
            get => createState;
            set => SetPropertyValue(nameof(CreateState), ref createState, value);
        }


        [DisplayName("Delete")]
        public ElrivioPermissionState? DeleteState
        {
            get => deleteState;
            set => SetPropertyValue(nameof(DeleteState), ref deleteState, value);
        }

        [DisplayName("Navigate")]
        public ElrivioPermissionState? NavigateState
        {
            get => navigateState;
            set => SetPropertyValue(nameof(NavigateState), ref navigateState, value);
        }

        /// <summary>
        /// This constructor leaves TargetType null. Because TargetType has only a getter, only the
        /// private constructor can set it.
        /// </summary>
        public TypePermissionMatrixItem(Session alternativeSession) : base(alternativeSession)
        {

        }

        private TypePermissionMatrixItem(Session alternativeSession, Type targetType) : base(alternativeSession)
        {
            TargetType = targetType;
        }

        public static List<TypePermissionMatrixItem> GetPermissionMatrix(PermissionPolicyRole role)
        {
            List<TypePermissionMatrixItem> result = new List<TypePermissionMatrixItem>();
            Dictionary<Type, TypePermissionMatrixItem> existingPermissions = new Dictionary<Type, TypePermissionMatrixItem>();

            // A new role has not been saved yet, so a database query would miss its permissions.
            // They are read from the collection instead.
            if (role.IsNewObject)
            {
                foreach (PermissionPolicyTypePermissionsObject item in role.TypePermissions)
                {
                    // Entries whose target type is null or not valid are skipped.
                    if (item.TargetType?.IsValid == true)
                    {
                        TypePermissionMatrixItem newItem = new TypePermissionMatrixItem(role.Session, item.TargetType.SystemType)
                        {
                            Guid = item.Guid,
                            ReadState = item.ReadState,
                            WriteState = item.WriteState,
                            CreateState = item.CreateState,
                            DeleteState = item.DeleteState,
                            NavigateState = item.NavigateState,
                        };
                        // Writing through the indexer means a later permission for the same type
                        // overwrites an earlier one. For example, two permission objects for one
                        // type leave only the second.
                        existingPermissions[newItem.TargetType] = newItem;
                    }
                }
            }
            else
            {
                // The view fetches only the listed columns instead of loading full permission
                // objects. The aliases given here are the keys used to read each row below. The
                // criteria limit the rows to this role's Id and to a non-null TargetType.
                using (XPView view = new XPView(role.Session, typeof(PermissionPolicyTypePermissionsObject)))
                {
                    view.AddProperty("TargetType", nameof(PermissionPolicyTypePermissionsObject.TargetType), false);
                    view.AddProperty("Id", nameof(PermissionPolicyTypePermissionsObject.Guid), false);
                    view.AddProperty("ReadState", nameof(PermissionPolicyTypePermissionsObject.ReadState), false);
                    view.AddProperty("WriteState", nameof(PermissionPolicyTypePermissionsObject.WriteState), false);
                    view.AddProperty("CreateState", nameof(PermissionPolicyTypePermissionsObject.CreateState), false);
                    view.AddProperty("DeleteState", nameof(PermissionPolicyTypePermissionsObject.DeleteState), false);
                    view.AddProperty("NavigateState", nameof(PermissionPolicyTypePermissionsObject.NavigateState), false);

                    view.Criteria = CriteriaOperator.Parse($"{nameof(PermissionPolicyTypePermissionsObject.Role)}.Id = ? AND {nameof(PermissionPolicyTypePermissionsObject.TargetType)} IS NOT NULL", role.Id);
                    foreach (ViewRecord row in view)
                    {
                        // The TargetType column is used only when it holds a valid
                        // BusinessModelType. Any other row is skipped.
                        if (row["TargetType"] is BusinessModelType bmType && bmType.IsValid == true)
                        {
                            TypePermissionMatrixItem newItem = new TypePermissionMatrixItem(role.Session, bmType.SystemType)
                            {
                                Guid = (Guid)row["Id"],
                                ReadState = row["ReadState"] as ElrivioPermissionState?,
                                WriteState = row["WriteState"] as ElrivioPermissionState?,
                                CreateState = row["CreateState"] as ElrivioPermissionState?,
                                DeleteState = row["DeleteState"] as ElrivioPermissionState?,
                                NavigateState = row["NavigateState"] as ElrivioPermissionState?,
                            };
                            existingPermissions[newItem.TargetType] = newItem;
                        }
                    }
                }
            }

            // Add available types without permission already defined
            var elrivioUnitOfWorkFactory = (ElrivioUnitOfWorkFactoryImpl)role.ElrivioUnitOfWork.UnitOfWorkFactory;
            // Exclusion and hiding are checked against the security object of the role's
            // unit-of-work factory, which the line above casts to ElrivioUnitOfWorkFactoryImpl.
            foreach (Type type in SecurityStrategy.GetSecuredTypes())
            {
                if (!elrivioUnitOfWorkFactory.Security.IsExcludedTypeFromSecuritySystem(type) && !elrivioUnitOfWorkFactory.Security.IsHiddenType(type))
                {
                    // An existing item keeps its Guid and states. A type without one gets a new
                    // item with all five states null.
                    if (existingPermissions.TryGetValue(type, out var exitsingItem))
                    {
                        result.Add(exitsingItem);
                    }
                    else
                    {
                        result.Add(new TypePermissionMatrixItem(role.Session, type));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when TargetType is null.
        /// </summary>
        public override string ToString()
        {
            return TypeFullName;
        }
    }
}
