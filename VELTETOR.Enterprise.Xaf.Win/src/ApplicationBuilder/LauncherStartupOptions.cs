/*
 * Collects callbacks to run against a BaseWinApplication; the list is readable only inside the
 * assembly, so outside callers can only add.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationBuilder
{
    public class LauncherStartupOptions
    {
        internal List<Action<BaseWinApplication>> StartActions { get; }

        public LauncherStartupOptions()
        {
            StartActions = new List<Action<BaseWinApplication>>();
        }

        /// <summary>
        /// Null actions are ignored, so the list never holds null; duplicates are kept in insertion
        /// order.
        /// </summary>
        public void AddStartAction(Action<BaseWinApplication> action)
        {
            if (action != null)
            {
                StartActions.Add(action);
            }
        }
    }
}
