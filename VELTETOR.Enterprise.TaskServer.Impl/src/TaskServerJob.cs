using System;
using System.Text;
using System.Threading.Tasks;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.TaskServer;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.TaskServer.Impl
{
    /// <summary>
    /// Base for jobs that need the service account. Before each run it makes sure "system" is the
    /// logged-in user.
    /// </summary>
    public abstract class TaskServerJob : BaseJob
    {
        private static readonly object TaskServerCheckLock = new object();

        public IUnitOfWorkFactory UnitOfWorkFactory => TaskServerServiceImpl.UnitOfWorkFactory;

        /// <summary>
        /// Sealed so that every job goes through the login check. Subclasses implement
        /// ExecuteJobAsync instead.
        /// </summary>
        protected sealed override async Task ExecuteAsync(System.Threading.CancellationToken cancellationToken)
        {
            if (IsJobExecuteEnabled())
            {
                // A quick unlocked check first keeps the lock off the normal path. The recheck
                // inside the lock stops concurrent jobs from each logging in again.
                if (!CheckTaskServerLogin())
                {
                    // Lock to avoid other jobs to be executed while trying to re-login
                    lock (TaskServerCheckLock)
                    {
                        // Re-check the security under the lock
                        if (!CheckTaskServerLogin())
                        {
                            // A failed re-login is only logged, and the job below still runs.
                            RelogSystemUser();
                        }
                    }
                }

                // Runs outside the lock, so jobs only wait on each other during a re-login.
                await ExecuteJobAsync(UnitOfWorkFactory, cancellationToken);
            }
        }

        /// <summary>
        /// Both the inner and outer catch end in a log entry, so no exception ever leaves this
        /// method.
        /// </summary>
        private void RelogSystemUser()
        {
            try
            {
                try
                {
                    // Notice that the LogoutCurrentUser method cannot be called here
                    // because the next jobs in the queue would stop running!
                    // Instead, we directly login a new session with system user.
                    UnitOfWorkFactory.LoginSystemUser(DifferentUserLoggedAction.LogoutOtherInstancesOfSameUser);
                }
                catch (Exception ex)
                {
                    throw new TasksServerAuthenticationException("Error while re-logging TaskServer user!", ex);
                }
            }
            catch (Exception authenticationException)
            {
                Logger.LogError(authenticationException, "Error while trying to re-log TaskServer user!");
            }
        }

        /// <summary>
        /// Returns true only when the current user name is exactly "system". For an empty or other
        /// user name, it logs a critical message together with a security dump.
        /// </summary>
        protected virtual bool CheckTaskServerLogin()
        {
            bool isOk = false;

            try
            {
                // The security could not be set if the service or server has been restarted!
                string errorMessage = null;
                string securityMessage = null;
                string username = UnitOfWorkFactory.GetCurrentUsername();

                if (string.IsNullOrWhiteSpace(username))
                {
                    var securityInfo = GetDefaultSecurityInfo();
                    errorMessage = "User System is not logged in!";
                    securityMessage = securityInfo.ToString();
                }
                else if (username != "system")
                {
                    var securityInfo = GetDefaultSecurityInfo();
                    errorMessage = "User other than System is logged in! UserName: " + username;
                    securityMessage = securityInfo.ToString();
                }
                else
                {
                    isOk = true;
                }

                if (errorMessage != null)
                {
                    Logger.LogCritical(errorMessage + Environment.NewLine + securityMessage);
                }
            }
            catch (Exception ex)
            {
                // A failing check counts as not logged in, which triggers a re-login attempt.
                isOk = false;
                string errorMessage = $"Unexpected error in the {nameof(CheckTaskServerLogin)} method!";
                Logger.LogCritical(ex, errorMessage);
            }

            return isOk;
        }

        /// <summary>
        /// Builds a diagnostic dump for log entries. The details appear only when the factory is an
        /// ElrivioUnitOfWorkFactoryImpl; otherwise just the frame lines are written.
        /// </summary>
        private StringBuilder GetDefaultSecurityInfo()
        {
            StringBuilder message = new StringBuilder();
            message.AppendLine("----------- Security Info --------------");

            var uowFactory = UnitOfWorkFactory as ElrivioUnitOfWorkFactoryImpl;

            if (uowFactory != null)
            {
                message.AppendLine($"Security.UserId: {uowFactory.Security?.UserId}");
                message.AppendLine($"Security.IsAuthenticated: {uowFactory.Security?.IsAuthenticated}");
                message.AppendLine($"Security.IsLogoffEnabled: {uowFactory.Security?.IsLogoffEnabled}");
                message.AppendLine($"Security.Authentication: {uowFactory.Security?.Authentication}");

                if (uowFactory.Security?.Authentication != null)
                {
                    message.AppendLine($"Security.Authentication.IsLogoffEnabled: {uowFactory.Security.Authentication.IsLogoffEnabled}");
                }
            }

            message.AppendLine("----------------------------------------");
            return message;
        }

        protected abstract Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Override this method in order to disable executing of jobs, useful mostly for debugging purpose
        /// </summary>
        protected virtual bool IsJobExecuteEnabled() => true;
    }
}
