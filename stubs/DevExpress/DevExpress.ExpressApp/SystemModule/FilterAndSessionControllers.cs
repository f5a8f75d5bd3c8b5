// Stands in for more XAF system controllers that the WinForms module derives from or looks up (FilterController,
// LogoffController, DiagnosticInfoController, ResetViewSettingsController), written from this
// project's callers (027 Elrivio* controllers, StoredViewControllerHandler). The actions do their work on the frame's
// view and the application.
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>Which members the full-text search of a list view looks in.</summary>
    public enum FullTextSearchTargetPropertiesMode { AllSearchableMembers, VisibleColumns }

    /// <summary>Filters the list view's objects.</summary>
    public class FilterController : ViewController
    {
        public FilterController()
        {
            TargetViewType = ViewType.ListView;
        }

        public FullTextSearchTargetPropertiesMode FullTextSearchTargetPropertiesMode { get; set; }
    }

    /// <summary>Logs the current user off the application.</summary>
    public class LogoffController : WindowController
    {
        public LogoffController()
        {
            LogoffAction = new SimpleAction(this, "Logoff", "Security");
            LogoffAction.Execute += (sender, e) => Logoff();
        }

        public SimpleAction LogoffAction { get; }

        protected virtual void Logoff() => Application?.LogOff();
    }

    /// <summary>Offers the diagnostic information of the application as the items of one action.</summary>
    public class DiagnosticInfoController : WindowController
    {
        public DiagnosticInfoController()
        {
            DiagnosticInfo = new SingleChoiceAction(this, "DiagnosticInfo", PredefinedCategory.Tools) { ItemType = SingleChoiceActionItemType.ItemIsOperation };
        }

        public SingleChoiceAction DiagnosticInfo { get; }
    }

    /// <summary>Puts the view's settings back: the view reads its objects again.</summary>
    public class ResetViewSettingsController : ViewController
    {
        public ResetViewSettingsController()
        {
            ResetViewSettingsAction = new SimpleAction(this, "ResetViewSettings", PredefinedCategory.View);
            ResetViewSettingsAction.Execute += (sender, e) => View?.Refresh();
        }

        public SimpleAction ResetViewSettingsAction { get; }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>The dialog controller of a popup that picks objects to link to a collection.</summary>
    public class LinkDialogController : DialogController
    {
    }
}
