/*
 * Authenticates Web API requests under the Negotiate scheme by trusting an identity that the host
 * has already marked as authenticated, then mapping it to a repository user by account name. If
 * the name is not found, it calls WebApiAuthentication.AuthenticateUser with that name and an
 * empty password inside a short-lived unit-of-work factory, clears the repository cache and looks
 * the name up again. The result then goes through the configuration's SSO logon validation. Any
 * exception makes the method return null and logs a warning.
 */
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Services;
using VELTETOR.Enterprise.WebAPI.Security.Utils;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.WebAPI.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.WebAPI.Security.Win.Services
{
	public class WebApiNegotiateAuthenticationService : BaseAuthenticationService
	{
		public IUsersRepository UsersRepository { get; set; }
		public IElrivioDataLayerFactory DataLayerFactory { get; set; }

		public override string AuthorizationScheme => "Negotiate";

		public WebApiNegotiateAuthenticationService(ILogger<WebApiNegotiateAuthenticationService> logger, IElrivioWebApiSecurityConfiguration configuration, IUsersRepository usersProvider, IElrivioDataLayerFactory dataLayerFactory)
			: base(logger, configuration)
		{
			UsersRepository = usersProvider;
			DataLayerFactory = dataLayerFactory;
		}

		public override Task<IWebApiUser?> AuthenticateUserAsync(HttpContext context, AuthenticationHeaderValue authenticationHeaderValue)
		{
			IWebApiUser? webApiUser = null;

			// An unauthenticated or missing principal skips the lookup entirely, so the result is
			// null.
			if (context.User?.Identity?.IsAuthenticated == true)
			{
				try
				{
					// Only the sAMAccountName part of the extracted tuple is used, so the domain
					// is ignored when matching users.
					string? userName = context.User?.Identity.ExtractDomainAndsAMAccountName().sAMAccountName;

					webApiUser = UsersRepository.Users.FirstOrDefault(i => i.UserName==userName);

					if (webApiUser == null)
					{
						using (IUnitOfWorkFactory unitOfWorkFactory = DataLayerFactory.CreateUnitOfWorkFactory())
						{
							WebApiAuthentication.AuthenticateUser(unitOfWorkFactory, userName, String.Empty);
						}

						(UsersRepository as IApiCache)?.ResetCache();

						webApiUser = UsersRepository.Users.FirstOrDefault(i => i.UserName==userName);
					}

					// This runs even when both lookups failed and webApiUser is still null.
					SecurityConfiguration.ValidateUserOnSsoLogon(context, webApiUser);
				}
				catch (Exception e)
				{
					// Any failure, including one thrown during validation, discards the user found
					// so far.
					webApiUser = null;
					Logger.LogWarning(ElrivioLogSections.SECURITY, e, null);
				}
			}
			return Task.FromResult(webApiUser);

		}

		/// <summary>
		/// The body is empty, so this service adds no per-user check here.
		/// </summary>
		protected override void ValidateUser(HttpContext? context, IWebApiUser? user, AuthenticationHeaderValue authenticationHeaderValue)
		{
		}
	}
}
