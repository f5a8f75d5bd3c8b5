/*
 * Answers permission questions for the logged-in user through the XAF security system and uses the
 * answers to show, hide, enable or disable actions. Most type and object checks let a system
 * administrator through first. Otherwise they ask SecuritySystem.IsGranted with a
 * PermissionRequest for a type, optionally narrowed to an object space, an object and a member.
 * The SetActive and SetEnabled families check their arguments, take the view's current object and
 * pass everything to HasPermissionInSecuritySystem. They store the answer in the action's Active
 * or Enabled list under a key built by ComposeMessage. When a list or detail view is given for
 * enabling, handlers are attached so the same Enabled entry is recomputed as the selection or the
 * current object changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl
{
	/// <summary>
	/// Třída obsahuje statické pomocné metody související s automatickým zamykáním zadaného ovládacího prvku dle uživatelských práv
	/// na dané business objekty.
	/// </summary>
	public static class PermissionHelper
	{
		/// <summary>
		/// Uživatelský účet právě přihlášeného uživatele.
		/// </summary>
		private static PermissionPolicyUser GetCurrentUser()
		{
			// The cast yields null when there is no current user or the user is not a
			// PermissionPolicyUser; every caller treats that null as "not privileged".
			return SecuritySystem.CurrentUser as PermissionPolicyUser ?? default;
		}

		/// <summary>
		/// Zadaný uživatelský účet je super uživatel s administrátorskými právy
		/// </summary>
		private static bool IsCurrentUserSystemAdministrator => GetCurrentUser() is PermissionPolicyUser currentUser && currentUser.AccountType == SecurityAccountType.SystemAdministrator;

		public static string CURRENT_USER_HAS_NO_WRITE_PERMISSION_DETAILVIEW { get => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_PermissionHelper_No_WRITE_Detail; }
		public static string CURRENT_USER_HAS_NO_WRITE_PERMISSION_LISTVIEW { get => LocalizationResource.TheCurrentUserDoesnTHaveWritePermissionToOneOfTheSelectedObjects; }

		/// <summary>
		/// Returns true without any check when SecuritySystem.Instance is not a
		/// SecurityStrategyComplex (including when it is null), so navigation is restricted only
		/// under that strategy.
		/// </summary>
		public static bool CanNavigate(string navigationItemPath, Type type)
		{
			SecurityStrategyComplex security = SecuritySystem.Instance as SecurityStrategyComplex;
			return security == default || security.CanNavigate(navigationItemPath, type);
		}

		/// <summary>
		/// Zamkne zadanou akci při použití systému kontroly práv . Sytém kontroluje proti bezpečnostním datům jednopoložkovou práci 
		/// (navigaci) k business objektu.
		/// </summary>
		/// <param name="action">Další akce kterou tato předchozí akce otevře na zadaném business objektu.</param>
		public static void SetActiveBySecurity(this ActionBase action, Type type)
		{
			ElrivioArgumentException.ThrowIfNull(action, nameof(action));
			SetActiveBySecuritySystem(action, default, type, "Read;Navigate", default, default);
		}

		public static void SetActiveBySecurity(this ActionBase action, Type type, string operations)
		{
			if (action == default) { throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL."); }
			SetActiveBySecuritySystem(action, default, type, operations, default, default);
		}

		public static void SetActiveBySecurity(this ActionBase action, IObjectSpace objectSpace, Type type, string operations, View view)
		{
			if (action == default) { throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL."); }
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
			ElrivioArgumentException.ThrowIfNull(view, nameof(view));
			SetActiveBySecuritySystem(action, objectSpace, type, operations, default, view);
		}

		/// <summary>
		/// This overload requires a non-null member, unlike the shared worker, which also accepts a
		/// null member.
		/// </summary>
		public static void SetActiveBySecurity(this ActionBase action, IObjectSpace objectSpace, Type type, string operations, string? member, View view)
		{
			if (action == default) { throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL."); }
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
			ElrivioArgumentException.ThrowIfNull(member, nameof(member));
			ElrivioArgumentException.ThrowIfNull(view, nameof(view));
			SetActiveBySecuritySystem(action, objectSpace, type, operations, member, view);
		}
		/// <summary>
		/// Shared worker for all SetActiveBySecurity overloads; it turns a single permission answer
		/// into one entry of the action's Active list.
		/// </summary>
		private static void SetActiveBySecuritySystem(this ActionBase action, IObjectSpace? objectSpace, Type type, string operations, string? member, View? view)
		{
			ElrivioArgumentException.ThrowIfNull(type, nameof(type));
			ElrivioArgumentException.ThrowIfNull(action, nameof(action));
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(operations, nameof(operations));

			object? currentObject = view == default ? default : view.EnsureBusinessObject(view.CurrentObject);//Je vyhledáno první business objekt asociovaný s daným view

			// Object space and member may be null here; the request is then made for the type
			// alone.
			bool isActive = HasPermissionInSecuritySystem(objectSpace, type, operations, currentObject, member);

			//answers the question "What is granted?"
			action.Active.SetItemValue(ComposeMessage(PermissionHelper.SetActiveBySecurity_String, type, operations, currentObject, member), isActive);
		}

		/// <summary>
		/// Prefix shared by every Active key written by this class, so entries from it can be told
		/// apart from other Active entries on the same action.
		/// </summary>
		private const string SetActiveBySecurity_String = "PermissionHelper.SetActiveBySecurity: ";
		//-----------------------------------------------------------------------------------------------------------------------------

		public static void SetEnabledBySecurity(ActionBase action, Type type)
		{
			if (action == default) {throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL.");}
			SetEnabledBySecuritySystem(action, default, type, "Read;Write", default, default);
		}

		public static void SetEnabledBySecurity(ActionBase action, Type type, string operations)
		{
			if (action == default) {throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL.");}
			SetEnabledBySecuritySystem(action, default, type, operations, default, default);
		}

		public static void SetEnabledBySecurity(ActionBase action, IObjectSpace objectSpace, Type type, string operations, View view)
		{
			if (action == default) {throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL.");}
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
			ElrivioArgumentException.ThrowIfNull(view, nameof(view));

			SetEnabledBySecuritySystem(action, objectSpace, type, operations, default, view);
		}

		public static void SetEnabledBySecurity(ActionBase action, IObjectSpace objectSpace, Type type, string operations, string member, View view)
		{
			if (action == default) {throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL.");}
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
			ElrivioArgumentException.ThrowIfNull(view, nameof(view));
			ElrivioArgumentException.ThrowIfNull(member, nameof(member));

			SetEnabledBySecuritySystem(action, objectSpace, type, operations, member, view);
		}

		/// <summary>
		/// Sets Active from the action permission first. Enabled is computed only when that
		/// permission holds, so an action hidden by action permissions keeps its previous Enabled
		/// entries.
		/// </summary>
		public static void SetEnabledBySecuritySystem(ActionBase action, IObjectSpace? objectSpace, Type type, string operations, string? member, View? view)
		{
			if (String.IsNullOrWhiteSpace(operations)) {throw new ArgumentNullException("operations", "Argument 'operations' metody 'PermissionHelper.SetEnabledBySecuritySystem' nesmí být NULL nebo prázdný řetězec.");}
			if (type == default) { throw new ArgumentNullException("type", "Argument 'type' metody 'PermissionHelper.SetEnabledBySecuritySystem' nesmí být NULL."); }
			if (action == default) { throw new ArgumentNullException("action", "Argument 'action' metody 'PermissionHelper.SetActiveBySecurity' nesmí být NULL."); }

			PermissionHelper.SetActiveByActionPermissions(action);

			// The same HasActionPermission answer written into Active just above decides whether
			// the Enabled check runs at all.
			if (HasActionPermission(action)) { 
				object? currentObject = view == default ? default : view.EnsureBusinessObject(view.CurrentObject);//Je vyhledáno první business objekt asociovaný s daným view
				bool isEnabled = HasPermissionInSecuritySystem(objectSpace, type, operations, currentObject ?? default, member);
				//answers the question "What is granted?"
				if (view is not null)
				{
					// Only ListView and DetailView are accepted; any other view type makes
					// InitializeViewEvents throw NotSupportedException before Enabled is set. Each
					// call attaches new handlers that capture this action, type, operations and
					// member.
					InitializeViewEvents(view, action, type, operations, member);
				}
				// The key is built from the type, operations and member. Repeated
				// calls with the same inputs replace the same Enabled entry rather than adding
				// another one.
				action.Enabled.SetItemValue(ComposeMessage("PermissionHelper.SetEnabledBySecurity: ", type, operations, default, member), isEnabled);
			}
		}
		//-----------------------------------------------------------------------------------------------------------------------------

		public static void SetActiveByActionPermissions(this IEnumerable<ActionBase> actions) => SetActiveByActionPermissions(actions, true);

		/// <summary>
		/// Each action is handed to the single-action overload, which evaluates its own permission;
		/// the bool parameter does not change that per-action evaluation.
		/// </summary>
		public static void SetActiveByActionPermissions(this IEnumerable<ActionBase> actions, bool processExplicitlyMarkedActionsOnly)
		{
			foreach (ActionBase action in actions)
			{ 
				action.SetActiveByActionPermissions();
			}
		}

		public static void SetActiveByActionPermissions(this ActionBase action)
		{
			SetActiveByActionPermissions(action, HasActionPermission(action));
		}

		/// <summary>
		/// All SetActiveByActionPermissions calls write under one fixed key, so a later call
		/// replaces the earlier value instead of adding a second entry.
		/// </summary>
		public static void SetActiveByActionPermissions(this ActionBase action, bool isActive)
		{
			action.Active.SetItemValue("Security - Action Permission", isActive);
		}
		//-----------------------------------------------------------------------------------------------------------------------------

		public static bool HasPermission(Type type, string operations)
			=> HasPermissionInSecuritySystem(default, type, operations, default, default);

		/// <summary>
		/// Object-level check over possibly several semicolon-separated operations; unlike the
		/// single-operation helpers below, a null object throws here instead of returning false.
		/// </summary>
		public static bool HasPermission(IObjectSpace objectSpace, Type type, string operations, object currentObject)
		{
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
			ElrivioArgumentException.ThrowIfNull(currentObject, nameof(currentObject));
			return HasPermissionInSecuritySystem(objectSpace, type, operations, currentObject, default);
		}

		public static bool HasPermission(IObjectSpace objectSpace, Type type, string operations, object currentObject, string member)
		{
			ElrivioArgumentException.ThrowIfNull(objectSpace, nameof(objectSpace));
			ElrivioArgumentException.ThrowIfNull(currentObject, nameof(currentObject));
			ElrivioArgumentException.ThrowIfNull(member, nameof(member));
			return HasPermissionInSecuritySystem(objectSpace, type, operations, currentObject, member);
		}

		/// <summary>
		/// Core check used by the SetActive, SetEnabled and view handlers. It returns true for a
		/// system administrator; otherwise it requires every listed operation to be granted.
		/// </summary>
		private static bool HasPermissionInSecuritySystem(IObjectSpace objectSpace, Type type, string operations, object currentObject, string member)
		{
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(operations, nameof(operations));
			ElrivioArgumentException.ThrowIfNull(type, nameof(type));

			if (IsCurrentUserSystemAdministrator) {return true;}

			// Empty segments are dropped, so "Read;;Write" means two operations. A string made
			// only of separators, such as ";;", yields none and the result is false.
			string[] ops = operations.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			bool result = (ops.Length > 0);

			//Je voláno SecuritySystem.IsGranted metoda nezbytně tolikrát, kolik existuje operací.
			if (result)
			{
				// Example: "Read;Navigate" with Read denied makes IsGranted return false for Read.
				// The loop still visits Navigate, but the guard below skips the call, so only one
				// request is made.
				foreach (string operation in ops)
				{
					if (result)
					{
						result = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, type, operation, currentObject, member));
					}
				}
			}
			return result;
		}
		//-------------------------------------------------------------------------------

		public static bool HasWritePermission(Type targetType)
		{
			ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));
			bool result = true;
			// Type-level request with no object space, object or member, so it answers whether
			// Write is granted for the type as a whole.
			if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(default(IObjectSpace), targetType, "Write", default, default)); }
			return result;
		}

		public static bool HasWritePermission(IObjectSpace objectSpace, object currentObject)
		{
			return HasWritePermission(objectSpace, currentObject, default);
		}

		/// <summary>
		/// A null object gives false before any security call; otherwise the request uses the
		/// object's runtime type rather than a declared type.
		/// </summary>
		public static bool HasWritePermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			bool result = false;
			if (currentObject != default)
			{
				result = true;
				if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, currentObject.GetType(), "Write", currentObject, member)); }
			}
			return result;
		}
		//--------------------------------------------------------------------------------

		public static bool HasCreatePermission(Type? targetType)
		{
			// Same pattern as the type-level write check: administrators pass, and everyone else
			// depends on a type-wide Create grant.
			ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));
			bool result = true;
			if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(default(IObjectSpace), targetType, "Create", default, default)); }
			return result;
		}

		public static bool HasCreatePermission(IObjectSpace objectSpace, object currentObject)
		{
			return HasCreatePermission(objectSpace, currentObject, default);
		}

		/// <summary>
		/// Null object means false. For a non-null object the runtime type, the object and the
		/// optional member are sent in one Create request.
		/// </summary>
		public static bool HasCreatePermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			bool result = false;
			if (currentObject != default)
			{
				result = true;
				if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, currentObject.GetType(), "Create", currentObject, member)); }
			}
			return result;
		}
		//--------------------------------------------------------------------------------

		public static bool HasReadPermission(Type? targetType)
		{
			ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));

			// Any account type above DefaultUser passes here, not only the system administrator.
			// With no current user the lifted comparison on null is false, so the IsGranted
			// request decides.
			return (GetCurrentUser()?.AccountType > SecurityAccountType.DefaultUser) || SecuritySystem.IsGranted(new PermissionRequest(default(IObjectSpace), targetType, "Read", default, default))
				;
		}

		public static bool HasReadPermission(IObjectSpace? objectSpace, object currentObject)
		{
			return HasReadPermission(objectSpace, currentObject, default);
		}

		/// <summary>
		/// Overload resolution picks this one for IElrivioObject arguments, so their type comes
		/// from TypeInfo.Type instead of GetType().
		/// </summary>
		public static bool HasReadPermission(IObjectSpace objectSpace, IElrivioObject currentObject)
		{
			return HasReadPermission(objectSpace, currentObject, default);
		}

		/// <param name="member">Člen business objektu o který se jedná</param> 
		public static bool HasReadPermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			bool result = false;

			if (currentObject != default)
			{
				// The runtime type of the object is used as the requested type.
				return HasReadPermission(objectSpace, currentObject, currentObject.GetType(),  member);
			}
			return result;
		}

		/// <param name="member">Člen business objektu o který se jedná</param> 
		public static bool HasReadPermission(IObjectSpace objectSpace, IElrivioObject? currentObject, string? member)
		{
			bool result = false;
			if (currentObject != default)
			{
				// The type is taken from the object's type info rather than from GetType().
				return HasReadPermission(objectSpace, currentObject, currentObject.TypeInfo.Type, member);
			}
			return result;
		}

		/// <param name="member">Člen business objektu o který se jedná</param> 
		public static bool HasReadPermission(IObjectSpace objectSpace, object currentObject, Type currentObjectType, string? member)
		{
			bool result = false;
			if (currentObject != default)
			{
				result = true;
				if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, currentObjectType, "Read", currentObject, member)); }
			}
			return result;
		}
		//--------------------------------------------------------------------------------

		public static bool HasDeletePermission(Type? targetType)
		{
			ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));
			bool result = true;
			if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(default(IObjectSpace), targetType, "Delete", default, default)); }
			return result;
		}

		public static bool HasDeletePermission(IObjectSpace objectSpace, object currentObject)
		{
			return HasDeletePermission(objectSpace, currentObject, default);
		}

		/// <summary>
		/// Null object gives false; otherwise administrators pass and everyone else needs a Delete
		/// grant on the object's runtime type.
		/// </summary>
		public static bool HasDeletePermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			bool result = false;
			if (currentObject != default)
			{
				result = true;
				if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, currentObject.GetType(), "Delete", currentObject, member)); }
			}
			return result;
		}
		//--------------------------------------------------------------------------------

		public static bool HasNavigatePermission(Type? targetType)
		{
			ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));

			// Administrators pass here by the SystemAdministrator rule, unlike the type-level read
			// check, which also accepts other non-default account types.
			return IsCurrentUserSystemAdministrator || SecuritySystem.IsGranted(new PermissionRequest(default(IObjectSpace), targetType, "Navigate", default, default));
		}

		public static bool HasNavigatePermission(IObjectSpace objectSpace, object currentObject)
		{
			return HasNavigatePermission(objectSpace, currentObject, default);
		}

		/// <summary>
		/// Returns false for a null object and otherwise asks for Navigate on the object,
		/// optionally narrowed to the member.
		/// </summary>
		public static bool HasNavigatePermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			bool result = false;
			if (currentObject != default)
			{
				result = true;
				if (!IsCurrentUserSystemAdministrator) { result = SecuritySystem.IsGranted(new PermissionRequest(objectSpace, currentObject.GetType(), "Navigate", currentObject, member)); }
			}
			return result;
		}
		//--------------------------------------------------------------------------------

		public static bool HasReadWritePermission(Type? targetType)
		{
			ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));
			// Short-circuits: Write is not requested when Read is already denied.
			return HasReadPermission(targetType) && HasWritePermission(targetType);
		}

		public static bool HasReadWritePermission(IObjectSpace objectSpace, object currentObject)
		{
			return HasReadWritePermission(objectSpace, currentObject, default);
		}

		public static bool HasReadWritePermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			// Both halves return false for a null object, so the combined check is also false for
			// null.
			return HasReadPermission(objectSpace, currentObject, member) && HasWritePermission(objectSpace, currentObject, member);
		}
		//--------------------------------------------------------------------------------
		public static bool HasCRUDPermission(Type targetType)
		{
			// Evaluated left to right and stops at the first denial, for example skipping the
			// Write and Delete requests when Read fails.
			return HasCreatePermission(targetType) && HasReadPermission(targetType) && HasWritePermission(targetType) && HasDeletePermission(targetType);
		}

		public static bool HasCRUDPermission(IObjectSpace objectSpace, object currentObject)
		{
			return HasCRUDPermission(objectSpace, currentObject, default);
		}

		/// <param name="member">Člen business objektu o který se jedná</param> 
		public static bool HasCRUDPermission(IObjectSpace objectSpace, object currentObject, string? member)
		{
			// Unlike the individual object checks, which return false for null, a null object
			// throws here.
			ElrivioArgumentException.ThrowIfNull(currentObject, nameof(currentObject));
			return HasCreatePermission(objectSpace, currentObject, member) &&
				HasReadPermission(objectSpace, currentObject, member) &&
				HasWritePermission(objectSpace, currentObject, member) &&
				HasDeletePermission(objectSpace, currentObject, member);
		}

		/// <summary>
		/// A blank code returns false without consulting the user; a missing current user also
		/// gives false.
		/// </summary>
		public static bool HasCurrentUserRole(string code)
		{
			bool result = false;
			if (!String.IsNullOrWhiteSpace(code))
			{
				result = GetCurrentUser()?.HasRole(code) ?? false;
			}
			return result;
		}

		public static bool HasCurrentUserAnyRole(params string[] codes)
		{
			// A missing current user gives false; the codes themselves are passed through
			// unchecked.
			return GetCurrentUser()?.HasAnyRole(codes) ?? false;
		}

		public static bool HasCurrentUserAnyRole(IEnumerable<string> codes)
		{
			return GetCurrentUser()?.HasAnyRole(codes) ?? false;
		}
		//--------------------------------------------------------------------------------

		public static bool HasActionPermission(this ActionBase action)
		{
			ElrivioArgumentException.ThrowIfNull(action, nameof(action));
			if (action is IElrivioXafAction Xaf_action)
			{
				if (Xaf_action.GeneralOptions.SecurityMode == SecurityMode.NoSecurityCheck)
				{
					return true;
				}
				else if (Xaf_action.GeneralOptions.SecurityMode == SecurityMode.SysAdmin)
				{
					return GetCurrentUser() is PermissionPolicyUser currentUser && currentUser.AccountType == SecurityAccountType.SystemAdministrator;
				}
			}
			return HasActionPermission(action.Id);
		}
		/// <summary>
		/// Every account type other than DefaultUser passes. A default user passes only when the
		/// user object implements IUserWithActionPermissions and grants this action id. Without a
		/// PermissionPolicyUser the result is false.
		/// </summary>
		private static bool HasActionPermission(string actionId) => GetCurrentUser() is PermissionPolicyUser currentUser ? (currentUser.AccountType != SecurityAccountType.DefaultUser || currentUser is IUserWithActionPermissions actionPermissionsObj && actionPermissionsObj.HasActionPermission(actionId)) : default;
		public static void ActivateForSystemAccountUserOnly(ActionBase action)
		{
			// Uses its own Active key, so it combines with the action-permission entry instead of
			// replacing it.
			action.Active.SetItemValue("Security - Only For System Account", GetCurrentUser() is PermissionPolicyUser currentUser && currentUser.AccountType == SecurityAccountType.SystemAdministrator);
		}
		//--------------------------------------------------------------------------------

		private static void InitializeViewEvents(View view, ActionBase action, Type type, string operations, string? member)
		{
			ElrivioArgumentException.ThrowIfNull(view, nameof(view));
			ElrivioArgumentException.ThrowIfNull(action, nameof(action));
			ElrivioArgumentException.ThrowIfNull(type, nameof(type));
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(operations, nameof(operations));
			switch (view)
			{
				case ListView listView:
					// Fires on every selection change and re-evaluates all selected objects
					// against the captured operations.
					listView.SelectionChanged += (_, _) => ListView_SelectionChanged(listView, new ActionSecurityEventArgs
					{
						Action = action,
						Type = type,
						Operations = operations,
						Member = member
					});
					listView.Disposing += ListView_Disposing;
					break;
				case DetailView detailView:
					// Fires when the detail view's current object is replaced, for example when
					// moving to another record.
					detailView.CurrentObjectChanged += (_, _) => DetailView_CurrentObjectChanged(detailView, new ActionSecurityEventArgs
					{
						Action = action,
						Type = type,
						Operations = operations,
						Member = member
					});
					detailView.Disposing += DetailView_Disposing;
					break;
				default:
					throw new NotSupportedException("Metodu InitializeViewEvents lze volat pouze nad poheldy ListView a Detail View");
			}
		}

		/// <summary>
		/// Runs when the detail view is being disposed; the cast requires that the sender is a
		/// DetailView.
		/// </summary>
		private static void DetailView_Disposing(object sender, CancelEventArgs e)
		{
			DetailView detailView = (DetailView)sender;
			detailView.CurrentObjectChanged -= DetailView_CurrentObjectChanged;
			detailView.Disposing -= DetailView_Disposing;
		}
		/// <summary>
		/// Uses detailView.CurrentObject directly. It writes under the same key as
		/// SetEnabledBySecuritySystem, because both pass no object to ComposeMessage, so it
		/// replaces that Enabled entry instead of adding one.
		/// </summary>
		private static void DetailView_CurrentObjectChanged(object sender, EventArgs e)
		{
			ActionSecurityEventArgs args = (ActionSecurityEventArgs)e;
			DetailView detailView = (DetailView)sender;
			bool isEnabled = HasPermissionInSecuritySystem(detailView.ObjectSpace, args.Type, args.Operations, detailView.CurrentObject, args.Member);
			//answers the question "What is granted?"
			args.Action.Enabled.SetItemValue(ComposeMessage("PermissionHelper.SetEnabledBySecurity: ", args.Type, args.Operations, default, args.Member), isEnabled);
		}
		/// <summary>
		/// Runs when the list view is being disposed; the cast requires that the sender is a
		/// ListView.
		/// </summary>
		private static void ListView_Disposing(object sender, CancelEventArgs e)
		{
			ListView listView = (ListView)sender;
			listView.SelectionChanged -= ListView_SelectionChanged;
			listView.Disposing -= ListView_Disposing;
		}
		/// <summary>
		/// The action is enabled only when every selected object passes. With nothing selected the
		/// loop does not run and the action is disabled.
		/// </summary>
		private static void ListView_SelectionChanged(object sender, EventArgs e)
		{
			//conditions for var 'result' are overridden in the foreach loop below
			// ReSharper disable once InitializerOnNormalLocalVariableIsNotRequired
			// ReSharper disable once RedundantAssignment
			bool result = false;
			ActionSecurityEventArgs args = (ActionSecurityEventArgs)e;
			ListView listView = (ListView)sender;
			// The key is built once before the loop and matches the key written by
			// SetEnabledBySecuritySystem for the same type, operations and member.
			string message = ComposeMessage("PermissionHelper.SetEnabledBySecurity: ", args.Type, args.Operations, default, args.Member);

			foreach (object? item in listView.GetSelectedObjects())
			{
				result = HasPermissionInSecuritySystem(listView.ObjectSpace, args.Type, args.Operations, item, args.Member);
				if (!result)
				{
					//NOTE: after setting var 'result' to false for the first time, the cycle should be interrupted (as written in other PermissionHelper methods)
					break;
				}
			}
			args.Action.Enabled.SetItemValue(message, result);
		}

		/// <summary>
		/// Builds the list key from the method prefix, operations, type and which optional parts
		/// are present. The object's identity is not included, only whether one was given. Example:
		/// "Read;Write" on type X with member Name and no object gives
		/// "PermissionHelper.SetEnabledBySecurity: Has permission Read;Write for the type
		/// X-full-name and the member Name".
		/// </summary>
		private static string ComposeMessage(string method, Type type, string operations, object? currentObject, string? member)
		{
			if (currentObject == default && member == default)
			{
				return $"{method}Has permission {operations} for the type {type.FullName}";
			}
			if (currentObject == default)
			{
				return $"{method}Has permission {operations} for the type {type.FullName} and the member {member}";
			}
			if (member == default)
			{
				return $"{method}Has permission {operations} for the type {type.FullName} and current object";
			}
			return $"{method}Has permission {operations} for the type {type.FullName} and current object and the member {member}";
		}
		//--------------------------------------------------------------------------------

		private static readonly string[] separator = [";"];

		/// <summary>
		/// Carries the settings captured when the handlers were attached to the shared static
		/// handlers, which read them back by casting the event arguments.
		/// </summary>
		private sealed class ActionSecurityEventArgs : EventArgs
		{
			public ActionBase? Action { get; set; }
			public Type? Type { get; set; }
			public string? Operations { get; set; }
			public string? Member { get; set; }
		}
	}
}
