/*
 * Extends the unit-of-work factory with a security strategy and user sessions, and brings the
 * database's type registry in line with the types the application defines. CreateObjectTypes reads
 * the current TypeObject and XPObjectType rows and matches them by type id against persistent
 * entities and domain components. It then creates or renames records, commits the session, and
 * applies the collected raw updates to XPObjectType rows. The login methods share one Security
 * instance: each rejects or logs out a different user, reuses the session for the same user, or
 * else installs an authentication and logs on.
 */
#nullable enable

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.FunctionOperators;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Enterprise.Persistent.Impl;

public class ElrivioUnitOfWorkFactoryImpl : ElrivioUnitOfWorkFactory
{
    /// <summary>
    /// Created in the constructor and replaced only through ChangeSecurityStrategy. Every login and
    /// logout method reads it, which is why DisposeCore disposes it last.
    /// </summary>
    public ElrivioSecurityStrategy Security
    {
        get;
        private set;
    }

    public ElrivioUnitOfWorkFactoryImpl(IElrivioDataLayerFactory dataLayerFactory)
        : base(dataLayerFactory)
    {
        Security = CreateSecurityStrategy();
    }

    protected override void DisposeCore()
    {
        base.DisposeCore();
        // Logout must run before Security is disposed because LogoutUser reads the strategy. When
        // nobody is authenticated it does nothing.
        LogoutUser();
        Security?.Dispose();
    }

    protected override void CreateObjectTypes(XPClassInfo[] classInfoArray)
    {
        // The timestamp is taken once, so every row obsoleted in this pass gets the same value.
        var timestampNow = DateTimeProvider.Now;

        var dbTypeObjects = new Dictionary<Guid, List<TypeObject>>(); // can contain multiple instances of 1 type because of so called "obsolete" type - when model is changed (name of class, namesapce...), old code is unmapped and "obsoleted" and new one is created (this is needed to preserve mapping of old data saved in DB)
        var xpObjectTypes = new Dictionary<string, XPObjectType>(); // for creation of XPObjectType
        var typeInfos = new Dictionary<Guid, ElrivioTypeInfo>(); // all types which are obtained in Application (custom code)
        // Statements collected here bypass the session and are applied only after the commit.
        var updates = new List<ModificationStatement>(1_000);

        using var unitOfWork = CreateUnitOfWork();

        // find all existing types
        foreach (var item in unitOfWork.Query<TypeObject>().Where(x => !x.IsObsolete))
        {
            // Rows are grouped by TypeId. When one id has several current rows, the loop below
            // keeps only the last one as current.
            if (!dbTypeObjects.TryGetValue(item.TypeId, out var typeObjects))
            {
                typeObjects = new List<TypeObject>(400);
                dbTypeObjects[item.TypeId] = typeObjects;
            }
            typeObjects.Add(item);
        }

        // find existing XPObjectTypes
        foreach (var item in unitOfWork.Query<XPObjectType>())
        {
            // XPObjectType rows without a type name are left out, so they are never renamed and
            // never count as existing when headers are added below.
            if (!string.IsNullOrWhiteSpace(item.TypeName))
            {
                xpObjectTypes[item.TypeName] = item;
            }
        }

        foreach (var item in XpoDictionary.GetPersistentEntities())
        {
            typeInfos[item.TypeId] = item.TypeInfo;
        }

        // Domain components are added after persistent entities, so for a shared TypeId the domain
        // component's type info wins.
        foreach (var item in XpoDictionary.GetDomainComponents())
        {
            typeInfos[item.TypeId] = item;
        }


        foreach (var item in typeInfos)
        {
            // An id with no current row, here or in the else branch, gets a fresh TypeObject.
            if (dbTypeObjects.TryGetValue(item.Key, out var foundTypeObjects))
            {
                var typeObjectsArray = foundTypeObjects.Where(x => !x.IsObsolete).ToArray();

                if (typeObjectsArray.Length == 0)
                {
                    TypeObject.CreateTypeObject(unitOfWork, item.Value); // create new
                }
                else if (typeObjectsArray.Length == 1)
                {
                    var update = HandleTwoTypes(typeObjectsArray[0], item.Value, xpObjectTypes);
                    if (update is not null)
                    {
                        updates.Add(update);
                    }
                }
                else
                {
                    // Example with three current rows for one id: the first two get
                    // DateMarkedAsObsolete set to the timestamp, and the third is reconciled by
                    // HandleTwoTypes.
                    for (int i = 0; i < typeObjectsArray.Length; i++)
                    {
                        var typeObject = typeObjectsArray[i];
                        if (i == typeObjectsArray.Length - 1)
                        {
                            // last one must be updated too
                            var update = HandleTwoTypes(typeObject, item.Value, xpObjectTypes);
                            if (update is not null)
                            {
                                updates.Add(update);
                            }
                        }
                        else
                        {
                            typeObject.DateMarkedAsObsolete = timestampNow;
                        }
                    }
                }
            }
            else
            {
                TypeObject.CreateTypeObject(unitOfWork, item.Value);
            }
        }

        // This is the XPObjectType class info itself, the table targeted by the statements built
        // here and in HandleTwoTypes.
        var xpo_objectType = XpoCache.FindTypeInfo<XPObjectType>().XPClassInfo;
        foreach (var item in classInfoArray)
        {
            // The XPObjectType class is matched by its short name and gets no header row of its
            // own.
            if (item.ClassType.Name == nameof(XPObjectType))
            {
                continue;
            }
            // Keys are full type names. HandleTwoTypes has already re-keyed renamed types, so a
            // renamed class reuses its old row. Storing each new header keeps a repeated full name
            // from being added twice.
            if (!xpObjectTypes.ContainsKey(item.FullName))
            {
                var headerObject = new XPObjectType(unitOfWork.Session, item.AssemblyName, item.FullName);
                xpObjectTypes[item.FullName] = headerObject;

                ElrivioInsertStatement.Create(xpo_objectType)
                    .WithProperty(nameof(XPObjectType.TypeName), item.FullName)
                    .WithProperty(nameof(XPObjectType.AssemblyName), item.AssemblyName);
            }
        }

        // Committing first stores the new and changed objects. The raw statements then run
        // directly on the data layer, outside the unit of work's change tracking.
        unitOfWork.CommitChanges();
        if (updates.Count > 0)
        {
            unitOfWork.Session.DataLayer.ModifyData(updates.ToArray());
        }
        unitOfWork.UnitOfWork.CreateObjectTypeRecords(classInfoArray);
        // The business model type cache is cleared last, so later lookups see the records written
        // above.
        XpoCache.BusinessModelTypeRepository.ClearCache();
    }

    /// <summary>
    /// Compares one current TypeObject with the type in code. When the name, assembly or
    /// persistence differ, it snapshots the old row and updates the current one in place. It
    /// returns an update renaming the matching XPObjectType row, or null when no rename is needed.
    /// </summary>
    private ElrivioUpdateStatement? HandleTwoTypes(TypeObject typeObject, ElrivioTypeInfo elrivioTypeInfo, Dictionary<string, XPObjectType> xpObjectTypes)
    {
        // Persistence counts as changed when it differs from "ElrivioBaseObject or persistent". For
        // example, a non-persistent ElrivioBaseObject is still recorded as persistent.
        bool requiresNewTypeObject = typeObject.FullName != elrivioTypeInfo.FullName
            || typeObject.AssemblyName != elrivioTypeInfo.AssemblyName
            || typeObject.IsPersistent != (elrivioTypeInfo.IsElrivioBaseObject || elrivioTypeInfo.IsPersistent)
        ;

        if (requiresNewTypeObject)
        {
            typeObject.TypeId = elrivioTypeInfo.TypeId;

            // The clone is taken before the fields change, so the snapshot keeps the old name and
            // assembly.
            var cloned = typeObject.CloneToNewObsoleteTypeObject();

            typeObject.FullName = elrivioTypeInfo.FullName;
            typeObject.IsPersistent = elrivioTypeInfo.IsElrivioBaseObject || elrivioTypeInfo.IsPersistent;
            typeObject.AssemblyName = elrivioTypeInfo.AssemblyName;
            typeObject.DateMarkedAsObsolete = null;

            // Dictionary lookup throws on a null key, hence the null checks. Example: old row
            // "Shop.Order" and code type "Sales.Order" in the same assembly; the XPObjectType
            // under "Shop.Order" is moved to the key "Sales.Order", and an update by OID writes
            // the new name.
            if (cloned.FullName is not null && cloned.AssemblyName is not null
                && xpObjectTypes.TryGetValue(cloned.FullName, out var xpObjectType))
            {
                // When only persistence changed, the name and assembly already match and null is
                // returned.
                if (xpObjectType.TypeName != elrivioTypeInfo.FullName
                    || xpObjectType.AssemblyName != elrivioTypeInfo.AssemblyName)
                {
                    xpObjectTypes.Remove(cloned.FullName);
                    xpObjectTypes[elrivioTypeInfo.FullName] = xpObjectType;
                    return ElrivioUpdateStatement.Create(XpoCache.FindTypeInfo<XPObjectType>().XPClassInfo)
                        .WithId(xpObjectType.Oid, "OID")
                        .WithProperty(nameof(XPObjectType.TypeName), elrivioTypeInfo.FullName)
                        .WithProperty(nameof(XPObjectType.AssemblyName), elrivioTypeInfo.AssemblyName);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Yields non-persistent object types except the BaseNonPersistentClass base itself, plus
    /// ElrivioBaseObject types whose type info is persistent. The first check wins for a type that
    /// matches both.
    /// </summary>
    private IEnumerable<ElrivioTypeInfo> GetTypesFromAssemblies(IEnumerable<Assembly> assemblies)
    {
        foreach (var assembly in assemblies)
        {
            foreach (var item in assembly.GetTypes())
            {
                if (typeof(IElrivioNonPersistentObject).IsAssignableFrom(item))
                {
                    if (item != typeof(BaseNonPersistentClass))
                    {
                        yield return XpoCache.FindTypeInfo(item);
                    }
                    continue;
                }
                else if (typeof(ElrivioBaseObject).IsAssignableFrom(item))
                {
                    var typeInfo = XpoCache.FindTypeInfo(item);
                    if (typeInfo.IsPersistent is false)
                    {
                        continue;
                    }
                    yield return typeInfo;
                }
            }
        }
    }

    protected ElrivioSecurityStrategy CreateSecurityStrategy()
    {
        // The strategy is built from the factory's types info with permissions not cached; role
        // and user types come from the data layer factory.
        var security = ElrivioSecurityStrategy.Create(TypesInfo);
        security.PermissionsReloadMode = PermissionsReloadMode.NoCache;
        security.RoleType = DataLayerFactory.RoleType;
        security.UserType = DataLayerFactory.UserType;
        return security;
    }

    /// <summary>
    /// Intended for debugging purposes only. Will replace the existing SecurityStrategy with a new one. Will dispose the original one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ChangeSecurityStrategy(ElrivioSecurityStrategy securityStrategy)
    {
        ElrivioArgumentException.ThrowIfNull(securityStrategy, nameof(securityStrategy));
        // The null check runs first, so a null argument leaves the current strategy in place and
        // undisposed.
        Security?.Dispose();
        this.Security = securityStrategy;
    }

    public override void LoginSystemUser(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
    {
        LoginInternal("system", action);
    }

    public override void LoginSysAdmin(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
    {
        LoginInternal("sysadmin", action);
    }

    public override void LoginUser(string username, string password, DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
    {
        // Depending on action, this may throw or log out another user before anything else
        // happens.
        CheckCurrentlyLoggedUser(username, action);

        if (Security.IsAuthenticated && Security.UserName == username)
        {
            // There is no point to log in anyone if we are the same user, just set the current user again.
            this.CurrentUser = Security.User as IElrivioSecurityUser;
            return;
        }

        // Named users go through ElrivioAuthentication with SSO resolution. The built-in "system" and
        // "sysadmin" accounts use the internal authentication with an empty password.
        var authentication = new ElrivioAuthentication(SsoIdentityResolver.Instance);

        LoginUserCore(authentication, username, password);
    }

    /// <summary>
    /// Shared path for the built-in accounts used by LoginSystemUser and LoginSysAdmin. It makes
    /// the same checks as LoginUser but uses internal authentication with an empty password.
    /// </summary>
    private void LoginInternal(string username, DifferentUserLoggedAction action)
    {
        CheckCurrentlyLoggedUser(username, action);

        if (Security.IsAuthenticated && Security.UserName == username)
        {
            // There is no point to log in anyone if we are the same user, just set the current user again.
            this.CurrentUser = Security.User as IElrivioSecurityUser;
            return;
        }

        var authentication = new ElrivioAuthenticationInternal();

        LoginUserCore(authentication, username, string.Empty);
    }

    public override void LogoutUser()
    {
        if (Security.IsAuthenticated)
        {
            // The name and the logon object space are read before Logoff, so the log line and the
            // disposal refer to the session being ended.
            var currentUsername = Security.UserName;
            var logonObjectSpace = Security.LogonObjectSpace;

            Security.Logoff();

            // The authentication is disposed and cleared, so the next login installs a fresh one.
            Security.Authentication?.Dispose();
            Security.Authentication = null;
            CurrentUser = null;

            if (logonObjectSpace is not null && logonObjectSpace.IsDisposed is false)
            {
                logonObjectSpace.Dispose();
            }

            string message = $"User '{currentUsername}' has logged out of the system.";
            ElrivioLogger.Get(this).LogInformation(ElrivioLogSections.SECURITY, message);
        }
    }

    private void CheckCurrentlyLoggedUser(string username, DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException)
    {
        // Nothing happens when nobody is authenticated or the same name is logged in. The callers
        // then handle the same-name case by reusing the session.
        if (Security.IsAuthenticated && Security.UserName != username)
        {
            switch (action)
            {
                case DifferentUserLoggedAction.ThrowException:
                    throw new InvalidOperationException("Another user is already logged in! Use action paramter to change this behaviour");
                case DifferentUserLoggedAction.LogoutPreviousUser:
                    LogoutUser();
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(action);
            }
        }
    }

    private void LoginUserCore(ElrivioAuthentication authentication, string username, string password)
    {
        // Credentials go onto the authentication before it is installed on Security. Logon then
        // runs with a new object space from the base factory, and the user is read back from
        // Security.
        authentication.ElrivioLogonParameters.UserName = username;
        authentication.ElrivioLogonParameters.Password = password;
        this.Security.Authentication = authentication;
        var objectSpace = base.CreateObjectSpace();
        this.Security.Logon(objectSpace);
        this.CurrentUser = this.Security.User as IElrivioSecurityUser;

        string message = $"User '{username}' has logged in to the system.";
        ElrivioLogger.Get(this).LogInformation(ElrivioLogSections.SECURITY, message);
    }

    protected override void OnCurrentUserChanged(IElrivioSecurityUser? oldUser, IElrivioSecurityUser? newUser)
    {
        base.OnCurrentUserChanged(oldUser, newUser);

        // Copies the new user into static state read by the custom function operators. With a null
        // user both guids become null and both flags false, since a lifted comparison with null
        // yields false. Administrative requires exactly Administrative, while administrator holds
        // for any account type ordered at or above Administrator.
        CurrentUserGuidOperator.CurrentUserGuid = newUser?.Guid;
        CurrentUserRecipientGuidOperator.CurrentUserRecipientGuid = newUser?.NotificationRecipientGuid;
        IsCurrentUserAdministrativeOperator.IsCurrentUserAdministrative = newUser?.AccountType == SecurityAccountType.Administrative;
        IsCurrentUserAdministratorOperator.IsCurrentUserAdministrator = newUser?.AccountType >= SecurityAccountType.Administrator;
        IsCurrentUserInRoleByCodeOperator.CurrentUser = newUser as IElrivioPermissionPolicyUser;
    }

    protected override IDmsXpoService CreateDmsService()
    {
        // Each call returns a new DocumentManager.
        return new DocumentManager();
    }
}
