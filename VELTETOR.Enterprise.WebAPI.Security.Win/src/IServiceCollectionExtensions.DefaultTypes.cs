using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Services;
using VELTETOR.Enterprise.WebAPI.Security.Win.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;

namespace VELTETOR.Enterprise
{
	public static partial class IServiceCollectionExtensions
	{
		/// <summary>
		/// Windows variant of AddElrivioApiAuthentication: defines the SSO identity resolver (the
		/// identity that Negotiate authenticated for the current request, and the domain name
		/// through Active Directory) and adds the Negotiate service to the authentication services
		/// (Basic and Bearer when none are given), then registers the rest through
		/// AddElrivioApiAuthentication. Negotiate itself is added there when
		/// iisSettings:windowsAuthentication is on.
		/// </summary>
		public static IServiceCollection AddElrivioWindowsApiAuthentication<UserProviderType, WebApiSecurityConfiguration>(this IServiceCollection services, params Type[] authenticationServiceImplementationTypes)
			where UserProviderType : IUsersRepository
			where WebApiSecurityConfiguration : IElrivioWebApiSecurityConfiguration
		{
			// The accessor reads the request of the current call flow, so the logon that the
			// Negotiate service starts sees that request's caller.
			var httpContextAccessor = new HttpContextAccessor();
			SsoIdentityResolver.SetInstance(new SsoIdentityResolver
			{
				GetIdentity = () => httpContextAccessor.HttpContext?.User?.Identity,
				GetDomainNameForDirectoryContext = domainName => Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainName)).Name,
			});

			var types = authenticationServiceImplementationTypes is { Length: > 0 }
				? authenticationServiceImplementationTypes
				: [typeof(WebApiBasicAuthenticationService), typeof(WebApiBearerAuthenticationService)];
			if (!types.Contains(typeof(WebApiNegotiateAuthenticationService)))
				types = [.. types, typeof(WebApiNegotiateAuthenticationService)];
			return services.AddElrivioApiAuthentication<UserProviderType, WebApiSecurityConfiguration>(types);
		}
	}
}
