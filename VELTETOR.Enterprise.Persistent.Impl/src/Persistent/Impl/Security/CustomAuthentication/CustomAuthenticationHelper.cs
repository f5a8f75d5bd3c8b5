/*
 * Turns an identity name of the form DOMAIN\name into a domain and account-name pair. Only Windows
 * identities are parsed this way; any other identity gives an empty domain and its whole name.
 * GetUsername keeps just the account part of either result.
 */
using VELTETOR.Utils;
using System;
using System.Security.Principal;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication
{
    public static class CustomAuthenticationHelper
    {
        public static (string domain, string sAMAccountName) ExtractDomainAndsAMAccountName(string identityName)
        {
            string[] parts = identityName.Split('\\');
            // The name must contain exactly one backslash. "CORP\jdoe" gives ("CORP", "jdoe"),
            // "jdoe" and "A\B\c" throw, and "\jdoe" passes with an empty domain.
            if (parts.Length != 2)
            {
                throw new ArgumentException("User name \"" + identityName + "\" is not in correct format DOMAIN\\SAMACCOUNTNAME", "identityName");
            }

            string domain = parts[0];
            string sAMAccountName = parts[1];
            return (domain, sAMAccountName);
        }

        public static (string domain, string sAMAccountName) ExtractDomainAndsAMAccountName(this IIdentity identity)
        {
            ElrivioArgumentException.ThrowIfNull(identity, nameof(identity));


            if (identity is System.Security.Principal.WindowsIdentity)
            {
                return ExtractDomainAndsAMAccountName(identity.Name);
            }
            else
            {
                // A non-Windows name is not split, so any backslash in it stays in the returned
                // account name.
                return (string.Empty, identity.Name);
            }
        }

        public static string GetUsername(this IIdentity identity)
        {
            return ExtractDomainAndsAMAccountName(identity).sAMAccountName;
        }
    }
}
