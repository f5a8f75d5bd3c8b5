using System;
using VELTETOR.Enterprise.UI.Dialogs;
using Forms = System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.UI.Dialogs
{
	/// <summary>
	/// The file dialogs of the Win application (<see cref="BaseWinApplication"/> creates them for the platform's
	/// <see cref="IFileDialog"/> callers): each hands on to the WinForms dialog it wraps. The WinForms dialog results
	/// have the numbers of <see cref="GeneralDialogResult"/>.
	/// </summary>
	public abstract class WinFileDialog<TDialog> : IFileDialog where TDialog : Forms.FileDialog
	{
		protected WinFileDialog(TDialog dialog) => Dialog = dialog;

		protected TDialog Dialog { get; }

		public string Title { get => Dialog.Title; set => Dialog.Title = value; }
		public string Filter { get => Dialog.Filter; set => Dialog.Filter = value; }
		public string FileName { get => Dialog.FileName; set => Dialog.FileName = value; }
		public string[] FileNames => Dialog.FileNames;
		public bool AddExtension { get => Dialog.AddExtension; set => Dialog.AddExtension = value; }
		public bool CheckPathExists { get => Dialog.CheckPathExists; set => Dialog.CheckPathExists = value; }
		public string InitialDirectory { get => Dialog.InitialDirectory; set => Dialog.InitialDirectory = value; }
		public bool RestoreDirectory { get => Dialog.RestoreDirectory; set => Dialog.RestoreDirectory = value; }
		public bool SupportMultiDottedExtensions { get => Dialog.SupportMultiDottedExtensions; set => Dialog.SupportMultiDottedExtensions = value; }

		public void Reset() => Dialog.Reset();
		public GeneralDialogResult ShowDialog() => (GeneralDialogResult)Dialog.ShowDialog();
		public void Dispose() => Dialog.Dispose();
	}

	/// <summary>The open-file dialog over <see cref="Forms.OpenFileDialog"/>.</summary>
	public class WinOpenFileDialog : WinFileDialog<Forms.OpenFileDialog>, IOpenFileDialog
	{
		public WinOpenFileDialog() : base(new Forms.OpenFileDialog()) { }

		public bool MultiSelect { get => Dialog.Multiselect; set => Dialog.Multiselect = value; }
		public string SafeFileName => Dialog.SafeFileName;
		public string[] SafeFileNames => Dialog.SafeFileNames;
	}

	/// <summary>The save-file dialog over <see cref="Forms.SaveFileDialog"/>.</summary>
	public class WinSaveFileDialog : WinFileDialog<Forms.SaveFileDialog>, ISaveFileDialog
	{
		public WinSaveFileDialog() : base(new Forms.SaveFileDialog()) { }

		public bool CreatePrompt { get => Dialog.CreatePrompt; set => Dialog.CreatePrompt = value; }
		public bool OverwritePrompt { get => Dialog.OverwritePrompt; set => Dialog.OverwritePrompt = value; }
	}

	/// <summary>
	/// The folder dialog over <see cref="Forms.FolderBrowserDialog"/>; the WinForms dialog has one style, so
	/// <see cref="DialogStyle"/> is only kept.
	/// </summary>
	public class WinFolderBrowserDialog : IFolderBrowserDialog
	{
		private readonly Forms.FolderBrowserDialog _dialog = new Forms.FolderBrowserDialog();

		public string Description { get => _dialog.Description; set => _dialog.Description = value; }
		public FolderBrowserDialogStyle DialogStyle { get; set; }
		public bool ShowNewFolderButton { get => _dialog.ShowNewFolderButton; set => _dialog.ShowNewFolderButton = value; }
		public string SelectedPath { get => _dialog.SelectedPath; set => _dialog.SelectedPath = value; }
		public Environment.SpecialFolder RootFolder { get => _dialog.RootFolder; set => _dialog.RootFolder = value; }

		public void Reset()
		{
			_dialog.Reset();
			DialogStyle = FolderBrowserDialogStyle.Default;
		}

		public GeneralDialogResult ShowDialog() => (GeneralDialogResult)_dialog.ShowDialog();
		public void Dispose() => _dialog.Dispose();
	}
}
