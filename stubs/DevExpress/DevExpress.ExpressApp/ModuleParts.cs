// Stands in for XAF pieces of the security and reports modules that the platform-neutral Elrivio layer derives from
// or calls (SecurityModule with its change-password-on-logon action, ChangePasswordOnLogonParameters,
// ISupportChangePasswordOption, LastAdminController; ReportServiceController, CopyPredefinedReportsController), written
// from this project's callers.
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.Security
{
    /// <summary>An authentication that tells whether users may change their passwords.</summary>
    public interface ISupportChangePasswordOption
    {
        bool IsSupportChangePassword { get; }
    }

    /// <summary>The new password (twice) a user gives when the password must be changed at logon.</summary>
    public class ChangePasswordOnLogonParameters : INotifyPropertyChanged
    {
        private string newPassword;
        private string confirmPassword;

        public event PropertyChangedEventHandler PropertyChanged;

        [PasswordPropertyText(true)]
        public string NewPassword
        {
            get => newPassword;
            set
            {
                newPassword = value;
                RaisePropertyChanged(nameof(NewPassword));
            }
        }

        [PasswordPropertyText(true)]
        public string ConfirmPassword
        {
            get => confirmPassword;
            set
            {
                confirmPassword = value;
                RaisePropertyChanged(nameof(ConfirmPassword));
            }
        }

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Lets a handler change the password itself (Handled).</summary>
    public class CustomChangePasswordOnLogonEventArgs : HandledEventArgs
    {
        public CustomChangePasswordOnLogonEventArgs(object logonPasswordParameters)
        {
            LogonPasswordParameters = logonPasswordParameters;
        }

        public object LogonPasswordParameters { get; }
    }

    /// <summary>The security module: its change-password-on-logon action and the hook to change a password.</summary>
    /// <summary>Which of its types the security module exports to the application.</summary>
    public enum UsedExportedTypes
    {
        All,
        None,
        Custom
    }

    public sealed class SecurityModule : ModuleBase
    {
        /// <summary>Which of its types the security module exports; set before the application is set up.</summary>
        public static UsedExportedTypes UsedExportedTypes { get; set; }

        public SecurityModule()
        {
            ChangePasswordOnLogonAction = new PopupWindowShowAction { Id = "ChangePasswordOnLogon" };
            // Accepting the popup changes the password through the hook.
            ChangePasswordOnLogonAction.Execute += (sender, e) => OnCustomChangePasswordOnLogon(e.PopupWindowViewCurrentObject);
        }

        public PopupWindowShowAction ChangePasswordOnLogonAction { get; }

        public event EventHandler<CustomChangePasswordOnLogonEventArgs> CustomChangePasswordOnLogon;

        /// <summary>Raises CustomChangePasswordOnLogon; true when a handler changed the password.</summary>
        public bool OnCustomChangePasswordOnLogon(object parameters)
        {
            var args = new CustomChangePasswordOnLogonEventArgs(parameters);
            CustomChangePasswordOnLogon?.Invoke(this, args);
            return args.Handled;
        }
    }

    /// <summary>Keeps the last administrator from losing the administrative rights.</summary>
    public class LastAdminController : ViewController
    {
    }
}

namespace DevExpress.ExpressApp.ReportsV2
{
    /// <summary>Shows reports for the view's objects.</summary>
    public class ReportServiceController : ViewController
    {
        /// <summary>Raised with the report to show; the stand-in has no preview window.</summary>
        public event EventHandler<ReportPreviewEventArgs> PreviewRequested;

        public virtual void ShowPreview(string reportContainerHandle) =>
            PreviewRequested?.Invoke(this, new ReportPreviewEventArgs(reportContainerHandle));

        public virtual void ShowPreview(string reportContainerHandle, global::DevExpress.Data.Filtering.CriteriaOperator criteria) =>
            PreviewRequested?.Invoke(this, new ReportPreviewEventArgs(reportContainerHandle));
    }

    public class ReportPreviewEventArgs : EventArgs
    {
        public ReportPreviewEventArgs(string reportContainerHandle)
        {
            ReportContainerHandle = reportContainerHandle;
        }

        public string ReportContainerHandle { get; }
    }

    /// <summary>Copies a predefined report into an editable one.</summary>
    public class CopyPredefinedReportsController : ViewController
    {
    }
}

namespace DevExpress.ExpressApp
{
    public static class ModuleListExtensions
    {
        /// <summary>The first module of the type; null when the list has none.</summary>
        public static ModuleBase FindModule(this ModuleList modules, Type moduleType) => modules.FirstOrDefault(moduleType.IsInstanceOfType);

        public static T FindModule<T>(this ModuleList modules) where T : ModuleBase => modules.OfType<T>().FirstOrDefault();
    }
}
