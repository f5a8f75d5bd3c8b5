// Stands in for DevExpress.ExpressApp.Security (the security strategy, its authentication and its permission requests,
// and the criteria function IsCurrentUserInRole), written from this project's callers. Logon authenticates through the
// project's own authentication class; a permission is granted by the roles of the logged-on user
// (IPermissionPolicyUser), as their type, member, object and navigation permissions and their default policies say.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Localization;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.Security
{
    /// <summary>The operation names of permission requests.</summary>
    public static class SecurityOperations
    {
        public const string Read = "Read";
        public const string Write = "Write";
        public const string Create = "Create";
        public const string Delete = "Delete";
        public const string Navigate = "Navigate";
    }

    /// <summary>Something whose permission the security strategy decides.</summary>
    public interface IPermissionRequest
    {
    }

    /// <summary>A request about the objects of a type.</summary>
    public interface IObjectTypePermissionRequest : IPermissionRequest
    {
        Type ObjectType { get; }
    }

    /// <summary>An operation on a type, or on an object and one of its members.</summary>
    public class PermissionRequest : IObjectTypePermissionRequest
    {
        public PermissionRequest(Type objectType, string operation)
            : this(null, objectType, operation)
        {
        }

        public PermissionRequest(IObjectSpace objectSpace, Type objectType, string operation, object targetObject = null, string memberName = null)
        {
            ObjectSpace = objectSpace;
            ObjectType = objectType;
            Operation = operation;
            TargetObject = targetObject;
            MemberName = memberName;
        }

        public IObjectSpace ObjectSpace { get; }

        public Type ObjectType { get; }

        public string Operation { get; }

        public object TargetObject { get; }

        public string MemberName { get; }
    }

    /// <summary>Navigation to an item of the navigation (its model path), or to the views of a type.</summary>
    public class NavigationPermissionRequest : IObjectTypePermissionRequest
    {
        public NavigationPermissionRequest(string itemPath, Type objectType = null)
        {
            ItemPath = itemPath;
            ObjectType = objectType;
        }

        public string ItemPath { get; }

        public Type ObjectType { get; }
    }

    /// <summary>When a strategy reloads the permissions of the logged-on user.</summary>
    public enum PermissionsReloadMode
    {
        CacheOnFirstAccess,
        NoCache
    }

    /// <summary>A role the security system knows.</summary>
    public interface ISecurityRole
    {
        string Name { get; }
    }

    /// <summary>A role that holds the ids of the actions it permits.</summary>
    public interface ISecuritySystemRole : ISecurityRole
    {
    }

    public interface ISecurityUserWithRoles : ISecurityUser
    {
        IList<ISecurityRole> Roles { get; }
    }

    /// <summary>Marks an authentication that takes a user name and a password.</summary>
    public interface IAuthenticationStandard
    {
    }

    public interface IAuthenticationStandardLogonParameters
    {
        string UserName { get; set; }

        string Password { get; set; }
    }

    /// <summary>Logon parameters that forget the password they hold.</summary>
    public interface ISupportClearPassword
    {
        void ClearPassword();
    }

    /// <summary>Marks the object that carries what a user logs on with.</summary>
    public interface ILogonParameters
    {
    }

    /// <summary>A member of a secured type offered to member permissions even where views hide it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class SecurityBrowsableAttribute : Attribute
    {
    }

    /// <summary>The logon failed for the user.</summary>
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string userName)
            : this(userName, ExceptionLocalizerTemplate<SecurityExceptionResourceLocalizer, SecurityExceptionId>.GetExceptionMessage(SecurityExceptionId.LogonFailed))
        {
        }

        public AuthenticationException(string userName, string message)
            : base(message)
        {
            UserName = userName;
        }

        public string UserName { get; }
    }

    /// <summary>The security system's exceptions whose messages a localizer gives.</summary>
    public enum SecurityExceptionId
    {
        LogonFailed
    }

    /// <summary>The messages of the security system's exceptions (in English).</summary>
    public class SecurityExceptionResourceLocalizer : SystemExceptionResourceLocalizer
    {
        protected internal override IReadOnlyDictionary<Enum, string> Texts { get; } = new Dictionary<Enum, string>
        {
            [SecurityExceptionId.LogonFailed] = "Login failed. Make sure your user name and password are correct.",
        };
    }

    /// <summary>How a user logs on: the logon parameters and the check of them against the users in an object space.</summary>
    public abstract class AuthenticationBase : IDisposable
    {
        public virtual bool IsLogoffEnabled => false;

        public virtual bool AskLogonParametersViaUI => true;

        public virtual Type UserType { get; set; }

        public virtual object LogonParameters => null;

        /// <summary>The user the logon parameters name, read from the object space; throws when the logon fails.</summary>
        public abstract object Authenticate(IObjectSpace objectSpace);

        public virtual void ClearSecuredLogonParameters()
        {
            if (LogonParameters is ISupportClearPassword clearPassword)
            {
                clearPassword.ClearPassword();
            }
        }

        public virtual IList<Type> GetBusinessClasses() => new List<Type>();

        public virtual bool IsSecurityMember(Type type, string memberName) => false;

        public virtual void SetLogonParameters(object logonParameters)
        {
        }

        public virtual void Logoff()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>The logged-on user and the decision of permission requests.</summary>
    public abstract class SecurityStrategy : IRequestSecurity, IDisposable, ISupportChangePasswordOption
    {
        /// <summary>Whether users may change their passwords: as the authentication says, where it tells.</summary>
        public bool IsSupportChangePassword => (Authentication as ISupportChangePasswordOption)?.IsSupportChangePassword == true;

        private static readonly List<Type> additionalSecuredTypes = new List<Type>();

        protected SecurityStrategy(ITypesInfo typesInfo)
        {
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
        }

        /// <summary>Types secured besides the persistent business classes.</summary>
        public static IList<Type> AdditionalSecuredTypes => additionalSecuredTypes;

        /// <summary>The persistent business classes of the types info, and the additional secured types.</summary>
        public static IEnumerable<Type> GetSecuredTypes(ITypesInfo typesInfo = null)
        {
            var types = (typesInfo ?? XafTypesInfo.Instance).PersistentTypes
                .Where(t => t.IsPersistent && t.Type != null && !t.Type.IsInterface)
                .Select(t => t.Type);
            return types.Concat(additionalSecuredTypes).Distinct().ToList();
        }

        public ITypesInfo TypesInfo { get; }

        /// <summary>Whether objects of the type are secured: persistent business classes and the additional secured types.</summary>
        public static bool IsSecuredType(Type type, ITypesInfo typesInfo = null)
        {
            if (type == null)
            {
                return false;
            }

            return additionalSecuredTypes.Contains(type) || (typesInfo ?? XafTypesInfo.Instance).FindTypeInfo(type)?.IsPersistent == true;
        }

        public Type UserType { get; set; }

        public Type RoleType { get; set; }

        public PermissionsReloadMode PermissionsReloadMode { get; set; }

        /// <summary>Whether the application may be used without a logged-on user.</summary>
        public bool AllowAnonymousAccess { get; set; }

        /// <summary>Whether permission requests go through the optimized request processor (the stand-in has one processor,
        /// reading the user's permissions at every request).</summary>
        public bool UseOptimizedPermissionRequestProcessor { get; set; }

        /// <summary>Whether a navigation item that no navigation permission rule decides is granted by the navigate permission of its
        /// object type.</summary>
        public bool SupportNavigationPermissionsForTypes { get; set; } = true;

        private AuthenticationBase authentication;

        /// <summary>How users log on; it authenticates users of the strategy's user type.</summary>
        public AuthenticationBase Authentication
        {
            get => authentication;
            set
            {
                authentication = value;
                if (value != null && value.UserType == null && UserType != null)
                {
                    value.UserType = UserType;
                }
            }
        }

        public object User { get; private set; }

        /// <summary>The logon parameters of the authentication (what the user logged on with).</summary>
        public object LogonParameters => Authentication?.LogonParameters;

        public object UserId { get; private set; }

        public string UserName => (User as ISecurityUser)?.UserName;

        public bool IsAuthenticated => User != null;

        public bool IsLogoffEnabled => Authentication?.IsLogoffEnabled ?? false;

        /// <summary>The object space the user was read from at logon.</summary>
        public IObjectSpace LogonObjectSpace { get; private set; }

        /// <summary>Authenticates the logon parameters against the users of the object space and logs the user on.</summary>
        public virtual void Logon(IObjectSpace objectSpace)
        {
            if (Authentication == null)
            {
                throw new InvalidOperationException("The security strategy has no authentication.");
            }

            var user = Authentication.Authenticate(objectSpace) ?? throw new AuthenticationException(null);
            LogonObjectSpace = objectSpace;
            UserId = objectSpace?.GetKeyValue(user);
            Logon(user);
        }

        public virtual void Logon(object user)
        {
            User = user ?? throw new ArgumentNullException(nameof(user));
            if (UserId == null && LogonObjectSpace != null)
            {
                UserId = LogonObjectSpace.GetKeyValue(user);
            }

            SecuritySystem.CurrentUserId = UserId;
            SecuritySystem.CurrentUser = user;
        }

        public virtual void Logoff()
        {
            if (ReferenceEquals(SecuritySystem.CurrentUser, User))
            {
                SecuritySystem.CurrentUser = null;
            }

            if (UserId != null && Equals(SecuritySystem.CurrentUserId, UserId))
            {
                SecuritySystem.CurrentUserId = null;
            }

            User = null;
            UserId = null;
            LogonObjectSpace = null;
            Authentication?.Logoff();
            Authentication?.ClearSecuredLogonParameters();
        }

        /// <summary>Reads the permissions of the logged-on user again; the strategies here read them at every request.</summary>
        protected virtual void ReloadPermissionsCore()
        {
        }

        public abstract bool IsGranted(IPermissionRequest permissionRequest);

        public virtual void Dispose()
        {
        }
    }

    /// <summary>The strategy of users with roles: a request is granted when one of the user's roles grants it.</summary>
    public class SecurityStrategyComplex : SecurityStrategy
    {
        public SecurityStrategyComplex(ITypesInfo typesInfo)
            : base(typesInfo)
        {
        }

        /// <summary>A strategy for users and roles of the types, logging users on through the authentication.</summary>
        public SecurityStrategyComplex(Type userType, Type roleType, AuthenticationBase authentication, ITypesInfo typesInfo = null)
            : base(typesInfo)
        {
            UserType = userType;
            RoleType = roleType;
            Authentication = authentication;
        }

        /// <summary>Whether the logged-on user may open the navigation item of the path (or, without a path rule, objects of the type).</summary>
        public bool CanNavigate(string navigationItemPath, Type type) => IsGranted(new NavigationPermissionRequest(navigationItemPath, type));

        public override bool IsGranted(IPermissionRequest permissionRequest)
        {
            if (!(User is IPermissionPolicyUser user))
            {
                return false;
            }

            var roles = user.Roles?.Where(r => r != null).ToList() ?? new List<IPermissionPolicyRole>();
            if (roles.Any(r => r.IsAdministrative))
            {
                return true;
            }

            switch (permissionRequest)
            {
                case NavigationPermissionRequest navigation:
                    return roles.Any(r => IsNavigationGranted(r, navigation));
                case PermissionRequest request:
                    return roles.Any(r => IsGranted(r, request));
                default:
                    return false;
            }
        }

        private bool IsNavigationGranted(IPermissionPolicyRole role, NavigationPermissionRequest request)
        {
            if (!string.IsNullOrEmpty(request.ItemPath) && role is INavigationPermissions navigation)
            {
                // The deepest item path that is the requested one or a parent of it decides.
                var state = navigation.NavigationPermissions
                    .Where(p => p.NavigateState.HasValue && !string.IsNullOrEmpty(p.ItemPath)
                        && (request.ItemPath == p.ItemPath || request.ItemPath.StartsWith(p.ItemPath + "/", StringComparison.Ordinal)))
                    .OrderByDescending(p => p.ItemPath.Length)
                    .Select(p => p.NavigateState)
                    .FirstOrDefault();
                if (state.HasValue)
                {
                    return state == SecurityPermissionState.Allow;
                }
            }

            if (request.ObjectType != null && SupportNavigationPermissionsForTypes)
            {
                return IsGranted(role, new PermissionRequest(request.ObjectType, SecurityOperations.Navigate));
            }

            return role.PermissionPolicy == SecurityPermissionPolicy.AllowAllByDefault;
        }

        private static bool IsGranted(IPermissionPolicyRole role, PermissionRequest request)
        {
            var state = GetState(role, request);
            if (state.HasValue)
            {
                return state == SecurityPermissionState.Allow;
            }

            switch (role.PermissionPolicy)
            {
                case SecurityPermissionPolicy.AllowAllByDefault:
                    return true;
                case SecurityPermissionPolicy.ReadOnlyAllByDefault:
                    return request.Operation == SecurityOperations.Read || request.Operation == SecurityOperations.Navigate;
                default:
                    return false;
            }
        }

        /// <summary>The state the role's nearest type permission gives: member and object permissions first, then the type's own.</summary>
        private static SecurityPermissionState? GetState(IPermissionPolicyRole role, PermissionRequest request)
        {
            if (request.ObjectType == null)
            {
                return null;
            }

            var typePermissions = (role.TypePermissions ?? Enumerable.Empty<IPermissionPolicyTypePermissionObject>())
                .Where(p => p.TargetType != null && p.TargetType.IsAssignableFrom(request.ObjectType))
                .OrderByDescending(p => Depth(p.TargetType))
                .ToList();
            foreach (var typePermission in typePermissions)
            {
                if (request.MemberName != null && (request.Operation == SecurityOperations.Read || request.Operation == SecurityOperations.Write))
                {
                    var memberStates = typePermission.MemberPermissions
                        .Where(m => ContainsMember(m.Members, request.MemberName) && Fits(request, m.Criteria))
                        .Select(m => request.Operation == SecurityOperations.Read ? m.ReadState : m.WriteState)
                        .Where(s => s.HasValue)
                        .ToList();
                    if (memberStates.Count > 0)
                    {
                        return memberStates.Contains(SecurityPermissionState.Allow) ? SecurityPermissionState.Allow : SecurityPermissionState.Deny;
                    }
                }

                if (request.TargetObject != null)
                {
                    var objectStates = typePermission.ObjectPermissions
                        .Where(o => Fits(request, o.Criteria))
                        .Select(o => GetOperationState(o, request.Operation))
                        .Where(s => s.HasValue)
                        .ToList();
                    if (objectStates.Count > 0)
                    {
                        return objectStates.Contains(SecurityPermissionState.Allow) ? SecurityPermissionState.Allow : SecurityPermissionState.Deny;
                    }
                }

                var state = GetOperationState(typePermission, request.Operation);
                if (state.HasValue)
                {
                    return state;
                }
            }

            return null;
        }

        private static SecurityPermissionState? GetOperationState(IPermissionPolicyTypePermissionObject permission, string operation)
        {
            switch (operation)
            {
                case SecurityOperations.Read: return permission.ReadState;
                case SecurityOperations.Write: return permission.WriteState;
                case SecurityOperations.Create: return permission.CreateState;
                case SecurityOperations.Delete: return permission.DeleteState;
                case SecurityOperations.Navigate: return permission.NavigateState;
                default: return null;
            }
        }

        private static SecurityPermissionState? GetOperationState(IPermissionPolicyObjectPermissionsObject permission, string operation)
        {
            switch (operation)
            {
                case SecurityOperations.Read: return permission.ReadState;
                case SecurityOperations.Write: return permission.WriteState;
                case SecurityOperations.Delete: return permission.DeleteState;
                case SecurityOperations.Navigate: return permission.NavigateState;
                default: return null;
            }
        }

        private static bool ContainsMember(string members, string memberName) =>
            !string.IsNullOrEmpty(members) && members.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Any(m => m.Trim() == memberName);

        /// <summary>Whether the request's object fits the criteria; an empty criteria fits every object.</summary>
        private static bool Fits(PermissionRequest request, string criteria)
        {
            if (string.IsNullOrWhiteSpace(criteria))
            {
                return true;
            }

            if (request.TargetObject == null)
            {
                return false;
            }

            var criteriaOperator = CriteriaOperator.Parse(criteria);
            var evaluator = request.ObjectSpace != null
                ? request.ObjectSpace.GetExpressionEvaluator(request.ObjectType, criteriaOperator)
                : null;
            return evaluator != null && evaluator.Fit(request.TargetObject);
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (var t = type; t != null; t = t.BaseType)
            {
                depth++;
            }

            return depth;
        }
    }

    /// <summary>Shows a secured type by its full name and finds it again by that name.</summary>
    public class SecurityTargetTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string name)
            {
                return string.IsNullOrEmpty(name) ? null : SecurityStrategy.GetSecuredTypes().FirstOrDefault(t => t.FullName == name);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return (value as Type)?.FullName ?? string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>The criteria function <c>IsCurrentUserInRole('name')</c>: whether a role of the logged-on user has the name.</summary>
    public class IsCurrentUserInRoleOperator : ICustomFunctionOperator
    {
        public const string OperatorName = "IsCurrentUserInRole";

        public string Name => OperatorName;

        public Type ResultType(params Type[] operands) => typeof(bool);

        public object Evaluate(params object[] operands)
        {
            var roleName = operands != null && operands.Length > 0 ? Convert.ToString(operands[0], CultureInfo.InvariantCulture) : null;
            switch (SecuritySystem.CurrentUser)
            {
                case ISecurityUserWithRoles user:
                    return user.Roles?.Any(r => r?.Name == roleName) == true;
                case IPermissionPolicyUser user:
                    return user.Roles?.Any(r => r?.Name == roleName) == true;
                default:
                    return false;
            }
        }

        /// <summary>Registers the function with the criteria language (once).</summary>
        public static void Register()
        {
            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(new IsCurrentUserInRoleOperator());
            }
        }
    }
}
