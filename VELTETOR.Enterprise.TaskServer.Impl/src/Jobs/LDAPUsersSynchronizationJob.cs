/*
 * Quartz job that imports LDAP users into the permission-policy users when the stored
 * authentication configuration has both LDAP authentication and LDAP user synchronization turned
 * on. It loads that configuration and does the work in one unit of work, commits once at the end,
 * and logs either the run's duration or why the run was skipped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using JetBrains.Annotations;
using Quartz;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.Logging;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class LDAPUsersSynchronizationJob : TaskServerJob
    {
        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            // The configuration read, the import and the commit all share this single unit of
            // work.
            using(var uow = uowFactory.CreateUnitOfWork())
            {
                // The start time is taken before the configuration is loaded, so the logged
                // duration includes that load.
                var startUtc            = DateTimeProvider.UtcNow;
                var authenticationConfig = await SystemSetup.GetAuthenticationConfigurationAsync(uow);

                // Both flags must be true. If LDAP authentication is on but synchronization is
                // off, the job does nothing except log.
                if (authenticationConfig.IsLDAPAuthenticationEnabled && authenticationConfig.IsLDAPUsersSynchronizationEnabled)
                {
                    var importDlgObj = new ImportFromLDAPDialog(uow.Session);
                    importDlgObj!.LoadConfigurationProperties(authenticationConfig);
                    importDlgObj.LoadUsersFromLDAP();
                    // Synchronization runs only after the users have been loaded from LDAP using
                    // the configuration loaded just above, and changes are committed only once
                    // both steps have finished.
                    importDlgObj.SynchronizeLDAPUsersToPermissionPolicyUsers(null);

                    uow.CommitChanges();

                    // The elapsed time is rounded up to whole seconds, so a run of 2.3 s is logged
                    // as 3 s.
                    TimeSpan duration = TimeSpanUtils.Ceiling(DateTimeProvider.UtcNow - startUtc, TimeSpanRoundSegments.Seconds);

                    Logger.LogInformation(ElrivioLogSections.SECURITY, $"LDAP Users synchronization execution completed. Duration: {duration.ToTimeSpanExpression()}");
                }
                else 
                {
                    // Both flag values are logged, which shows which condition caused the skip.
                    Logger.LogInformation(ElrivioLogSections.SECURITY, $"LDAP Users synchronization execution skipped. Reason: " +
                        $"IsLDAPAuthenticationEnabled = {authenticationConfig.IsLDAPAuthenticationEnabled} " +
                        $"&& IsLDAPUsersSynchronizationEnabled = {authenticationConfig.IsLDAPUsersSynchronizationEnabled}.");
                }
                
            }
        }
    }
}
