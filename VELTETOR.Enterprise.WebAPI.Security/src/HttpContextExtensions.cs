/*
 * Builds the claims principal for an authenticated API user and keeps a copy of that user in the
 * request's Items, so later code in the same request can read it back through GetCurrentApiUser.
 */
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using System.Security.Principal;

namespace VELTETOR.Enterprise
{
	public static class HttpContextExtensions
	{
		private const string CurrentUserKeyInContextItems = "ElrivioWebApiCurrentUser";

		internal static ClaimsPrincipal ProcessCurrentApiUser(this HttpContext context, Microsoft.AspNetCore.Authentication.AuthenticationScheme scheme, IWebApiUser user)
		{
			var claims = new Claim[] {
				new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", user.Id.ToString()),
				new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.UserName),
			};
			var ci = new ClaimsIdentity(claims, scheme.Name, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", "http://schemas.microsoft.com/ws/2008/06/identity/claims/role");
			var cp = new ClaimsPrincipal(ci);
			// The principal carries two identities: the claims-based one built above,
			// authenticated under the scheme's name, and the one the user itself produces.
			cp.AddIdentity(user.ToIdentity(true));
			// A principal already on the context is left in place; the built one is still returned
			// to the caller.
			if (context.User == null)
				context.User = cp;
			// A copy is stored, not the passed instance; GetCurrentApiUser returns null when the
			// context is null, nothing was stored, or the stored value is not an IWebApiUser.
			context.Items[CurrentUserKeyInContextItems] = user.Copy();
			return cp;
		}
		public static IWebApiUser GetCurrentApiUser(this HttpContext context)
		{
			if (context != null)
			{
				context.Items.TryGetValue(CurrentUserKeyInContextItems, out var user);
				return user as IWebApiUser;
			}
			return null;
		}
	}
}
