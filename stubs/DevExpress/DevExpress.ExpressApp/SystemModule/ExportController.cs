// Stands in for DevExpress.ExpressApp.SystemModule.ExportController, written from this project's callers (the
// WinForms export controller): a view controller holding the Export action of list views, one item per format; the
// export hands the list editor's control and a file stream to CustomExport handlers.
using System;
using System.IO;
using System.ComponentModel;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.SystemModule
{
    public enum ExportTarget { Csv, Html, Image, Mht, Pdf, Rtf, Text, Xls, Xlsx, Docx }

    /// <summary>Exports the list view's objects; the action is executed by the platform's exporter.</summary>
    public class ExportController : ViewController
    {
        public ExportController()
        {
            TargetViewType = ViewType.ListView;
            ExportAction = new SingleChoiceAction(this, "Export", PredefinedCategory.Export);
            ExportAction.Execute += (sender, e) =>
            {
                if (e.SelectedChoiceActionItem?.Data is ExportTarget target) Export(target);
            };
        }

        public SingleChoiceAction ExportAction { get; }

        public event EventHandler ExportActionItemsCreated;

        public event EventHandler<CustomExportEventArgs> CustomExport;

        protected override void OnActivated()
        {
            base.OnActivated();
            ExportAction.Items.Clear();
            foreach (ExportTarget target in Enum.GetValues(typeof(ExportTarget)))
                ExportAction.Items.Add(new ChoiceActionItem(target.ToString(), target));
            ExportActionItemsCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The file an export writes; a file named after the view in the temporary folder by default.</summary>
        protected virtual string GetFileName(ExportTarget exportTarget) =>
            Path.Combine(Path.GetTempPath(), (View?.Id ?? "Export") + "." + exportTarget.ToString().ToLowerInvariant());

        /// <summary>Writes the list to the target file: a CustomExport handler writes it, else each object's text on a line.</summary>
        protected virtual void Export(ExportTarget exportTarget)
        {
            using (var stream = File.Create(GetFileName(exportTarget)))
            {
                var args = new CustomExportEventArgs(exportTarget, stream, (View as ListView)?.Editor?.Control);
                CustomExport?.Invoke(this, args);
                if (!args.Handled)
                {
                    var writer = new StreamWriter(stream);
                    foreach (var item in (View as ListView)?.CollectionSource?.List ?? new object[0]) writer.WriteLine(item);
                    writer.Flush();
                }
            }
        }
    }

    public class CustomExportEventArgs : HandledEventArgs
    {
        public CustomExportEventArgs(ExportTarget exportTarget, Stream stream, object printable)
        {
            ExportTarget = exportTarget;
            Stream = stream;
            Printable = printable;
        }

        public ExportTarget ExportTarget { get; }
        public Stream Stream { get; }

        /// <summary>The control that shows the list (the grid or tree list).</summary>
        public object Printable { get; }
    }
}
