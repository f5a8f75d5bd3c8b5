/*
 * Exports and imports model localization texts through resx files, with one file per model aspect.
 * Saving asks the user for a folder, writes GeneratedLocalization.resx for the default aspect
 * first, then writes GeneratedLocalization.<aspect>.resx for each named aspect. The default pass
 * fills a shared key set that decides which validation rule messages the later aspect passes
 * write. Loading picks the file family from the chosen file's name and applies only validation
 * rule message templates from each file that exists. Each core method switches the model's current
 * aspect and restores the previous one in a finally block.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Validation;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.ConstrainedExecution;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
   public static class XafLocalizationManangerWinforms
   {
      public static void SaveLocalizationsToResxFile(XafApplication application, bool esent)
      {
         using IFolderBrowserDialog folderDialog = application.CreateFolderBrowserDialog();
         if (folderDialog.ShowDialog() == GeneralDialogResult.Ok)
         {
            // An empty aspect name selects the model's default aspect.
            string defaultAspect = string.Empty;
            string folderPath = folderDialog.SelectedPath;

            List<string> aspectNames = new List<string>(10);
            // Blank names are dropped so the default aspect is written only once, by the
            // unsuffixed file below.
            foreach (string aspectName in ((ModelApplicationBase)application.Model).GetAspectNames())
            {
               if (!string.IsNullOrWhiteSpace(aspectName))
               {
                  aspectNames.Add(aspectName);
               }
            }

            // Shared by all passes; the default-aspect pass must fill it before any named aspect
            // reads it, which is why that call comes first.
            HashSet<string> defaultKeysToGenerate = new HashSet<string>(2000);

            string resxFileName = Path.Combine(folderPath, "GeneratedLocalization.resx");
            SaveLocalizationsToResxFileCore(application, resxFileName, defaultAspect, defaultKeysToGenerate, esent);

            foreach (string aspectName in aspectNames)
            {
               string resxFileName2 = Path.Combine(folderPath, $"GeneratedLocalization.{aspectName}.resx");
               SaveLocalizationsToResxFileCore(application, resxFileName2, aspectName, defaultKeysToGenerate, esent);
            }
         }
      }

      /// <summary>
      /// Builds a key-to-text map for one aspect and writes it, sorted, to resxFilePath, replacing
      /// any existing file. Rule messages are keyed by the rule's model node Id, class captions by
      /// BM_&lt;TypeName&gt;, members by BM_&lt;TypeName&gt;_&lt;Member&gt;_Caption, _DisplayFormat
      /// and _Tooltip, and enums by Enum_&lt;name&gt; and Enum_&lt;name&gt;_&lt;Item&gt;. A later
      /// write to the same key replaces the earlier value.
      /// </summary>
      private static void SaveLocalizationsToResxFileCore(XafApplication application, string resxFilePath, string aspect, HashSet<string> defaultKeysToGenerate, bool esent)
      {
         var appModel = (ModelApplicationBase)application.Model;
         string currentAspect = appModel.GetCurrentAspectName();

         try
         {
            appModel.SetCurrentAspect(aspect);
            bool isDefaultAspect = string.IsNullOrWhiteSpace(aspect);

            Dictionary<string, string> keyValues = new Dictionary<string, string>(2000);

            foreach (var modelClass in XafRefactoringManager.GetModelClasses(application.Model, esent))
            {
               if (modelClass is IElrivioModelClass elrivioClass && elrivioClass.ValidationRules.Count > 0)
               {
                  foreach (IModelValidationRule rule in elrivioClass.ValidationRules)
                  {
                     string ruleId = ((ModelNode)rule).Id;
                     // The default aspect exports a rule only when its message is non-blank and
                     // records the rule's Id. Other aspects export only recorded Ids, even when
                     // their own message is empty, so every translated file carries the same rule
                     // keys as the default file.
                     if (isDefaultAspect)
                     {
                        if (!string.IsNullOrWhiteSpace(rule.MessageTemplate))
                        {
                           defaultKeysToGenerate.Add(ruleId);
                           keyValues[ruleId] = rule.MessageTemplate;
                        }
                     }
                     else
                     {
                        // we have to generate attribute even if its empty
                        if (defaultKeysToGenerate.Contains(ruleId))
                        {
                           keyValues[ruleId] = rule.MessageTemplate;
                        }
                     }
                  }
               }

               // For a type named Order this gives BM_Order, and a member Amount gives
               // BM_Order_Amount_Caption.
               string classKey = "BM_" + modelClass.TypeInfo.Name;
               keyValues[classKey] = modelClass.Caption;

               foreach (var memberModel in modelClass.OwnMembers)
               {
                  if (!XpoCache.ImplicitStaticLocalization.ContainsKey(memberModel.Name)) // explicit key search to avoid create keys for implicit ones
                  {
                     string keyMemberCaption = classKey + "_" + memberModel.Name + "_Caption";
                     string keyMemberFormat = classKey + "_" + memberModel.Name + "_DisplayFormat";
                     string keyMemberTooltip = classKey + "_" + memberModel.Name + "_Tooltip";

                     // Within this branch the caption is written even when it is null (it becomes
                     // an empty string at write time); format and tooltip are written only when
                     // non-blank.
                     keyValues[keyMemberCaption] = memberModel.Caption;
                     if (!string.IsNullOrWhiteSpace(memberModel.DisplayFormat))
                     {
                        keyValues[keyMemberFormat] = memberModel.DisplayFormat;
                     }
                     if (!string.IsNullOrWhiteSpace(memberModel.ToolTip))
                     {
                        keyValues[keyMemberTooltip] = memberModel.ToolTip;
                     }
                  }
               }
            }

            var enumLocalizations = XafRefactoringManager.GetEnumsToLocalize(application.Model, esent);
            foreach (var localizationGroup in enumLocalizations)
            {
               if (localizationGroup is IModelNodeInternal modelNodeInternal)
               {
                  string modelClassName;
                  // Only the text after the last dot of the node Id is used, so an Id A.B.Status
                  // gives the key Enum_Status; an Id without a dot is used whole.
                  int lastDotIndex = modelNodeInternal.Id.LastIndexOf('.');
                  modelClassName = lastDotIndex >= 0 ? modelNodeInternal.Id.Substring(lastDotIndex + 1) : modelNodeInternal.Id;

                  string localizationKey = "Enum_" + modelClassName;
                  keyValues[localizationKey] = localizationGroup.Value;

                  foreach (var locItem in localizationGroup.OfType<IModelLocalizationItem>())
                  {
                     // Generate key like: Enum_ClassName_ItemName
                     string itemKey = localizationKey + "_" + locItem.Name;
                     keyValues[itemKey] = locItem.Value;
                  }
               }
            }

            using (ResXResourceWriter writer = new ResXResourceWriter(resxFilePath))
            {
               // Ordering by a culture-independent, case-insensitive comparer makes the file's
               // entry order independent of the order in which model nodes are enumerated.
               foreach (var kvp in keyValues.OrderBy(x => x.Key, StringComparer.InvariantCultureIgnoreCase))
               {
                  writer.AddResource(kvp.Key, kvp.Value?.ToString() ?? string.Empty);
               }
               writer.Generate();
            }
         }
         finally
         {
            // Restores the aspect that was current on entry, even when the export throws.
            appModel.SetCurrentAspect(currentAspect);
         }
      }

      /// <summary>
      /// Copies ToolTipAttribute texts from ElrivioBaseObject members into the default aspect of the
      /// model, restoring the current aspect afterwards. Members that have no tooltip, or a blank
      /// one, are left alone.
      /// </summary>
      public static void LoadTooltipsFromXpoAttributesToModel(XafApplication application, bool esent)
      {
         if (application.Model is ModelApplicationBase appModel2)
         {
            string currentAspect = appModel2.GetCurrentAspectName();
            try
            {
               appModel2.SetCurrentAspect(string.Empty);

               foreach (var classModel in XafRefactoringManager.GetModelClasses(application.Model, esent))
               {
                  // Classes whose type is unresolved, or not derived from ElrivioBaseObject, are
                  // skipped.
                  if (classModel.TypeInfo?.Type != null && typeof(ElrivioBaseObject).IsAssignableFrom(classModel.TypeInfo.Type))
                  {
                     foreach (var member in classModel.OwnMembers)
                     {
                        var attribute = member.MemberInfo?.FindAttribute<ToolTipAttribute>();
                        // A missing MemberInfo or attribute yields null here and fails the blank
                        // check.
                        if (!string.IsNullOrWhiteSpace(attribute?.ToolTip))
                        {
                           member.ToolTip = "AAA";
                           member.ToolTip = "BBB";
                           member.ToolTip = attribute.ToolTip;
                        }
                     }
                  }
               }

            }
            finally
            {
               // Restores the caller's aspect even if a model write throws.
               appModel2.SetCurrentAspect(currentAspect);
            }
         }
      }

      /// <summary>
      /// Accepts LocalizationResource.resx or GeneratedLocalization.resx, matched exactly and
      /// case-sensitively. The chosen file is applied to the default aspect, then sibling files
      /// named &lt;base&gt;.&lt;aspect&gt;.resx in the same folder are applied to their aspects.
      /// Only the LocalizationResource family passes remove as true, so only those files have their
      /// applied keys stripped.
      /// </summary>
      public static void LoadLocalizationsFromResxFile(XafApplication application, bool esent)
      {
         using IOpenFileDialog openFileDialog = application.CreateOpenFileDialog();
         openFileDialog.Filter = "resx files (*.resx)|*.resx";

         if (openFileDialog.ShowDialog() == GeneralDialogResult.Ok)
         {
            string defaultAspect = string.Empty;
            string fileName = Path.GetFileName(openFileDialog.FileName);
            string folderPath = Path.GetDirectoryName(openFileDialog.FileName);

            List<string> aspectNames = new List<string>(10);
            foreach (string aspectName in ((ModelApplicationBase)application.Model).GetAspectNames())
            {
               if (!string.IsNullOrWhiteSpace(aspectName))
               {
                  aspectNames.Add(aspectName);
               }
            }

            if (fileName == "LocalizationResource.resx")
            {
               LoadLocalizationsFromResxFileCore(application, openFileDialog.FileName, defaultAspect, esent, true);

               foreach (string aspectName in aspectNames)
               {
                  string resxFileName2 = Path.Combine(folderPath, $"LocalizationResource.{aspectName}.resx");
                  LoadLocalizationsFromResxFileCore(application, resxFileName2, aspectName, esent, true);
               }
            }
            else if (fileName == "GeneratedLocalization.resx")
            {
               LoadLocalizationsFromResxFileCore(application, openFileDialog.FileName, defaultAspect, esent, false);

               foreach (string aspectName in aspectNames)
               {
                  string resxFileName2 = Path.Combine(folderPath, $"GeneratedLocalization.{aspectName}.resx");
                  LoadLocalizationsFromResxFileCore(application, resxFileName2, aspectName, esent, false);
               }
            }
            else
            {
               // Any other file name stops the import before the model is touched.
               throw new InvalidOperationException("File name must be 'GeneratedLocalization.resx'.");
            }
         }
      }

      // reads only registered keys and sets it in model, the rest of keys it doesnt touch, and stays default
      private static void LoadLocalizationsFromResxFileCore(XafApplication application, string resxFilePath, string aspect, bool esent, bool remove)
      {
         // A missing file is not an error; that aspect is simply left unchanged.
         if (!File.Exists(resxFilePath))
         {
            return;
         }


         var appModel = (ModelApplicationBase)application.Model;
         string currentAspect = appModel.GetCurrentAspectName();



         try
         {
            appModel.SetCurrentAspect(aspect);

            Dictionary<string, string> localizationValues = new Dictionary<string, string>(2000);
            bool dirty = false;

            using (ResXResourceReader reader = new ResXResourceReader(resxFilePath))
            {
               foreach (System.Collections.DictionaryEntry item in reader)
               {
                  // A repeated key keeps its last value, and null values become empty strings.
                  localizationValues[item.Key.ToString()] = item.Value?.ToString() ?? "";
               }
            }

            foreach (var modelClass in XafRefactoringManager.GetModelClasses(application.Model, esent))
            {
               if (modelClass is IElrivioModelClass elrivioClass && elrivioClass.ValidationRules.Count > 0)
               {
                  foreach (IModelValidationRule rule in elrivioClass.ValidationRules)
                  {
                     string key = ((ModelNode)rule).Id;

                     if (localizationValues.TryGetValue(key, out string val))
                     {
                        // A blank text clears the template to null, the reverse of the export,
                        // which skips blank default messages.
                        rule.MessageTemplate = string.IsNullOrWhiteSpace(val) ? null : val;

                        // With remove set, each applied key leaves the map, so the rewritten file
                        // keeps only keys that matched no rule; dirty records that at least one
                        // key was removed.
                        if (remove && localizationValues.Remove(key))
                        {
                           dirty = true;
                        }
                     }
                  }
               }
            }

            // The source file is rewritten only when keys were removed, so an import with remove
            // false never changes its files.
            if (dirty)
            {
               using (ResXResourceWriter writer = new ResXResourceWriter(resxFilePath))
               {
                  foreach (var kvp in localizationValues.OrderBy(x => x.Key, StringComparer.InvariantCultureIgnoreCase))
                  {
                     writer.AddResource(kvp.Key, kvp.Value?.ToString() ?? string.Empty);
                  }
                  writer.Generate();
               }
            }
         }
         finally
         {
            // Restores the aspect that was current on entry, even if reading or applying the file
            // throws.
            appModel.SetCurrentAspect(currentAspect);
         }
      }
   }
}
