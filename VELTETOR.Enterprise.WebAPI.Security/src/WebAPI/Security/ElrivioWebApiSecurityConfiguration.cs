/*
 * Default security configuration: both logon validation hooks do nothing, and every member is
 * virtual so a subclass can change scheme choice or add its own checks.
 */
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.WebAPI.Utils;
using Microsoft.AspNetCore.Http;
using System.Net.Http.Headers;

namespace VELTETOR.Enterprise.WebAPI.Security
{
	public class ElrivioWebApiSecurityConfiguration : IElrivioWebApiSecurityConfiguration
	{
		public virtual bool GetSSOStatus(HttpContext context)
		{
			// SSO counts as on only when the challenge scheme is Negotiate, which by default
			// happens only when running in-process under IIS.
			return DefaultChallengeScheme() == "Negotiate";
		}
		public virtual void ValidateUserOnLogon(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue)
		{
		}
		public virtual void ValidateUserOnSsoLogon(HttpContext context, IWebApiUser webApiUser)
		{
		}
		public virtual string DefaultChallengeScheme() 
		{
			if (RuntimeUtils.IsRunningInProcessIIS())
				return "Negotiate";
			return "Bearer";
		}
		public virtual string DefaultAuthenticateScheme() => "Bearer";
	}
}
