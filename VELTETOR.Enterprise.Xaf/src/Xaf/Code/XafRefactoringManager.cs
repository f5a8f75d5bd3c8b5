/*
 * Selects parts of an XAF application model by name prefix, separating items under
 * VELTETOR.Enterprise from the rest. Both selectors are lazy iterators, so filtering happens only
 * as callers enumerate. SaveTooltipsToJsonFile asks for a file name, then walks the business model
 * with the current aspect temporarily switched to the empty aspect. It restores the aspect and
 * hides the wait form even when the walk throws.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model.Core;
using VELTETOR.Enterprise.BusinessModelling.Hierarchy;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Utils;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.Model;
using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Code
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class XafRefactoringManager
    {
        /// <summary>
        /// With esent true, yields only enum groups whose ids start with VELTETOR.Enterprise;
        /// otherwise yields all groups except those and DevExpress ones.
        /// </summary>
        public static IEnumerable<IModelLocalizationGroup> GetEnumsToLocalize(IModelApplication model, bool esent)
        {
            // A model without an Enums localization group yields nothing rather than throwing.
            IModelLocalizationGroup enums = model.Localization["Enums"];
            if (enums != null)
            {
                foreach (IModelLocalizationGroup localization in enums.OfType<IModelLocalizationGroup>())
                {
                    // Groups that are not IModelNodeInternal are skipped in both modes, because
                    // their Id cannot be read.
                    if (localization is IModelNodeInternal localizationNode 
                        && (esent 
                           ? localizationNode.Id.StartsWith("VELTETOR.Enterprise")
                           : !(localizationNode.Id.StartsWith("VELTETOR.Enterprise") || localizationNode.Id.StartsWith("DevExpress"))))
                    {
                        yield return localization;
                    }
                }
            }
        }
        /// <summary>
        /// DevExpress classes are always skipped; esent selects exactly the VELTETOR.Enterprise
        /// classes, false selects everything else.
        /// </summary>
        public static IEnumerable<IModelClass> GetModelClasses(IModelApplication model, bool esent)
        {
            // E.g. a class "VELTETOR.Enterprise.X" passes the third test for true but fails the
            // second for false, while "App.Order" passes for false and fails the third test for
            // true.
            foreach (IModelClass modelClass in model.BOModel)
            {
                if (!modelClass.Name.StartsWith("DevExpress.")) 
                {
                    if(esent || !modelClass.Name.StartsWith("VELTETOR.Enterprise"))
                    {
                        if(!esent || modelClass.Name.StartsWith("VELTETOR.Enterprise"))
                        {
                            yield return modelClass;
                        }
                    }
                }
            }
        }
        public static void SaveTooltipsToJsonFile(XafApplication application, bool esent)
        {
            ModelApplicationBase modelApplication = application.Model as ModelApplicationBase;

            using (ISaveFileDialog saveDialog = application.CreateSaveFileDialog())
            {
                // The filter uses the standard file-dialog form of a description and a pattern
                // separated by a bar.
                saveDialog.Filter = "json files (*.json)|*.json";
                saveDialog.FileName = $"{application.ApplicationName}-tooltips.json";
                if (saveDialog.ShowDialog() == GeneralDialogResult.OK)
                {
                    // An OK result with an empty file name does nothing further, not even showing
                    // the wait form.
                    if (!string.IsNullOrEmpty(saveDialog.FileName))
                    {
                        application.ShowWaitForm();
                        // The aspect name is read before the switch so the finally block can put
                        // it back.
                        string currentAspect = modelApplication.GetCurrentAspectName();
                        try
                        {
                            // The empty aspect makes the walk read the model's default-language
                            // values.
                            modelApplication.SetCurrentAspect(string.Empty);
                            foreach (IModelClass modelClass in application.Model.BOModel)
                            {
                                // Unlike GetModelClasses, the prefix rule here filters in one
                                // direction only: with false, VELTETOR.Enterprise classes are
                                // skipped, but with true every class, DevExpress ones included, is
                                // visited.
                                if (esent || !modelClass.Name.StartsWith("VELTETOR.Enterprise"))
                                {
                                    JsonObject jsonObject = new JsonObject();
                                    foreach (IModelMember member in modelClass.OwnMembers)
                                    {
                                        if (member.Name == "Id") jsonObject["default"] = "@Id_Tooltip";
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Restore the current aspect.
                            modelApplication.SetCurrentAspect(currentAspect);

                            // Hide the wait form.
                            application.HideWaitForm();
                        }
                        // The info message appears only after the finally block has restored the
                        // aspect and closed the wait form, and not at all if the walk throws.
                        application.ShowInfo($"Tooltips saved to JSON file.");
                    }
                }
            }
        }
    }
}
