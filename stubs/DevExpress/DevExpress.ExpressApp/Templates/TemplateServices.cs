// Stands in for the services a DevExpress.ExpressApp.Templates window template offers (ISupportStoreSettings,
// ISupportUpdate, ISupportViewChanged with TemplateViewChangedEventArgs, IActionControlsSite), written from this
// project's callers (the main ribbon form): a template keeps its settings in a template node of the model, can be
// updated in one go, tells when its view changes and lists the action controls it holds.
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates.ActionControls;

namespace DevExpress.ExpressApp.Templates
{
    /// <summary>A template that keeps its state in a template node of the model.</summary>
    public interface ISupportStoreSettings
    {
        void SetSettings(IModelTemplate settings);

        void ReloadSettings();

        void SaveSettings();

        event EventHandler SettingsReloaded;
    }

    /// <summary>A template whose changes can be made in one go.</summary>
    public interface ISupportUpdate
    {
        void BeginUpdate();

        void EndUpdate();
    }

    /// <summary>A template that tells when it shows another view.</summary>
    public interface ISupportViewChanged
    {
        event EventHandler<TemplateViewChangedEventArgs> ViewChanged;
    }

    public class TemplateViewChangedEventArgs : EventArgs
    {
        public TemplateViewChangedEventArgs(View view)
        {
            View = view;
        }

        public View View { get; }
    }

    /// <summary>A template holding action controls in containers by category.</summary>
    public interface IActionControlsSite
    {
        IEnumerable<IActionControlContainer> ActionContainers { get; }

        IEnumerable<IActionControl> ActionControls { get; }

        IActionControlContainer DefaultContainer { get; }
    }
}
