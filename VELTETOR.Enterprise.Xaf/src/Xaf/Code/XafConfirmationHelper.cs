/*
 * Builds and shows yes/no/cancel confirmation questions before deleting, unlinking, safe-deleting
 * or restoring objects. Each action has three entry points: one taking a view controller's
 * selection, one taking a list and one taking a single object. All of them funnel into
 * AskConfirmation with the action's localized single-object template, multi-object template and
 * caption. AskConfirmation formats the question from the objects' names and returns the user's
 * choice, or Cancel without showing anything when the list is empty. Two further methods supply
 * the localized message and caption for opening a nested view over an invalid main object.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Utils;
using System.Text;

namespace VELTETOR.Enterprise.Xaf.Code
{
    public static class XafConfirmationHelper
    {
        public static GeneralDialogResult AskConfirmationToDeleteSelectedObjects(ElrivioViewController viewController)
        {
            // Materialises the selection into an array so the count and indexed access in
            // AskConfirmation work on a fixed set.
            object[] objects = viewController.GetSelectedObjects<object>().ToArray();
            return AskConfirmationToDelete(viewController.Application, objects);
        }
        public static GeneralDialogResult AskConfirmationToDelete(XafApplication application, IList<object> objects)
        {
            string multiQuestionTemplate = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_Question;
            string singleQuestionTemplate = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_SingleQuestion;
            string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_DeleteCaption;
            return AskConfirmation(application, objects, multiQuestionTemplate, singleQuestionTemplate, caption);
        }
        public static GeneralDialogResult AskConfirmationToDelete(XafApplication application, object obj)
        {
            // Wraps the single object in a one-element array, which takes the single-question path
            // in AskConfirmation.
            return AskConfirmationToDelete(application, new object[] { obj });
        }

        public static GeneralDialogResult AskConfirmationToUnlinkSelectedObjects(ElrivioViewController viewController)
        {
            object[] objects = viewController.GetSelectedObjects<object>().ToArray();
            return AskConfirmationToUnlink(viewController.Application, objects);
        }
        public static GeneralDialogResult AskConfirmationToUnlink(XafApplication application, IList<object> objects)
        {
            string multiQuestionTemplate = LocalizationResource.DoYouWantToUnlinkSelectedRecords;
            string singleQuestionTemplate = LocalizationResource.DoYouWantToUnlinkRecord;
            string caption = LocalizationResource.UnlinkObject;
            return AskConfirmation(application, objects, multiQuestionTemplate, singleQuestionTemplate, caption);
        }
        public static GeneralDialogResult AskConfirmationToUnlink(XafApplication application, object obj)
        {
            return AskConfirmationToUnlink(application, new List<object> { obj });
        }

        public static GeneralDialogResult AskConfirmationToSafeDeleteSelectedObjects(ElrivioViewController viewController)
        {
            object[] objects = viewController.GetSelectedObjects<object>().ToArray();
            return AskConfirmationToSafeDelete(viewController.Application, objects);
        }
        public static GeneralDialogResult AskConfirmationToSafeDelete(XafApplication application, IList<object> objects)
        {
            // Safe delete passes the same question templates and caption as plain delete, so users
            // see identical wording for both.
            string multiQuestionTemplate = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_Question;
            string singleQuestionTemplate = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_SingleQuestion;
            string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_DeleteCaption;
            return AskConfirmation(application, objects, multiQuestionTemplate, singleQuestionTemplate, caption);
        }
        public static GeneralDialogResult AskConfirmationToSafeDelete(XafApplication application, object obj)
        {
            return AskConfirmationToSafeDelete(application, new object[] { obj });
        }

        public static GeneralDialogResult AskConfirmationToResotreSelectedObjects(ElrivioViewController viewController)
        {
            object[] objects = viewController.GetSelectedObjects<object>().ToArray();
            return AskConfirmationToResotre(viewController.Application, objects);
        }
        public static GeneralDialogResult AskConfirmationToResotre(XafApplication application, IList<object> objects)
        {
            string multiQuestionTemplate = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_RestoreSafeDeleteActionExecute_Question;
            string singleQuestionTemplate = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_RestoreSafeDeleteActionExecute_SingleQuestion;
            string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_RestoreCaption;
            return AskConfirmation(application, objects, multiQuestionTemplate, singleQuestionTemplate, caption);
        }
        public static GeneralDialogResult AskConfirmationToResotre(XafApplication application, object obj)
        {
            return AskConfirmationToResotre(application, new object[] { obj });
        }
        public static GeneralDialogResult AskConfirmation(XafApplication application, IList<object> objects, string multiQuestionTemplate, string singleQuestionTemplate, string caption)
        {
            // Cancel is returned whenever nothing is shown, so an empty list counts as cancelled
            // rather than confirmed.
            GeneralDialogResult confirmationResult = GeneralDialogResult.Cancel;
            if (objects.Count > 0)
            {
                string message = null;
                if (objects.Count == 1)
                {
                    // One object.
                    object objForDeletion = objects[0];
                    // Named objects use Name passed through Truncate(40), comments use Message
                    // passed through Truncate(15), and anything else uses ToString; a Comment with
                    // a null Message gives a null name, which string.Format renders as empty text.
                    string name = objForDeletion is INamedObject namedObject
                        ? namedObject.Name.Truncate(40)
                        : objForDeletion is Comment comment
                            ? comment.Message?.Truncate(15)
                            : objForDeletion.ToString();
                    // The name is the only format argument, so the template can refer to it only
                    // as index 0.
                    message = string.Format(singleQuestionTemplate, name);
                }
                else
                {
                    // Several objects.
                    StringBuilder sb = new StringBuilder();
                    // The header line carries the full count, even when the listing below it is
                    // cut short.
                    sb.AppendLine(string.Format(multiQuestionTemplate, objects.Count));
                    // At most 11 objects are listed; e.g. with 15 selected, the header says 15,
                    // items 0 to 10 are listed, and a final "    ..." line stands for the 4 left
                    // out.
                    int count = objects.Count > 11 ? 11 : objects.Count;
                    for (int i = 0; i < count; i++)
                    {
                        object o = objects[i];
                        string name = o is INamedObject n
                            ? "    - " + n.Name.Truncate(40)
                            : o is Comment c
                                ? "    - " + c.Message?.Truncate(15)
                                : $"    - {o}";
                        // The last listed item is appended without a newline so the message ends
                        // without a line break, unless the list was cut short and the ellipsis
                        // line still has to follow.
                        if (i == count - 1)
                        {
                            if (count == objects.Count)
                            {
                                sb.Append(name);
                            }
                            else
                            {
                                sb.AppendLine(name);
                                sb.Append("    ...");
                            }
                        }
                        else
                        {
                            sb.AppendLine(name);
                        }
                    }
                    message = sb.ToString();
                }
                // Returns whatever ShowQuestion reports for the YesNoCancel dialog, leaving each
                // caller to decide which answer counts as consent.
                confirmationResult = application.ShowQuestion(message, caption, MessageDialogButtons.YesNoCancel);
            }
            return confirmationResult;
        }
        public static string GetTryOpenNotValidNestedViewMessage()
        {
            // Environment.NewLine is passed as format argument 0 so the localized template can
            // place line breaks where it needs them.
            return string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ValidationMainObjectForAggregatedCollectionViewController_NewObjectActionExecuting_Message, Environment.NewLine);
        }
        public static string GetTryOpenNotValidNestedViewCaption()
        {
            return LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ValidationMainObjectForAggregatedCollectionViewController_NewObjectActionExecuting_InvalidObject;
        }
    }
}
