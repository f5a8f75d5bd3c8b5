/*
 * Opens a bound connection to an LDAP directory, reads the naming contexts from its root entry,
 * and builds a map from each partition cross-reference name to an LDAP path. Lookups then run
 * paged subtree searches for user objects, turning each entry that has an account name, mail and
 * display name into an LDAPUser in the caller's session and keeping only enabled ones. The
 * constructor creates and binds the single connection that every search reuses, and Dispose
 * releases it. Search errors are logged under the security section and rethrown.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using SearchOption = System.DirectoryServices.Protocols.SearchOption;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling.Authentication;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP
{
    /// <summary>
    /// Owns one LdapConnection for its whole lifetime; dispose it when the searches are done.
    /// </summary>
    public class LDAPBrowser : IDisposable
    {
        // Private properties

        // ----------------------------------------------------------------------------
        private Dictionary<string, string> DictDomain2LDAPPath { get; set; } = null!;
        /// <summary>
        /// Kept for LDAPPath, which reads host and port from it.
        /// </summary>
        private ILDAPAuthenticationConfiguration Configuration { get; set; } = null!;
        /// <summary>
        /// Created and bound in Init, shared by all searches, and released and set to null by
        /// Dispose.
        /// </summary>
        private LdapConnection DirectoryConnection { get; set; } = null!;
        public string LDAPServiceName { get; private set; }
        /// <summary>
        /// Set only in Init from the root entry; the partition query is rooted under it.
        /// </summary>
        public string ConfigurationNamingContext { get; private set; }
        public string RootDomainNamingContext { get; private set; }
        public string LDAPPath
        {
            get
            {
                string? result = null;
                if (string.IsNullOrWhiteSpace(Configuration?.LDAPHost))
                {
                    result = @"LDAP://";
                }
                else
                {
                    result = $"LDAP://{Configuration.LDAPHost}:{Configuration.LDAPPort}/";
                }
                return result;
            }
        }

        // Constructors

        public LDAPBrowser(ILDAPAuthenticationConfiguration configuration)
        {
            // Rejects null before Init dereferences the configuration.
            ElrivioArgumentException.ThrowIfNull(configuration, nameof(configuration));
            Configuration = configuration;
            // Connects, binds and queries the directory inside the constructor, so a server that
            // cannot be reached or bound makes construction fail with the library's exception.
            Init();
        }

        private void Init()
        {
            DirectoryConnection = GetLdapConnection(Configuration);
            // Authenticates with the credential and auth type set in GetLdapConnection; both
            // queries below need the bound connection.
            DirectoryConnection.Bind();
            // An empty base DN with Base scope addresses the root entry (rootDSE), which publishes
            // the server's naming contexts and service name.
            var query = "";
            string filter = "(objectClass=*)";
            var propertiesToLoad = new[] {"configurationNamingContext", "rootDomainNamingContext", "ldapServiceName"};
            var SearchRequest = new SearchRequest(query, filter, SearchScope.Base, propertiesToLoad);
            var result = (SearchResponse)DirectoryConnection.SendRequest(SearchRequest);
            // Each value is the first one of its attribute on the single returned entry.
            ConfigurationNamingContext = result.Entries[0].Attributes["configurationNamingContext"][0].ToString();
            RootDomainNamingContext = result.Entries[0].Attributes["rootDomainNamingContext"][0].ToString();
            // Keeps only the text before the first colon: a value a:b becomes a.
            LDAPServiceName = result.Entries[0].Attributes["ldapServiceName"][0].ToString().Split(':')[0];

            // Cross-reference objects sit directly under CN=Partitions of the configuration
            // context, so a one-level search is enough.
            query = $"CN=Partitions,{ConfigurationNamingContext}";
            // systemFlags=3 is an equality match on the value 3, not a bit test.
            filter = "(&(objectcategory=crossRef)(systemFlags=3))";
            propertiesToLoad = new[] {"name", "nCName", "dnsRoot"};
            SearchRequest = new SearchRequest(query, filter, SearchScope.OneLevel, propertiesToLoad);
            result = (SearchResponse)DirectoryConnection.SendRequest(SearchRequest);
            DictDomain2LDAPPath = new Dictionary<string, string>();
            foreach (SearchResultEntry entry in result.Entries)
            {
                // Each crossRef entry must carry name, dnsRoot and nCName; the ! only silences
                // nullable warnings and adds no check.
                string name = entry.Attributes["name"][0].ToString()!;
                string dnsRoot = entry.Attributes["dnsRoot"][0].ToString()!;
                string nCName = entry.Attributes["nCName"][0].ToString()!;
                var path = LDAPPath + dnsRoot + "/" + nCName;
                // Add throws on a repeated name, so two cross-references with the same name make
                // construction fail.
                DictDomain2LDAPPath.Add(name, path);
            }
        }

        /// <summary>
        /// Appends the caller's filter unescaped as an extra AND term, so it must be a complete
        /// parenthesized filter or null; null adds nothing.
        /// </summary>
        public IEnumerable<LDAPUser> FindUsers(IElrivioSession session, string ldapBaseDN, string ldapFilter = null)
        {
            var filter = "(&(objectClass=user)(objectCategory=person)" + ldapFilter + ")";
            return FindUsersCore(session, ldapBaseDN, filter);
        }

        /// <summary>
        /// Looks up one user by sAMAccountName first and by userPrincipalName second, each with the
        /// escaped username, and takes the first enabled match.
        /// </summary>
        public LDAPUser FindUser(IElrivioSession session, string ldapBaseDN, string domain, string username, string ldapFilter = null)
        {
            // Try to find by sAMAccountName.
            var filter = $"(&(objectClass=user)(objectCategory=person)" +
                $"(sAMAccountName={EscapeLdapSearchFilter(username)}){ldapFilter})";
            // FirstOrDefault does not shorten the search, because FindUsersCore collects all pages
            // into a list before returning.
            var person = FindUsersCore(session, ldapBaseDN, filter).FirstOrDefault();

            // Try to find by userPrincipalName.
            if (person == null)
            {
                filter = $"(&(objectClass=user)(objectCategory=person)" +
                    $"(userPrincipalName={EscapeLdapSearchFilter(username)}){ldapFilter})";
                person = FindUsersCore(session, ldapBaseDN, filter).FirstOrDefault();
            }

            // Filter by domain path.
            if (domain == null || DictDomain2LDAPPath.ContainsKey(domain))
            {
                return person;
            }
            return null;
        }

        /// <summary>
        /// Runs one subtree search in pages of 300 and returns only entries that convert to an
        /// LDAPUser and report themselves enabled.
        /// </summary>
        private List<LDAPUser> FindUsersCore(IElrivioSession session, string baseDN, string filter)
        {
            var result = new List<LDAPUser>();
            byte[]? cookie = null;
            try
            {
                int pageSize = 300;
                string queryBaseDN;
                // A null base DN becomes the empty DN.
                if (baseDN == null)
                {
                    queryBaseDN = "";
                }
                else
                {
                    queryBaseDN = baseDN;
                }
                string queryFilter = filter;
                var searchScope = SearchScope.Subtree;
                var pageResultRequestControl = new PageResultRequestControl(pageSize);
                // DomainScope keeps the server from returning referrals to other domains.
                var searchOptionsControl = new SearchOptionsControl(SearchOption.DomainScope);
                // A null attribute list requests all attributes of each entry, which the
                // conversion then reads.
                var searchRequest = new SearchRequest(queryBaseDN, queryFilter, searchScope, null);
                searchRequest.Controls.Add(pageResultRequestControl);
                searchRequest.Controls.Add(searchOptionsControl);
                do
                {
                    if (cookie != null)
                        pageResultRequestControl.Cookie = cookie;

                    var searchResponse = (SearchResponse)DirectoryConnection.SendRequest(searchRequest);

                    foreach (SearchResultEntry searchResultEntry in searchResponse.Entries)
                    {
                        var pers = ConvertSearchResultToLDAPPersonCore(session, searchResultEntry);
                        if (pers != null)
                        {
                            if (pers.IsEnabled())
                            {
                                result.Add(pers);
                            }
                        }
                    }

                    // The response's page control carries the cookie for the next page; copying it
                    // into the request control makes the next SendRequest of the same request
                    // continue where this one ended.
                    foreach (DirectoryControl directoryControl in searchResponse.Controls)
                    {
                        if (directoryControl is PageResultResponseControl pageResultControl)
                        {
                            pageResultRequestControl.Cookie = pageResultControl.Cookie;
                            break;
                        }
                    }
                } while (pageResultRequestControl.Cookie?.Length != 0);
            }
            catch (Exception ex)
            {
                // Logs under the security section, then rethrows with a bare throw, so the caller
                // receives the original exception and stack trace.
                ElrivioLogger.Get(this).LogError(ElrivioLogSections.SECURITY, ex, "An error occurred during LDAP user search.");
                throw;
            }
            return result;
        }

        /// <summary>
        /// Builds an unbound connection; true marks the host as a fully qualified DNS name and
        /// false selects a connection-oriented TCP link rather than UDP. The caller must call Bind,
        /// as Init does.
        /// </summary>
        public static LdapConnection GetLdapConnection(ILDAPAuthenticationConfiguration configuration)
        {
            var result = new LdapConnection(new LdapDirectoryIdentifier(configuration.LDAPHost, configuration.LDAPPort, true, false));
            result.Credential = new System.Net.NetworkCredential(configuration.LDAPUser, configuration.LDAPPassword);
            result.AuthType = configuration.LDAPAuthenticationType.ConvertToAuthType();
            // LDAP version 3 is needed for the paging and search-option controls that
            // FindUsersCore attaches.
            result.SessionOptions.ProtocolVersion = 3;
            return result;
        }

        /// <summary>
        /// Converts only entries carrying all of samaccountname, mail and displayname; any entry
        /// missing one yields null and is skipped, so accounts without mail never appear in
        /// results.
        /// </summary>
        private LDAPUser? ConvertSearchResultToLDAPPersonCore(IElrivioSession session, SearchResultEntry result)
        {
            if (result.Attributes.Contains("samaccountname") && result.Attributes.Contains("mail") && result.Attributes.Contains("displayname"))
            {
                // The user object is created in the session passed to the search.
                var person = new LDAPUser(session.Session);
                person.InitializeBySearchResultEntry(result);
                return person;
            }
            else
            {
                return null;
            }
        }

        // ----------------------------------------------------------------------------

        private static string EscapeLdapSearchFilter(string searchFilter)
        {
            // Replaces backslash, asterisk, both parentheses, NUL and slash with a backslash plus
            // two hex digits so they match literally in the filter: a*b becomes a\2ab, and all
            // other characters pass unchanged.
            var escapedString = new System.Text.StringBuilder();
            for (int i = 0; i < searchFilter.Length; i++)
            {
                char c = searchFilter[i];
                switch (c)
                {
                    case (char)0x5c:
                        escapedString.Append("\\5c");
                        break;
                    case (char)0x2a:
                        escapedString.Append("\\2a");
                        break;
                    case (char)0x28:
                        escapedString.Append("\\28");
                        break;
                    case (char)0x29:
                        escapedString.Append("\\29");
                        break;
                    case (char)0x00:   // Null.
                        escapedString.Append("\\00");
                        break;
                    case (char)0x2f:   // Forward slash.
                        escapedString.Append("\\2f");
                        break;
                    default:
                        escapedString.Append(c);
                        break;
                }
            }

            return escapedString.ToString();
        }

        /// <summary>
        /// Disposes the connection once and sets it to null, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (DirectoryConnection != null)
            {
                DirectoryConnection.Dispose();
                DirectoryConnection = null!;
            }
            GC.SuppressFinalize(this);
        }
    }
}
