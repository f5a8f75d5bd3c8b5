/*
 * Registers the Web API authentication stack: security configuration, token and user repositories,
 * one or more IWebApiAuthenticationService implementations, a scheme handled by
 * WebApiAuthenticationHandler, optional Negotiate, an authorization policy and a global controller
 * filter. The non-generic overload fills in the default repository and configuration types. Two
 * temporary service providers are built during registration: the first reads IConfiguration, and
 * the second inspects the authentication services just added and resolves the security
 * configuration whose scheme names drive the rest of the setup. SsoIdentityResolver.Instance must
 * be set before this runs whenever a Negotiate service is registered.
 */
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.WebAPI.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.ActionFilters;
using VELTETOR.Enterprise.WebAPI.Security.Handlers;
using VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.WebAPI.Security.Services;
using VELTETOR.WebAPI.Providers;
using VELTETOR.WebAPI.Utils;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;
using System.Linq;

namespace VELTETOR.Enterprise
{
	public static class IServiceCollectionExtensions
	{
		/// <summary>
		/// Use this method to register all the services and dependencies used by IIS Authentication mechanism.
		/// </summary>
		/// <param name="services"></param>
		public static IServiceCollection AddElrivioApiAuthentication(this IServiceCollection services, params Type[] authenticationServiceImplementationTypes)
			=> AddElrivioApiAuthentication<ElrivioApiUsersRepository,  ElrivioWebApiSecurityConfiguration>(services, authenticationServiceImplementationTypes);

		/// <summary>
		/// Use this method to register all the services and dependencies used by IIS Authentication mechanism.
		/// </summary>
		/// <param name="services"></param>
		public static IServiceCollection AddElrivioApiAuthentication<UserProviderType, WebApiSecurityConfiguration>(this IServiceCollection services, params Type[] authenticationServiceImplementationTypes)
			where UserProviderType : IUsersRepository
			where WebApiSecurityConfiguration : IElrivioWebApiSecurityConfiguration
		{
			services.AddControllers();
			ApiFeatures.SetFeature("AuthenticationOperationsFeature", true);
			var defaultAuthenticateScheme = "Basic";
			var authenticationScheme = "Negotiate";
			// This provider is separate from the final container, so singletons it creates are not
			// the ones the application later receives.
			var sp = services.BuildServiceProvider();
			var configuration = sp.GetService<IConfiguration>();
			var isIISProcess = RuntimeUtils.IsRunningInProcessIIS();
			// Reads iisSettings:windowsAuthentication; a missing configuration, section or key
			// yields false.
			var isWindowsAuthenticationEnabled = configuration?.GetSection("iisSettings")?.GetValue<bool>("windowsAuthentication") ?? false; 
			var hasWindowsAuthenticationEnabled = isWindowsAuthenticationEnabled;
			var customSsoIdentityResolverDefined = SsoIdentityResolver.Instance != null;

			services.AddSingleton(typeof(IElrivioWebApiSecurityConfiguration), typeof(WebApiSecurityConfiguration));
			services.AddSingleton(typeof(IApiTokensRepository), typeof(ElrivioApiTokensRepository));
			services.AddSingleton(typeof(IUsersRepository), typeof(UserProviderType));
			// Caller-supplied types replace the defaults entirely; each must implement
			// IWebApiAuthenticationService, or an ArgumentException is thrown before any later
			// type in the list is registered.
			if (authenticationServiceImplementationTypes != null && authenticationServiceImplementationTypes.Length > 0)
			{
				foreach (var implType in authenticationServiceImplementationTypes)
				{
					if (!typeof(IWebApiAuthenticationService).IsAssignableFrom(implType))
						throw new ArgumentException($"{implType} does not implement {nameof(IWebApiAuthenticationService)}");
					services.AddSingleton(typeof(IWebApiAuthenticationService), implType);
				}
			}
			else
			{
				// With no types given, Basic and Bearer services are registered, so no Negotiate
				// service exists and the SSO check below cannot throw.
				services.AddSingleton(typeof(IWebApiAuthenticationService), typeof(WebApiBasicAuthenticationService));
				services.AddSingleton(typeof(IWebApiAuthenticationService), typeof(WebApiBearerAuthenticationService));
				defaultAuthenticateScheme = "Bearer";
				authenticationScheme = defaultAuthenticateScheme;
			}
			// Check if SSO authentication is registered
			sp = services.BuildServiceProvider();
			// Instantiates every registered authentication service to read its
			// AuthorizationScheme; a Negotiate service means SSO, which needs
			// SsoIdentityResolver.Instance to be set.
			var ssoRegistered = sp.GetServices<IWebApiAuthenticationService>().Any(i => i.AuthorizationScheme == "Negotiate");
			if (ssoRegistered && !customSsoIdentityResolverDefined)
				throw new InvalidOperationException($"SsoIdentityProvider is not defined! Make sure you call Windows variant of {nameof(AddElrivioApiAuthentication)} registration method.");
			// If the caller registered its own configuration before this call, that earlier
			// registration is the one picked, since FirstOrDefault takes the first in registration
			// order.
			var securityConfig = sp.GetServices< IElrivioWebApiSecurityConfiguration>().FirstOrDefault();
			services.AddHttpContextAccessor();
			var authBuilder = services.AddAuthentication((options) =>
			{
				options.DefaultAuthenticateScheme = securityConfig.DefaultAuthenticateScheme();
				options.DefaultChallengeScheme = securityConfig.DefaultChallengeScheme();
			})
				.AddScheme<AuthenticationSchemeOptions, WebApiAuthenticationHandler>(securityConfig.DefaultAuthenticateScheme(), null);
			// Negotiate is added only when the IIS setting enables Windows authentication and a
			// Negotiate service is also registered.
			if (hasWindowsAuthenticationEnabled && ssoRegistered)
				authBuilder.AddNegotiate();

			services.AddAuthorization(options =>
			{
				options.AddPolicy("DefaultAuthService", policy =>
				{
					// The policy demands an authenticated user under the same scheme the handler
					// is registered with.
					policy.AuthenticationSchemes.Add(securityConfig.DefaultAuthenticateScheme());
					policy.RequireAuthenticatedUser();
				});
			});
			// This second AddControllers call adds WebApiAgentFilterAttribute as a global filter
			// on every controller action.
			services.AddControllers(x => x.Filters.Add<WebApiAgentFilterAttribute>());
			return services;
		}
	}
}
