using VELTETOR.Enterprise.WebAPI.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.WebAPI.Security.Win.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;

namespace VELTETOR.Enterprise
{
	public static partial class IServiceCollectionExtensions
	{
		/// <summary>
		/// Overload that fixes the users repository to ElrivioApiUsersRepository and the security
		/// configuration to ElrivioWebApiSecurityConfiguration, passing the given authentication
		/// service types through unchanged.
		/// </summary>
		public static IServiceCollection AddElrivioWindowsApiAuthentication(this IServiceCollection services, params Type[] authenticationServiceImplementationTypes)
			=> services.AddElrivioWindowsApiAuthentication<ElrivioApiUsersRepository, ElrivioWebApiSecurityConfiguration>(authenticationServiceImplementationTypes);
	}
}
