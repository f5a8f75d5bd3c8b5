/*
 * Runs the database update for an XAF application from command-line arguments inside an
 * update-database scope, optionally shows the collected updater messages in a message box, and can
 * end the process with the result as its exit code. Quiet arguments suppress the message boxes,
 * and a null args array skips the update entirely.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Persistent.Impl.DBUpdater;
using System;
using System.Linq;

namespace VELTETOR.Enterprise
{
    public static class DBUpdaterExtension
    {
        private const string QuietLongConsoleParam = "-QUIET";
        private const string QuietShortConsoleParam = "-Q";

        public static bool IsUpdating { get; set; }

        public static DBUpdaterExitCode RunDBUpdater(this XafApplication xafApplication, string[] args, bool throwExceptionOutside, bool exitOnFinish = true, bool callApplicationSetup = true)
        {
            // Stays Failure when args is null, because the whole update block is skipped; in that
            // case this is also the value passed to Environment.Exit.
            DBUpdaterExitCode exitCode = DBUpdaterExitCode.Failure;

            bool showMsgBoxes = true;
            bool forceUpdate = true;

            if (args != null)
            {
                // Matches "-QUIET" or "-Q" in any letter case, so "-q" also turns the message
                // boxes off.
                if (args.Any(i => i.Equals(QuietLongConsoleParam, StringComparison.InvariantCultureIgnoreCase) || i.Equals(QuietShortConsoleParam, StringComparison.InvariantCultureIgnoreCase)))
                {
                    showMsgBoxes = false;
                }

                IsUpdating = true;

                using (xafApplication.ToElrivioXafApplication().UnitOfWorkFactory.CreateUpdateDatabaseScope())
                {
                    exitCode = DBUpdaterHelper.DBUpdaterUpdate(xafApplication, forceUpdate, throwExceptionOutside, callApplicationSetup);

                    if (showMsgBoxes)
                    {
                        string msg = DBUpdaterTracing.DBUpdaterMessages.ToString();
                        string title = exitCode.ToString();
                        if (exitCode == DBUpdaterExitCode.SuccessWithWarnings)
                        {
                            xafApplication.ShowWarning(msg, title);
                        }
                        else
                        {
                            xafApplication.ShowInfo(msg, title);
                        }
                    }
                }
            }

            // Environment.Exit ends the process here, so the return below is reached only when
            // exitOnFinish is false.
            if (exitOnFinish)
            {
                Environment.Exit((int)exitCode);
            }

            return exitCode;
        }
    }
}
