/*
 * Main-window controller that gathers system-administrator tools: exporting and importing security
 * roles as XML, running server jobs (notifications, calculated issues, document retention, queued
 * emails), updating the database schema, saving the application model, listing model elements that
 * lack images, and toggling the XPO logger. Actions come from two places: the designer-created
 * fields set up by InitializeComponent, and the factory-built properties made in
 * CreateActionsCore. OnActivated rebuilds the choice items and syncs the logger caption each time
 * the controller activates. Most long jobs show a wait form, block on an async call through
 * TaskUtils.ToSynchronousTask, then hide the wait form and report the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using Microsoft.Extensions.Logging;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.BusinessModelling.SystemInformation;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.Mail;
using VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;
using VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// Add actions into http://documentation.devexpress.com/#Xaf/CustomDocument3041.
/// </summary>
public partial class SysAdminWindowController : ElrivioWindowController
{
    #region Private properties

    private static string SerializationCompletedMessage => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_SerializationMessage;

    private static string DeserializationCompletedMessage => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_DeserializationMessage;

    private static string SerializationCaption => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_Serialization;

    private static string DeserializationCaption => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_Deserialization;

    public override bool OnlyForSysAdmin => true;

    #endregion

    #region Public properties

    public ElrivioSimpleAction GenerateCalculatedIssuesAction { get; private set; }

    public ElrivioSimpleAction XpoLoggerAction { get; private set; }

    public ElrivioSimpleAction ExecuteDocumentRetentionCheckAction { get; private set; }

    public ElrivioSimpleAction TranslateDefaultPropertiesAction { get; private set; }

    public ElrivioSingleChoiceAction RefactoringAction { get; private set; }

    public static event EventHandler<CustomHasEnumImageArgs> CustomizeHasEnumImage;

    #endregion

    #region Constructors

    public SysAdminWindowController()
    {
        // InitializeComponent must run first: it creates the components container and the designer
        // actions, and RegisterActions is then handed that container.
        this.InitializeComponent();
        RegisterActions(this.components);
    }

    #endregion

    #region Event handling

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // Each factory action is built with SecurityMode.SysAdmin. The confirmation warns that the
        // run overwrites all existing calculated issues.
        GenerateCalculatedIssuesAction = factory
            .CreateSimpleAction("GenerateCalculatedIssuesAction", SecurityMode.SysAdmin)
            .SetCategory("TaskServer")
            .SetConfirmationMessage("Do you really want to execute Calculated Issue Manager? All existing calculated issues will be overwritten.")
            .OnExecute(GenerateCalculatedIssuesActionExecute)
            .Build();


        // The caption set here is only the starting text; UpdateXpoLoggerActionCaption replaces it
        // on activation and after each toggle, so it always names the next state.
        XpoLoggerAction = factory
            .CreateSimpleAction("XpoLoggerAction", SecurityMode.SysAdmin)
            .SetCategory("PerformanceTesting")
            .SetCaption("Enable XPO Logger")
            .OnExecute(XpoLoggerActionOnExecute)
            .Build();

        ExecuteDocumentRetentionCheckAction = factory
            .CreateSimpleAction("ExecuteDocumentRetentionCheckAction", SecurityMode.SysAdmin)
            .SetCategory("TaskServer")
            .OnExecute(ExecuteDocumentRetentionCheckActionOnExecute)
            .Build();

        TranslateDefaultPropertiesAction = factory
            .CreateSimpleAction("TranslateDefaultPropertiesAction", SecurityMode.SysAdmin)
            .SetCategory("SystemTranslation")
            .OnExecute(TranslateDefaultPropertiesActionOnExecute)
            .Build();

        // WithoutWaitForm and ShowItemsOnClick suit this action, whose items are a small tree
        // built in InitRefactoringItems.
        RefactoringAction = factory
            .CreateSingleChoiceAction("RefactoringAction", SecurityMode.SysAdmin)
            .WithoutWaitForm()
            .SetCategory("GlobalLayout")
            .ShowItemsOnClick()
            .OnExecute(RefactoringActionOnExecute)
            .Build();
    }

    private void RefactoringActionOnExecute(SingleChoiceExecuteContext context)
    {
        // The id checked here must match the id given to saveItem in InitRefactoringItems. The
        // second argument to SaveTooltipsToJsonFile is passed as true.
        if (context.IsSelected("TooltipsSaveToJson"))
        {
            XafRefactoringManager.SaveTooltipsToJsonFile(Application, true);
        }
    }

    private void TranslateDefaultPropertiesActionOnExecute(SimpleExecuteContext context)
    {
        XafLocalizationManager.TranslateDefaultProperties(Application);
    }

    private void ExecuteDocumentRetentionCheckActionOnExecute(SimpleExecuteContext context)
    {
        // Wait blocks the calling thread until the retention check finishes, so the wait form is
        // hidden and the message shown only afterwards.
        TaskUtils.ToSynchronousTask(() => VELTETOR.Enterprise.BusinessModelling.DMS.DocumentManager.ExecuteDeletedDocumentsRetentionCheckAsync(UnitOfWorkFactory)).Wait();
        Application.HideWaitForm();
        Application.ShowInfo("Calculated Issue Manager was executed successfully. More information is in the SystemLogs section Data-validation.");
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // These run on every activation, so each initializer clears its item list before refilling
        // it; otherwise items would pile up across activations.
        InitUpdateHierarchicalNamesOfCompleteTreeActionItems();
        UpdateXpoLoggerActionCaption();
        InitRefactoringItems();
    }

    private void InitRefactoringItems()
    {
        RefactoringAction.Items.Clear();

        // Builds one parent item "Tooltip" with two child items; the child ids are the strings
        // RefactoringActionOnExecute compares against.
        ChoiceActionItem tooltipItem = new ChoiceActionItem("Tooltip", "Tooltip");

        ChoiceActionItem saveItem = new ChoiceActionItem("TooltipsSaveToJson", "Save To Json", null);
        ChoiceActionItem loadItem = new ChoiceActionItem("TooltipsLoadFromJson", "Load From Json", null);

        tooltipItem.Items.Add(saveItem);
        tooltipItem.Items.Add(loadItem);

        RefactoringAction.Items.Add(tooltipItem);
    }

    private void SerializeSystemRolesAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        using ISaveFileDialog saveFileDialog = Application.CreateSaveFileDialog();
        // The default file name is built from the application name, e.g. an application named
        // "Sales" proposes "Sales-System-SecurityModel.xml".
        saveFileDialog.Filter = "xml files (*.xml)|*.xml";
        saveFileDialog.FileName = $"{Application.ApplicationName}-System-SecurityModel.xml";
        var result = saveFileDialog.ShowDialog();

        if (result == GeneralDialogResult.OK)
        {
            // HideWaitForm sits in finally so a failing serialization still removes the wait form;
            // the exception then skips the completion message.
            try
            {
                Application.ShowWaitForm();

                // The dialog can return OK with an empty name; in that case nothing is written,
                // yet the completion message is still shown.
                if (!string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    using IElrivioUnitOfWork unitOfWork = this.UnitOfWorkFactory.CreateUnitOfWork();
                    new PermissionPolicySerializer().Serialize(unitOfWork, saveFileDialog.FileName, RoleSerializeType.RolesWithRelationship);
                }
            }
            finally
            {
                Application.HideWaitForm();
            }

            Application.ShowInfo(SerializationCompletedMessage, SerializationCaption);
        }
    }

    private void DeserializeSystemRolesAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        using IOpenFileDialog openFileDialog = Application.CreateOpenFileDialog();
        openFileDialog.Filter = "xml files (*.xml)|*.xml";
        var result = openFileDialog.ShowDialog();

        // Unlike serialization, an empty file name skips the whole block, including the completion
        // message.
        if (result == GeneralDialogResult.OK && !string.IsNullOrEmpty(openFileDialog.FileName))
        {
            try
            {
                Application.ShowWaitForm();

                using (IElrivioUnitOfWork unitOfWork = this.UnitOfWorkFactory.CreateUnitOfWork())
                {
                    new PermissionPolicySerializer().UpdateRoles(unitOfWork, openFileDialog.FileName, true);
                    // CommitChanges persists the role changes made by UpdateRoles; before it they
                    // exist only in the unit of work.
                    unitOfWork.CommitChanges();
                }

                // When the current view is a list, its data source is reloaded so it shows the
                // imported roles.
                if (Frame is not null && Frame.View is ListView)
                {
                    Frame.View.RefreshDataSource();
                }
            }
            finally
            {
                Application.HideWaitForm();
            }

            Application.ShowInfo(DeserializationCompletedMessage, DeserializationCaption);
        }
    }

    private void GenerateNotificationsAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        // Declared outside try so the value stays in scope after finally hides the wait form.
        NotificationGeneratorResult? result = null;
        try
        {
            Application.ShowWaitForm();
            // WaitForValue blocks until the async processing completes and returns its counts.
            result = TaskUtils.ToSynchronousTask(() => NotificationManager.ProcessPendingNotificationPatternsAsync(UnitOfWorkFactory)).WaitForValue();
        }
        finally
        {
            Application.HideWaitForm();
        }

        string template = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralWindowController_GenerateNotificationsAction_Execute_GeneratorMessage;
        string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralWindowController_GenerateNotificationsAction_Execute_Notifications;

        // Format arguments map as {0} = line break, {1} = application notification count, {2} =
        // email notification count.
        Application.ShowInfo(
            string.Format(
                template,
                Environment.NewLine,
                result.ApplicationNotificationCount,
                result.EmailNotificationCount),
            caption);
    }

    /// <summary>
    /// Builds the popup content: non-persistent ElementWithMissingImage rows for actions, business
    /// classes and enum values whose image cannot be found, shown in a list view.
    /// </summary>
    private void ShowElementsWithoutImageAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
    {
        var objectSpace = Application.CreateElrivioObjectSpace();
        objectSpace.AddNonPersistentObjectSpace();

        var collectionSource = new CollectionSource(objectSpace, typeof(ElementWithMissingImage));
        HashSet<Type> enumTypes = [];

        foreach (IModelAction modelAction in Application.Model.ActionDesign.Actions)
        {
            // Without an explicit image name, the name is "Action_" followed by the action id with
            // its ending "Action" trimmed.
            string imageName = string.IsNullOrWhiteSpace(modelAction.ImageName) ? "Action_" + modelAction.Id.TrimEnd("Action") : modelAction.ImageName;

            // GetImageInfo yields an empty info when no image exists under that name, which is
            // what marks an element as missing.
            if (ImageLoader.Instance.GetImageInfo(imageName).IsEmpty)
            {
                ElementWithMissingImage element = ElementWithMissingImage.Create(objectSpace.ElrivioSession, modelAction, imageName);

                collectionSource.Add(element);
            }
        }

        foreach (IModelClass modelClass in Application.Model.BOModel)
        {
            // Default class image name is "BO_" plus the type name, e.g. a class Invoice with no
            // ImageName is looked up as "BO_Invoice".
            string imageName = string.IsNullOrWhiteSpace(modelClass.ImageName) ? "BO_" + modelClass.TypeInfo.Name : modelClass.ImageName;

            if (ImageLoader.Instance.GetImageInfo(imageName).IsEmpty)
            {
                ElementWithMissingImage element = ElementWithMissingImage.Create(objectSpace.ElrivioSession, modelClass, imageName);

                collectionSource.Add(element);
            }

            if (modelClass.OwnMembers?.Count > 0)
            {
                foreach (IModelMember modelMember in modelClass.OwnMembers)
                {
                    ElrivioMemberInfo modelMemberInfo = modelMember.MemberInfo.ToElrivioMemberInfo();
                    // HashSet.Add returns false for an enum type already seen, so each enum is
                    // scanned once even when many members across classes use it.
                    if (modelMemberInfo.UnderlyingMemberType.IsEnum && enumTypes.Add(modelMemberInfo.UnderlyingMemberType))
                    {
                        // Public static fields of an enum are exactly its named values; the hidden
                        // instance field holding the value is not included.
                        foreach (FieldInfo field in modelMemberInfo.UnderlyingMemberType.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            CustomHasEnumImageArgs customHasEnumImageArgs = new(modelMemberInfo.UnderlyingMemberType, field);

                            ImageNameAttribute imageNameAttribute = field.GetCustomAttribute<ImageNameAttribute>();

                            if (!string.IsNullOrWhiteSpace(imageNameAttribute?.ImageName))
                            {
                                customHasEnumImageArgs.ImageName = imageNameAttribute.ImageName;
                                customHasEnumImageArgs.HasImage = !ImageLoader.Instance.GetImageInfo(imageNameAttribute.ImageName).IsEmpty;
                            }

                            // Subscribers to the static CustomizeHasEnumImage event run after the
                            // attribute check and may change ImageName and HasImage.
                            CustomizeHasEnumImage?.Invoke(this, customHasEnumImageArgs);

                            // A value is reported only when it has an image name and no image; a
                            // value for which neither the attribute nor a subscriber supplies a
                            // name is never listed.
                            if (!customHasEnumImageArgs.HasImage && !string.IsNullOrWhiteSpace(customHasEnumImageArgs.ImageName))
                            {
                                ElementWithMissingImage element = ElementWithMissingImage.Create(objectSpace.ElrivioSession, modelMemberInfo.UnderlyingMemberType, field.Name, customHasEnumImageArgs.ImageName);

                                collectionSource.Add(element);
                            }
                        }
                    }
                }
            }
        }

        ListView listView = Application.CreateListView(Application.FindListViewId(typeof(ElementWithMissingImage)), collectionSource, false);
        // The keyed entries switch off creating and deleting rows, since the list is a read-only
        // report.
        listView.AllowNew["NothingToAdd"] = false;
        listView.AllowDelete["NothingToDelete"] = false;

        e.View = listView;

        // Nothing is saved on accept because the rows live only in the non-persistent object
        // space; hiding Cancel leaves accept as the only way to close.
        e.DialogController.SaveOnAccept = false;
        e.DialogController.CancelAction.Active["NothingToCancel"] = false;
    }

    private void UpdateSchemaAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        using IElrivioUnitOfWork unitOfWork = this.UnitOfWorkFactory.CreateUnitOfWork();
        // The schema is updated before object type records are created, and both are committed
        // together.
        unitOfWork.UnitOfWork.UpdateSchema();
        unitOfWork.UnitOfWork.CreateObjectTypeRecords();
        unitOfWork.CommitChanges();
        // The type repository cache is cleared after the commit so its next use reloads data
        // reflecting the updated schema.
        XpoCache.BusinessModelTypeRepository.ClearCache();
    }

    private void SaveApplicationModelToStoreAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        // SaveModelChanges writes the current model differences before the confirmation box is
        // shown.
        this.Application.SaveModelChanges();
        IndependentMessageBox.Show(Application, LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralWindowController_SaveApplicationModelToStoreAction_Execute_ApplicationSettingsSavedSuccessfully);
    }

    private void InitUpdateHierarchicalNamesOfCompleteTreeActionItems()
    {
        UpdateHierarchicalNamesOfCompleteTreeAction.Items.Clear();
    }

    private void UpdateHierarchicalNamesOfCompleteTreeAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
    {
    }

    private void SendAllEmailMessagesAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        using var objectSpace = Application.CreateElrivioObjectSpace();
        IMailConfiguration mailConfiguration = objectSpace.ElrivioUnitOfWork.GetMailConfiguration();

        // When sending is disabled the method returns before any wait form appears, so nothing
        // needs hiding.
        if (!mailConfiguration.IsEnabled)
        {
            var msg = "Email sending is disabled in the configuration!";
            Application.ShowWarning(msg);
            return;
        }

        try
        {
            Application.ShowWaitForm();
            using (PersistentEmailManager emailManager = new(mailConfiguration))
            {
                // ToArray loads every queued email from the database before sending starts.
                var emails = emailManager.LoadEmailsFromDatabase(objectSpace.ElrivioUnitOfWork).ToArray();

                TaskUtils.ToSynchronousTask(() => emailManager.SendAllAsync(emails)).Wait();
            }
        }
        catch (Exception exception)
        {
            this.Logger.LogError(ElrivioLogSections.EMAILS, exception, "Exception while executin the SendAllEmailMessxagesAction Xaf action!");
            objectSpace.Rollback();
        }
        finally
        {
            Application.HideWaitForm();
        }
    }

    private void GenerateCalculatedIssuesActionExecute(SimpleExecuteContext context)
    {
        // Wait blocks until the calculation run finishes before the wait form is hidden and
        // success is reported.
        TaskUtils.ToSynchronousTask(() => CalculationIssuesManager.ExecuteAsync(UnitOfWorkFactory)).Wait();
        Application.HideWaitForm();
        Application.ShowInfo("Calculated Issue Manager was executed successfully. More information is in the SystemLogs section Data-validation.");
    }

    private void XpoLoggerActionOnExecute(SimpleExecuteContext context)
    {
        // XpoLogger.Enabled is static, so the toggle affects every user of XpoLogger in the
        // process, not just this window.
        XpoLogger.Enabled = !XpoLogger.Enabled;

        if (XpoLogger.Enabled)
        {
            Application.ShowAlert("XPO Logger enabled", "XPO Logger", ElrivioAlertLevel.Info, true, null);
        }
        else
        {
            Application.ShowAlert("XPO Logger disabled.", "XPO Logger", ElrivioAlertLevel.Info, true, null);
        }

        UpdateXpoLoggerActionCaption();
    }

    private void UpdateXpoLoggerActionCaption()
    {
        XpoLoggerAction.Caption = XpoLogger.Enabled ? "Disable XPO Logger" : "Enable XPO Logger";
    }

    #endregion
}
