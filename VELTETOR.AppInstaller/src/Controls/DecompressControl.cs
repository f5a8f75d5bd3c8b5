using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Installer.Controls
{
    /// <summary>
    /// Unpacks the installation package, the archive beside the installer named like it
    /// (VELTETOR.AppInstaller.zip), into the installer's folder, which gives the Deployment
    /// settings and the applications. The language can be chosen here already.
    /// </summary>
    public partial class DecompressControl : UserControl, IWizardControl
    {
        private readonly WizardTaskPage taskPage;

        public DecompressControl()
        {
            InitializeComponent();
            taskPage = new WizardTaskPage(this, () => WizardFrame.Of(ParentForm as DecompressForm), btnDecompress, null, lblOK, lblError, richTextBoxLog);
        }

        /// <summary>
        /// True once the package has been unpacked; the form's Next then opens the wizard.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectDecompress { get => taskPage.Done; set => taskPage.Done = value; }

        public void PageInit()
        {
            taskPage.PageInit(lblWelcomeText, "DecompressControl_lblWelcomeText_RTF");
        }

        /// <summary>
        /// The decompress form has a single page; it moves on by itself once unpacking succeeded.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            return new PagNextResult(isNext && IsCorrectDecompress);
        }

        /// <summary>
        /// The package archive: the installer's file name with the .zip extension.
        /// </summary>
        public static string GetPackageArchivePath()
        {
            return Path.ChangeExtension(Utils.GetInstallerFilePath(), ".zip");
        }

        private async void BtnDecompress_Click(object sender, EventArgs e)
        {
            // Nothing cancels the unpacking, so there is no cancelled text.
            await taskPage.RunAsync(async _ =>
            {
                string result = await Task.Run(() => Decompress(GetPackageArchivePath())).ConfigureAwait(true);

                // The settings exist only now; the wizard that follows needs them.
                SettingInstaller.Init(null);
                if (!RegistryManager.CheckRuntimeInstallation(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion))
                {
                    taskPage.Log(string.Format(LocalizationResource.DecompressControl_Log_NoNETSupportInstalled, SettingInstaller.NetVersion), LogMessageType.Warning);
                }

                return result;
            }, string.Empty, errorFormat: LocalizationResource.DecompressErr).ConfigureAwait(true);
        }

        /// <summary>
        /// Extracts every entry into the installer's folder, replacing files of an earlier run.
        /// </summary>
        private string Decompress(string archivePath)
        {
            if (!File.Exists(archivePath))
            {
                throw new InstallerException(string.Format(LocalizationResource.ErrorDecompressNoSourceFile, archivePath));
            }

            string targetFolder = Utils.GetInstallerFolderPath();
            try
            {
                using ZipArchive archive = ZipFile.OpenRead(archivePath);
                int done = 0;
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(targetFolder, entry.FullName));
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(target);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                        entry.ExtractToFile(target, true);
                        taskPage.Log(entry.FullName);
                    }

                    taskPage.SetProgress(++done * 100 / archive.Entries.Count);
                }
            }
            catch (Exception ex)
            {
                throw new InstallerException(string.Format(LocalizationResource.ErrorDecompressFailed, ex.Message), ex);
            }

            return LocalizationResource.DecompressFinished;
        }

        private void BtnLanguageCs_Click(object sender, EventArgs e)
        {
            ChangeLanguage("cs-CZ");
        }

        private void BtnLanguageEn_Click(object sender, EventArgs e)
        {
            ChangeLanguage("en-US");
        }

        /// <summary>
        /// The language chosen here holds for the wizard that follows, which then hides its own
        /// language buttons.
        /// </summary>
        private void ChangeLanguage(string cultureCode)
        {
            try
            {
                var culture = new CultureInfo(cultureCode);
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
                LocalizationResource.Culture = culture;
                SettingInstaller.LanguageSelectionDisplayedInDecompress = true;

                PageInit();
                if (ParentForm != null)
                {
                    ResourceHelper.ApplyCurrentLanguageResourcesToForm(ParentForm);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(LocalizationResource.DecompressControl_ErrorChangingLanguage, ex.Message),
                    LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
