/*
 * Lets users export objects that implement IUserJsonSerializable to indented UTF-8 JSON files, and
 * registers a load action that is shown only when the user may create objects of the view's type.
 * When one object is selected, the export asks for a file name. When several are selected, it asks
 * for a folder and writes one file per object. After any file is written, it shows an alert that
 * names the object and adds a button that opens the target folder. The static helpers read a file,
 * wrap its text in braces if needed and parse it as a JSON object, and IsValidObjectType matches a
 * type name string against the view's type.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Code.Json;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// View controller adding an action for serializing an implementation of <see cref="VELTETOR.Enterprise.BusinessModelling.IUserJsonSerializable"/> to JSON.
    /// </summary>
    public partial class IUserJsonSerializableViewController : ElrivioWinViewController
    {
        /// <summary>
        /// Pairs an untyped Id and a Name with a list of ImportUserJsonAddtionalProperty entries;
        /// the list is created with the object and only its contents can change.
        /// </summary>
        private class ExistingUserImportObject
        {
            public List<ImportUserJsonAddtionalProperty> AddtionalProperties { get; } = new List<ImportUserJsonAddtionalProperty>();

            public object Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Shared by every export so all files get the same multi-line, indented layout.
        /// </summary>
        static readonly JsonSerializerOptions _options = new JsonSerializerOptions() { WriteIndented = true };

        public ElrivioSimpleAction ExportToJsonFileAction { get; private set; }
        public ElrivioSimpleAction LoadFromJsonFileAction { get; private set; }

        public IUserJsonSerializableViewController()
        {
            // The controller activates only for root views whose objects implement
            // IUserJsonSerializable, not for nested views.
            TargetObjectType = typeof(IUserJsonSerializable);
            TargetViewNesting = Nesting.Root;
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            // RequireMultipleObjects makes the action available when one or more objects are
            // selected; both the one-object and the many-object paths below are handled.
            ExportToJsonFileAction = factory.CreateSimpleAction(nameof(ExportToJsonFileAction), SecurityMode.Open)
                                            .WithoutWaitForm()
                                            .SetCaption("Export To File")
                                            .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
                                            .SetTargetViewType(ViewType.DetailView)
                                            .OnExecute(ExportStoredObjectToFileActionOnExecute)
                                            .Build();

            // Independent keeps loading available whatever is selected, including nothing.
            LoadFromJsonFileAction = factory.CreateSimpleAction(nameof(LoadFromJsonFileAction), SecurityMode.Open)
                                            .WithoutWaitForm()
                                            .SetCaption("Load From File")
                                            .SetSelectionDependency(SelectionDependencyType.Independent)
                                            .SetTargetViewType(ViewType.DetailView)
                                            .OnExecute(LoadStoredObjectFromFileActionOnExecute)
                                            .Build();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // StoredView views always keep the load action active; other types need create
            // permission on the view's object type.
            LoadFromJsonFileAction.Active["Create Permission"] = View.ObjectTypeInfo.Type == typeof(StoredView) || PermissionHelper.HasCreatePermission(View.ObjectTypeInfo.Type);
        }

        void ExportStoredObjectToFileActionOnExecute(SimpleExecuteContext context)
        {
            // With no selection neither branch runs, alertButtonPath stays null and no alert is
            // shown.
            IUserJsonSerializable[] selectedObjects = GetSelectedObjects<IUserJsonSerializable>().ToArray();
            string message = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ExportStoredObjectToXmlAction_Execute_ExportCompletedMessage;
            string firstObjectName = null;
            string alertButtonPath = null;
            string objectTypeCaption = CaptionHelper.GetClassCaption(View.ObjectTypeInfo?.FullName);

            if (selectedObjects.Length == 1)
            {
                IUserJsonSerializable selectedObject = selectedObjects[0];
                using var saveFileDialog = Application.CreateSaveFileDialog();
                // For example, caption "Report", a valid target translated as "Order" and the name
                // "Sales" give "Report - Order - Sales", which is cleaned and suggested as "Report
                // - Order - Sales.json".
                string targetString = selectedObject.TargetType?.IsValid == true ? $" - {selectedObject.TargetType.GetTranslation()}" : String.Empty;
                string objectName = $"{objectTypeCaption}{targetString} - {selectedObject.Name}";
                saveFileDialog.FileName = $"{objectName.CleanFileName()}.json";
                saveFileDialog.Filter = "json files (*.json)|*.json|All files (*.*)|*.*";
                if (saveFileDialog.ShowDialog() == GeneralDialogResult.OK)
                {
                    // The JSON is built only after the user confirms the dialog.
                    string json = selectedObject.ToJsonObject().ToJsonString(_options);
                    File.WriteAllText(saveFileDialog.FileName, json, Encoding.UTF8);
                    firstObjectName = objectName;
                    FileInfo fi = new FileInfo(saveFileDialog.FileName);
                    // The alert button opens the folder containing the written file, not the file
                    // itself.
                    alertButtonPath = fi.Directory!.FullName;
                }
            }
            else if (selectedObjects.Length > 1)
            {
                using var folderBrowserDialog = Application.CreateFolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == GeneralDialogResult.OK)
                {
                    try
                    {
                        // The finally block hides the wait form even if a write throws, and then
                        // the alert is skipped.
                        Application.ShowWaitForm();

                        foreach (IUserJsonSerializable selectedObject in selectedObjects)
                        {
                            string targetString = selectedObject.TargetType?.IsValid == true ? $" - {selectedObject.TargetType.GetTranslation()}" : String.Empty;
                            string objectName = $"{objectTypeCaption}{targetString} - {selectedObject.Name}";
                            // The file name is taken from FindAvailableFileNameInDirectory for the
                            // chosen folder, the cleaned base name and the "json" extension.
                            string fileName = FileUtils.FindAvailableFileNameInDirectory(folderBrowserDialog.SelectedPath, objectName.CleanFileName(), "json");
                            string json = selectedObject.ToJsonObject().ToJsonString(_options);
                            File.WriteAllText(fileName, json, Encoding.UTF8);
                        }
                    }
                    finally
                    {
                        Application.HideWaitForm();
                    }
                    alertButtonPath = folderBrowserDialog.SelectedPath;
                }
            }

            if (alertButtonPath != null)
            {
                var alertInfo = new ElrivioAlertInfo(firstObjectName, message);
                alertInfo.Caption = firstObjectName.Truncate(alertInfo.MaxCaptionLength, "...");
                // The open-folder button is added only if the folder still exists when the alert
                // is built.
                if (Directory.Exists(alertButtonPath))
                {
                    var buttonOpenFolder = ElrivioAlertButton.CreateOpenFolderButton(alertButtonPath);
                    alertInfo.Buttons.Add(buttonOpenFolder);
                }
                Application.ShowAlert(alertInfo);
            }
        }

        /// <summary>
        /// The comparison uses the short type name and is case-sensitive; StoredView views also
        /// accept four related names.
        /// </summary>
        private bool IsValidObjectType(string objectTypeInString)
        {
            if (View.ObjectTypeInfo.Type == typeof(StoredView))
            {
                return View.ObjectTypeInfo.Type.Name == objectTypeInString
                       || objectTypeInString == "View"
                       || objectTypeInString == "StoredListView"
                       || objectTypeInString == "StoredHeader"
                       || objectTypeInString == "StoredFilter";
            }

            return View.ObjectTypeInfo.Type.Name == objectTypeInString;
        }

        /// <summary>
        /// Reads the whole file after ThrowIfFileDoesNotExist, normalizes the text and parses it;
        /// AsObject throws if the parsed root is not a JSON object.
        /// </summary>
        public static JsonObject LoadJsonObjectFromFile(string fileName)
        {
            string json = NormalizeJsonString(File.ReadAllText(fileName.ThrowIfFileDoesNotExist("fileName").FullName));
            return JsonObject.Parse(json).AsObject();
        }

        /// <summary>
        /// A null, empty or whitespace-only input returns "{ }"; otherwise, for example, "\"a\": 1"
        /// becomes "{\"a\": 1}", and text that already starts and ends with braces is returned
        /// trimmed but otherwise unchanged.
        /// </summary>
        public static string NormalizeJsonString(string json)
        {
            if (String.IsNullOrWhiteSpace(json))
            {
                return "{ }";
            }

            json = json.Trim();

            if (json[0] != '{')
            {
                // Only the first and last characters are checked, after leading and trailing
                // whitespace has been trimmed.
                json = '{' + json;
            }

            // Independent of the opening check, so "{\"a\": 1" also gains its closing brace.
            if (json[json.Length - 1] != '}')
            {
                json = json + '}';
            }

            return json;
        }
    }
}
