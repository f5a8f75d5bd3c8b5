/*
 * Answers permission checks for a DevExpress XAF complex security strategy from a per-logon cache
 * of the user's roles and permissions. Logon resets state, runs the base logon and permission
 * load, and then, for a PermissionPolicyUser, builds the cache with PrefetchSecuritySystem and
 * sets the admin flag from the account type. IsGranted sends navigation requests to the cache,
 * grants every object-type request for admins and excluded types, denies hidden types, and passes
 * everything else to the base class. The hidden and excluded type sets are handed to the cache
 * during Logon, so they should be filled before logon. PrefetchRolePermissions reads every
 * permission row for the roles in one select, builds the per-role navigation and type permissions,
 * and then links object and member permissions to their type permission by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication {
    // BusinessModelling below is the Enterprise model, not Persistent.Impl.BusinessModelling.
    using BusinessModelling = VELTETOR.Enterprise.BusinessModelling;

    public class ElrivioSecurityStrategy : SecurityStrategyComplex, BusinessModelling.Security.ICurrentUserProvider {
        /// <summary>
        /// Becomes true the first time either HideTypeInApplication overload runs; nothing in this
        /// class sets it back to false.
        /// </summary>
        bool HasHiddenTypes {
            get; set;
        }

        /// <summary>
        /// Set from the account type at Logon and cleared by Logoff; while it is true, IsGranted
        /// grants every object-type request without consulting the cache or the base class.
        /// </summary>
        bool IsSysAdmin {
            get; set;
        }

        /// <summary>
        /// IsGranted checks admin status and exclusion before this set, so a type that is both
        /// hidden and excluded, or any type requested by an admin, is still granted.
        /// </summary>
        private HashSet<Type> HiddenTypesInApplication {
            get;
        } = new HashSet<Type>();

        /// <summary>
        /// Object-type requests for these types return true before the hidden-type check and before
        /// any cache or base lookup.
        /// </summary>
        private HashSet<Type> ExcludedTypesFromSecurity {
            get;
        } = new HashSet<Type>();

        public Func<Xpo.IElrivioObjectSpace, (BusinessModelling.PermissionPolicyUser user, bool isAdmin)> CustomAutologon {
            get; set;
        }

        /// <summary>
        /// Built only when Logon receives a PermissionPolicyUser, and null otherwise and after
        /// Logoff; the navigation branches of IsGranted dereference it directly, so they need such
        /// a logon first.
        /// </summary>
        private ElrivioSecurityCache Cache {
            get; set;
        }

        /// <summary>
        /// Used only by Create; unlike the public constructor it leaves RoleType and UserType unset
        /// and does not register with a unit-of-work factory.
        /// </summary>
        private ElrivioSecurityStrategy(ITypesInfo typesInfo) : base(typesInfo) {
        }

        /// <summary>
        /// Copies the role and user types from the factory, and when the factory is the concrete
        /// ElrivioUnitOfWorkFactoryImpl, registers this instance as that factory's strategy.
        /// </summary>
        public ElrivioSecurityStrategy(Xpo.IUnitOfWorkFactory uowFactory) : base(uowFactory.TypesInfo) {
            RoleType = uowFactory.RoleType;
            UserType = uowFactory.UserType;
            if(uowFactory is ElrivioUnitOfWorkFactoryImpl impl) {
                impl.ChangeSecurityStrategy(this);
            }
        }

        /// <summary>
        /// Drops the cache before the base logoff and clears the admin flag after it, so no
        /// permission data from the previous user outlives the session.
        /// </summary>
        public override void Logoff() {
            Cache = null;
            base.Logoff();
            IsSysAdmin = false;
        }

        public override void Logon(object user) {
            // State is reset before the base logon, so if base.Logon throws, no cache or admin
            // flag from a previous user remains.
            Cache = null;
            IsSysAdmin = false;
            base.Logon(user);
            // Called explicitly on the base class because this class overrides
            // ReloadPermissionsCore with an empty body.
            base.ReloadPermissionsCore();
            // For a PermissionPolicyUser, the cache and the admin flag both come from the same
            // user object; the admin check compares the account type with SystemAccount.
            if(User is BusinessModelling.PermissionPolicyUser elrivioUser) {
                Cache = PrefetchSecuritySystem(elrivioUser, HiddenTypesInApplication, ExcludedTypesFromSecurity);
                IsSysAdmin = elrivioUser.AccountType == BusinessModelling.SecurityAccountType.SystemAccount;
                return;
            }
            // Any other user type gets no cache, and admin status comes from the
            // HasCurrentUserSystemAccount extension instead.
            IsSysAdmin = this.HasCurrentUserSystemAccount();
        }

        /// <summary>
        /// Left empty so that reloads started by the base class do nothing; permissions are loaded
        /// once, at Logon, into the cache.
        /// </summary>
        protected override void ReloadPermissionsCore() {
        }

        /// <summary>
        /// Returns null when no user is logged on or when the user type does not implement
        /// IElrivioSecurityUser.
        /// </summary>
        public BusinessModelling.Security.IElrivioSecurityUser GetCurrentUserFromSecurity() {
            return User as BusinessModelling.Security.IElrivioSecurityUser;
        }

        /// <summary>
        /// Checks run in a fixed order: navigation requests, then admin or excluded types, then
        /// hidden types, then the special Navigate and model-difference cases, and finally the base
        /// class.
        /// </summary>
        public override bool IsGranted(IPermissionRequest permissionRequest) {
            // Navigation requests are answered by the cache even for admins, because this branch
            // comes before the admin check.
            if(permissionRequest is NavigationPermissionRequest navPermReq) {
                return Cache.CanNavigate(navPermReq);
            } if (permissionRequest is IObjectTypePermissionRequest objTypePermReqBase) {
                if(objTypePermReqBase != null) {
                    if(IsSysAdmin || ExcludedTypesFromSecurity.Contains(objTypePermReqBase.ObjectType)) {
                        return true;
                    }
                    if(HiddenTypesInApplication.Contains(objTypePermReqBase.ObjectType)) {
                        return false;
                    }
                    if(permissionRequest is PermissionRequest simplePermReq) {
                        // A plain PermissionRequest whose operation string is "Navigate" is also
                        // answered by the cache rather than by the base class.
                        if(simplePermReq.Operation == "Navigate") {
                            return Cache.CanNavigate(simplePermReq);
                        }
                        // Create and Write on ModelDifference and ModelDifferenceAspect are
                        // granted to every user who reaches this point; other operations on these
                        // types fall through to the base class.
                        if(simplePermReq.ObjectType == typeof(BusinessModelling.ModelDifference) || simplePermReq.ObjectType == typeof(BusinessModelling.ModelDifferenceAspect)) {
                            if(simplePermReq.Operation == "Create" || simplePermReq.Operation == "Write") {
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached by every request not decided above, including object-type requests that are
            // not plain PermissionRequest instances.
            return base.IsGranted(permissionRequest);
        }

        /// <summary>
        /// Adding the same type twice has no effect because the set ignores duplicates; the flag is
        /// set either way.
        /// </summary>
        public void HideTypeInApplication<T>() {
            HiddenTypesInApplication.Add(typeof(T));
            HasHiddenTypes = true;
        }

        public void HideTypeInApplication(Type type) {
            HiddenTypesInApplication.Add(type);
            HasHiddenTypes = true;
        }

        /// <summary>
        /// Matches exact types only; a subclass of a hidden type is not reported as hidden here.
        /// </summary>
        public bool IsHiddenType(Type type) {
            return HiddenTypesInApplication.Contains(type);
        }

        /// <summary>
        /// Excluded types are granted every object-type request in IsGranted, even if they are also
        /// hidden.
        /// </summary>
        public void ExcludeTypeFromSecuritySystem<T>() {
            ExcludedTypesFromSecurity.Add(typeof(T));
        }

        public void ExcludeTypeFromSecuritySystem(Type type) {
            ExcludedTypesFromSecurity.Add(type);
        }

        public bool IsExcludedTypeFromSecuritySystem(Type type) {
            return ExcludedTypesFromSecurity.Contains(type);
        }

        /// <summary>
        /// Builds the cache without needing a strategy instance; null type sets are replaced with
        /// empty ones so the cache always receives non-null sets.
        /// </summary>
        public static ElrivioSecurityCache PrefetchSecuritySystem(BusinessModelling.PermissionPolicyUser currentUser, HashSet<Type> hiddenTypesInApplication = null, HashSet<Type> excludedFromSecuritySystem = null) {
            if(hiddenTypesInApplication == null) {
                hiddenTypesInApplication = new HashSet<Type>();
            }
            if(excludedFromSecuritySystem == null) {
                excludedFromSecuritySystem = new HashSet<Type>();
            }
            bool isSysAdmin = currentUser.AccountType == BusinessModelling.SecurityAccountType.SystemAccount;
            // Selects the roles linked to this user through UserToRoleLinks, queried through the
            // user's own session.
            var rolesQuery = currentUser.ElrivioSession.Query<BusinessModelling.PermissionPolicyRole>().Where(x => x.UserToRoleLinks.Any(y => y.User.Id == currentUser.Id));
            // Projects each role into a detached dummy role keyed by Guid; ToDictionary throws if
            // two roles share a Guid.
            var roles = rolesQuery.Select(x => new BusinessModelling.Security.Dummy.DummyPermissionPolicyRole { Guid = x.Guid, Code = x.Code, Name = x.Name, PermissionPolicy = (SecurityPermissionPolicy)x.PermissionPolicy, PermittedActions = x.PermittedActions }).ToDictionary(x => x.Guid);
            // Skips the permission query when the user has no roles, so the role-Guid filter below
            // never runs with an empty list.
            if (roles.Count > 0) {
                PrefetchRolePermissions(currentUser.ElrivioSession, roles);
            }
            // A system account receives a synthetic allow-all administrative role with a new Guid;
            // it is added after the prefetch, so it carries no permission rows.
            if (isSysAdmin) {
                var dummyRole = new BusinessModelling.Security.Dummy.DummyPermissionPolicyRole() { Code = "_sysadmin_", Name = "_sysadmin_", IsAdministrative = true, Guid = Guid.NewGuid(), PermissionPolicy = SecurityPermissionPolicy.AllowAllByDefault };
                roles.Add(dummyRole.Guid, dummyRole);
            }
            currentUser.FlagCurrentUserInSecuritySystem(roles.Values);
            return new ElrivioSecurityCache(roles.Values, hiddenTypesInApplication, excludedFromSecuritySystem, isSysAdmin);
        }

        /// <summary>
        /// Fills the dummy roles in place from the permission table, so the caller's dictionary
        /// values gain their navigation and type permissions.
        /// </summary>
        private static void PrefetchRolePermissions(Xpo.IElrivioSession session, Dictionary<Guid, BusinessModelling.Security.Dummy.DummyPermissionPolicyRole> roles) {
            // Maps the persistent object-type Oid of each of the four permission classes to its
            // type record, so each row's ObjectType column can be resolved to one of them; a row
            // with any other ObjectType value makes the dictionary lookup below throw.
            var objectPermissionTypeIds = new[] {
                typeof(BusinessModelling.PermissionPolicyNavigationPermissionsObject),
                typeof(BusinessModelling.PermissionPolicyObjectPermissionsObject),
                typeof(BusinessModelling.PermissionPolicyMemberPermissionsObject),
                typeof(BusinessModelling.PermissionPolicyTypePermissionsObject)
            }.Select(x => session.GetClassInfo(x)).
            Select(x => session.Session.GetObjectType(x)).
            ToDictionary(x => x.Oid);
            var permissionClassInfo = session.GetClassInfo(typeof(BusinessModelling.PermissionObject));
            DevExpress.Xpo.DB.SelectedData data = null;
            // Outside in-memory databases, one raw SelectStatement reads plain column values, so
            // no permission objects are loaded into the session.
            if (session.UnitOfWorkFactory.DatabaseProvider != DatabaseProviderType.InMemory) {
                var stm = new DevExpress.Xpo.DB.SelectStatement(permissionClassInfo.Table, permissionClassInfo.TableName);
                var referencedRoleGuid = new DevExpress.Xpo.DB.QueryOperand("ReferencedRoleGuid", null, DevExpress.Xpo.DB.DBColumnType.Guid);
                // Rows with a non-null GCRecord are XPO's soft-deleted records and are left out.
                var gcRecordCriteria = new DevExpress.Data.Filtering.UnaryOperator(DevExpress.Data.Filtering.UnaryOperatorType.IsNull, new DevExpress.Xpo.DB.QueryOperand("GCRecord", null, DevExpress.Xpo.DB.DBColumnType.Int32));
                // One role uses an equality test; several roles use an IN list of their Guids.
                if (roles.Count == 1) {
                    stm.Condition = DevExpress.Data.Filtering.CriteriaOperator.And(new DevExpress.Data.Filtering.BinaryOperator(referencedRoleGuid, new DevExpress.Data.Filtering.OperandValue(roles.Keys.First()), DevExpress.Data.Filtering.BinaryOperatorType.Equal), gcRecordCriteria);
                } else {
                    stm.Condition = DevExpress.Data.Filtering.CriteriaOperator.And(new DevExpress.Data.Filtering.InOperator(referencedRoleGuid, roles.Keys.Select(x => new DevExpress.Data.Filtering.OperandValue(x))), gcRecordCriteria);
                }
                // The order in which operands are added fixes the Values indices read later: 0
                // role Guid, 1 ItemPath, 2 TargetType, 3 TypePermissionObject, 4 Criteria, 5
                // Members, 6 to 10 write, read, create, navigate and delete states, 11 ObjectType,
                // 12 Guid, 13 Id.
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("ReferencedRoleGuid", null, DevExpress.Xpo.DB.DBColumnType.Guid));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("ItemPath", null, DevExpress.Xpo.DB.DBColumnType.String));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("TargetType", null, DevExpress.Xpo.DB.DBColumnType.Int32));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("TypePermissionObject", null, DevExpress.Xpo.DB.DBColumnType.Int32));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("Criteria", null, DevExpress.Xpo.DB.DBColumnType.String));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("Members", null, DevExpress.Xpo.DB.DBColumnType.String));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("WriteState", null, DevExpress.Xpo.DB.DBColumnType.Byte));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("ReadState", null, DevExpress.Xpo.DB.DBColumnType.Byte));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("CreateState", null, DevExpress.Xpo.DB.DBColumnType.Byte));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("NavigateState", null, DevExpress.Xpo.DB.DBColumnType.Byte));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("DeleteState", null, DevExpress.Xpo.DB.DBColumnType.Byte));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("ObjectType", null, DevExpress.Xpo.DB.DBColumnType.Int32));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("Guid", null, DevExpress.Xpo.DB.DBColumnType.Guid));
                stm.Operands.Add(new DevExpress.Xpo.DB.QueryOperand("Id", null, DevExpress.Xpo.DB.DBColumnType.Int32));
                data = session.UnitOfWorkFactory.GetDataLayer().SelectData(stm);
            } else {
                var rows = new List<DevExpress.Xpo.DB.SelectStatementResultRow>(10);
                // A null ReferencedRoleGuid is compared as Guid.Empty, so it matches only if a
                // role key is Guid.Empty.
                var permissionObjects = session.Query<BusinessModelling.PermissionObject>().Where(x => roles.Keys.Contains(x.ReferencedRoleGuid ?? Guid.Empty));
                foreach (BusinessModelling.PermissionObject perm in permissionObjects) {
                    object[] columnValues = {
                        perm.ReferencedRoleGuid,
                        perm.GetItemPath(),
                        perm.GetTargetType()?.Key,
                        perm.GetTypePermissionId(),
                        perm.GetCriteria(),
                        perm.GetMembers(),
                        perm.GetWriteState(),
                        perm.GetReadState(),
                        perm.GetCreateState(),
                        perm.GetNavigateState(),
                        perm.GetDeleteState(),
                        session.Session.GetObjectType(perm).Oid,
                        perm.Guid,
                        perm.Id
                    };
                    rows.Add(new DevExpress.Xpo.DB.SelectStatementResultRow(columnValues));
                }
                // Wraps the rows as one result set, matching the shape SelectData returns for a
                // single statement.
                data = new DevExpress.Xpo.DB.SelectedData(new[] { new DevExpress.Xpo.DB.SelectStatementResult(rows) });
            }
            if (data != null) {
                // Rows are processed only when there is exactly one result set and it contains at
                // least one row.
                if (data.ResultSet?.Length == 1) {
                    var result = data.ResultSet[0];
                    if (result != null) {
                        if (result.Rows?.Length > 0) {
                            // Type permissions are indexed by Id because object and member
                            // permission rows can come before their type permission in the result.
                            var hashTypePermissions = new Dictionary<int, BusinessModelling.Security.Dummy.DummyPermissionPolicyTypePermissionObject>(200);
                            var objectPermissions = new List<BusinessModelling.Security.Dummy.DummyPermissionPolicyObjectPermissionsObject>(50);
                            var memberPermissions = new List<BusinessModelling.Security.Dummy.DummyPermissionPolicyMemberPermissionsObject>(50);
                            var navigationPermissionName = typeof(BusinessModelling.PermissionPolicyNavigationPermissionsObject).FullName;
                            var typePermissionName = typeof(BusinessModelling.PermissionPolicyTypePermissionsObject).FullName;
                            var objectPermissionName = typeof(BusinessModelling.PermissionPolicyObjectPermissionsObject).FullName;
                            var memberPermissionName = typeof(BusinessModelling.PermissionPolicyMemberPermissionsObject).FullName;
                            foreach (var item in result.Rows) {
                                object objTypeId = item.Values[11];
                                // Rows whose ObjectType column is not a boxed int are skipped.
                                if (objTypeId is int objTypeIdInt) {
                                    var objType = objectPermissionTypeIds[objTypeIdInt];
                                    if (objType != null) {
                                        var roleGuid = (Guid)item.Values[0];
                                        // The indexer expects every row's role Guid to be a key,
                                        // which the role filter on the query ensures.
                                        var role = roles[roleGuid];
                                        // Navigation permissions belong directly to the role and
                                        // need no second pass.
                                        if (objType.TypeName == navigationPermissionName) {
                                            var permission = new BusinessModelling.Security.Dummy.DummyPermissionPolicyNavigationPermissionObject {
                                                RoleGuid = roleGuid,
                                                ItemPath = item.Values[1] as string,
                                                NavigateState = ConvertToState(item.Values[9]),
                                                Role = role
                                            };
                                            role.NavigationPermissionsList.Add(permission);
                                        } else if (objType.TypeName == typePermissionName) {
                                            object objModelTypeId = item.Values[2];
                                            // TargetType holds a business-model type key that is
                                            // resolved through BusinessModelTypeRepository; a
                                            // non-int value leaves TargetType null.
                                            Xpo.BusinessModelType modelType = (objModelTypeId is int modelTypeIdInt) ? Xpo.XpoCache.BusinessModelTypeRepository.GetType(modelTypeIdInt) : null;
                                            var typePermission = new BusinessModelling.Security.Dummy.DummyPermissionPolicyTypePermissionObject {
                                                RoleGuid = roleGuid,
                                                TargetType = modelType,
                                                WriteState = ConvertToState(item.Values[6]),
                                                ReadState = ConvertToState(item.Values[7]),
                                                CreateState = ConvertToState(item.Values[8]),
                                                NavigateState = ConvertToState(item.Values[9]),
                                                DeleteState = ConvertToState(item.Values[10]),
                                                Id = Convert.ToInt32(item.Values[13]),
                                                Role = role
                                            };
                                            role.TypePermissionsList.Add(typePermission);
                                            // If two rows share an Id, the later row replaces the
                                            // earlier one in this index, though both stay in the
                                            // role's list.
                                            hashTypePermissions[typePermission.Id] = typePermission;
                                        } else if (objType.TypeName == objectPermissionName) {
                                            var permission = new BusinessModelling.Security.Dummy.DummyPermissionPolicyObjectPermissionsObject {
                                                TypePermissionId = (int)item.Values[3],
                                                Criteria = item.Values[4] as string,
                                                WriteState = ConvertToState(item.Values[6]),
                                                ReadState = ConvertToState(item.Values[7]),
                                                DeleteState = ConvertToState(item.Values[10]),
                                            };
                                            objectPermissions.Add(permission);
                                        } else if (objType.TypeName == memberPermissionName) {
                                            var permission = new BusinessModelling.Security.Dummy.DummyPermissionPolicyMemberPermissionsObject {
                                                TypePermissionId = (int)item.Values[3],
                                                Criteria = item.Values[4] as string,
                                                Members = item.Values[5] as string,
                                                WriteState = ConvertToState(item.Values[6]),
                                                ReadState = ConvertToState(item.Values[7]),
                                                Guid = (Guid)item.Values[12]
                                            };
                                            memberPermissions.Add(permission);
                                        }
                                    }
                                }
                            }
                            // Second pass: an object permission with TypePermissionId 7 is
                            // attached to the type permission whose Id is 7, wherever that row
                            // appeared; one with no matching type permission is dropped.
                            if (objectPermissions.Count > 0) {
                                foreach (var permission in objectPermissions) {
                                    if (hashTypePermissions.TryGetValue(permission.TypePermissionId, out var typePermission)) {
                                        permission.TypePermissionObject = typePermission;
                                        typePermission.ObjectPermissionsList.Add(permission);
                                    }
                                }
                            }
                            // The same linking is done for member permissions; those that do not
                            // match are not attached to any role.
                            if (memberPermissions.Count > 0) {
                                foreach (var permission in memberPermissions) {
                                    if (hashTypePermissions.TryGetValue(permission.TypePermissionId, out var typePermission)) {
                                        permission.TypePermissionObject = typePermission;
                                        typePermission.MemberPermissionsList.Add(permission);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null column stays null, leaving the state unset; any other value is converted to Int32
        /// and cast, so a byte 1 becomes (SecurityPermissionState)1.
        /// </summary>
        private static SecurityPermissionState? ConvertToState(object obj) {
            return obj != null ? (SecurityPermissionState?)Convert.ToInt32(obj) : null;
        }

        /// <summary>
        /// Gives callers a strategy built only from type info, with role and user types left unset
        /// and no factory registration.
        /// </summary>
        public static ElrivioSecurityStrategy Create(ITypesInfo typesInfo) {
            return new ElrivioSecurityStrategy(typesInfo);
        }
    }
}
