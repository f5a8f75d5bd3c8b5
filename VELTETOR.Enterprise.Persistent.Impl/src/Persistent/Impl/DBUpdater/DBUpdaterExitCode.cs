/*
 * Process exit codes of the database updater; zero means the update completed.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.DBUpdater
{
    public enum DBUpdaterExitCode
    {
        UpdateCompleted = 0,
        UpdateError = 1,
        UpdateNotNeeded = 2,
        SuccessWithWarnings = 3,
        Failure = UpdateError
    }
}
