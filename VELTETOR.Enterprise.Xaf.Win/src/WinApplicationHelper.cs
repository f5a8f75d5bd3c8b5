/*
 * Holds static helpers for the Windows client. Two flags, IsLoggingOff and
 * IsTemporaryUserModelUsed, are process-wide switches read and written elsewhere. The helpers
 * apply a criteria string as a list editor filter and normalize filter text.
 */
using System;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;

using VELTETOR.Utils;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win
{
    public class WinApplicationHelper
    {
        public static bool IsLoggingOff
        {
            get;
            set;
        }

        public static bool IsTemporaryUserModelUsed
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false when the editor cannot filter, and true otherwise, even if the filter is
        /// only scheduled for later.
        /// </summary>
        public static bool SetFilterToListView(XafApplication application, ListView listView, string filterCriteria)
        {
            if (application == null)
            {
                throw new System.ArgumentNullException("application", LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_WinApplicationHelper_SetfilterCriteriaToListView_ApplicationNullException);
            }

            if (listView == null)
            {
                throw new System.ArgumentNullException("listView", LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_WinApplicationHelper_SetfilterCriteriaToListView_ListViewNullException);
            }

            // Runs the text through the session's ParseCriteria and turns it back into a string
            // before use. Empty or whitespace input becomes null, which also turns filtering off.
            string filter = !string.IsNullOrWhiteSpace(filterCriteria) ? listView.ObjectSpace.ToElrivioObjectSpace().ElrivioSession.ParseCriteria(filterCriteria).ToString() : null;
            if (listView.Editor is ISupportFilter supportFilter)
            {
                if (listView.Editor.Control == null)
                {
                    // Declared before the lambda so the handler can unsubscribe itself, making it
                    // run once when the editor's controls are created.
                    EventHandler controlsCreated = null;
                    controlsCreated = (sender, e) =>
                    {
                        ((ListEditor)sender).ControlsCreated -= controlsCreated;

                        ((ISupportFilter)sender).Filter = filter;
                        ((ISupportFilter)sender).FilterEnabled = !string.IsNullOrWhiteSpace(filter);
                    };
                    listView.Editor.ControlsCreated += controlsCreated;
                }
                else
                {
                    // First clears the filter and refreshes, then applies the new filter and
                    // refreshes again, so the object space is reloaded twice on this path.
                    supportFilter.Filter = null;
                    supportFilter.FilterEnabled = !string.IsNullOrWhiteSpace(filter);
                    listView.ObjectSpace.Refresh();

                    supportFilter.Filter = filter;
                    supportFilter.FilterEnabled = !string.IsNullOrWhiteSpace(filter);
                    listView.ObjectSpace.Refresh();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A null result from TrimToNull passes through as null. Otherwise every "!]" is replaced
        /// by "]", so "[Name!] = 'x'" becomes "[Name] = 'x'".
        /// </summary>
        public static string NormalizeFilterString(string filter)
        {
            filter = filter.TrimToNull();

            return filter?.Replace("!]", "]");
        }
    }
}
