// Stands in for DevExpress.XtraSplashScreen (wait forms shown while the application works), written from this
// project's callers: the wait form is a plain form shown without a second thread.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public class WaitForm : DevExpress.XtraEditors.XtraForm
    {
        public virtual void SetCaption(string caption) => Text = caption;
        public virtual void SetDescription(string description) { }
    }

    /// <summary>Shows one wait form at a time over the given parent form.</summary>
    public class SplashScreenManager
    {
        readonly WaitForm form;
        SplashScreenManager(WaitForm form) { this.form = form; }
        public static SplashScreenManager Default { get; private set; }

        public static SplashScreenManager ShowForm(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (Default != null)
            {
                if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("A wait form is already shown.");
                return Default;
            }
            var form = (WaitForm)Activator.CreateInstance(waitFormType);
            form.StartPosition = parentForm != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            form.Show(parentForm);
            return Default = new SplashScreenManager(form);
        }

        /// <summary>Shows the wait form as the five-argument overload does; the stand-in has no second thread to
        /// delay the form on, so it shows at once whatever the delay.</summary>
        public static SplashScreenManager ShowForm(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened, int pendingTimeout)
            => ShowForm(parentForm, waitFormType, useFadeIn, useFadeOut, throwExceptionIfAlreadyOpened);

        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            if (Default == null) { if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("No wait form is shown."); return; }
            Default.form.Close();
            Default = null;
        }

        public void SetWaitFormCaption(string caption) => form.SetCaption(caption);
        public void SetWaitFormDescription(string description) => form.SetDescription(description);
    }
}
