#define IS_XAF_LDAP_AUTHENTICATION_SUPPORTED

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Authentication;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Logging;
using Microsoft.Extensions.Logging;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using DevExpress.Spreadsheet;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using DevExpress.Xpo;
using System.Reflection.Metadata;
using DevExpress.Utils;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Globalization;
using System.ComponentModel.Design;
using System.IO;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;

#if IS_XAF_LDAP_AUTHENTICATION_SUPPORTED
using VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using System.Security.Principal;
#endif

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class SystemSetupViewController : ElrivioWinViewController
{
    public SystemSetupViewController()
    {
        this.TargetObjectType = typeof(SystemSetup);
        this.TargetViewType = ViewType.DetailView;
    }

    public ElrivioSimpleAction TestSmtpConfigurationAction { get; private set; } = null!;
    public ElrivioPopupWindowAction SendTestSmtpEmailAction { get; private set; } = null!;
    public ElrivioSimpleAction VerifyLDAPAuthenticationConfigurationAction { get; private set; } = null!;
    public ElrivioSimpleAction ExportSystemSetupToXlsxAction { get; set; } = null!;

    public ElrivioSingleChoiceAction ChangeApplicationLanguageAction { get; set; } = null!;
    public ElrivioSingleChoiceAction ChangeApplicationRegionalFormatAction { get; set; } = null!;

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        TestSmtpConfigurationAction = factory.CreateSimpleAction("TestSmtpConfigurationAction", SecurityMode.AlwaysGranted)
            .SetCaption("Test SMTP connection")
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .OnExecute(TestSmtpConfigurationActionOnExecute)
            .Build();

        SendTestSmtpEmailAction = factory.CreatePopupWindowAction("SendTestSmtpEmailAction", SecurityMode.AlwaysGranted)
            .SetCaption("Send Test Email")
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .OnCreatePopupWindow(SendTestSmtpEmailActionCreatePopupWindow)
            .OnExecute(SendTestSmtpEmailActionOnExecute)
            .Build();

        VerifyLDAPAuthenticationConfigurationAction = factory.CreateSimpleAction("VerifyLDAPAuthenticationConfigurationAction", SecurityMode.AlwaysGranted)
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(VerifyLDAPAuthenticationConfigurationActionOnExecute)
            .Build();

        ExportSystemSetupToXlsxAction = factory.CreateSimpleAction("ExportSystemSetupToXlsxAction", SecurityMode.AlwaysGranted)
            .WithoutWaitForm()
            .SetImageName("Action_Export")
            .SetCaption("Export To Xlsx")
            .SetTargetViewType(ViewType.DetailView)
            .OnExecute(ExportSystemSetupToXlsxActionOnExecute)
            .Build();

        ChangeApplicationLanguageAction = factory.CreateSingleChoiceAction("ChangeApplicationLanguageAction", SecurityMode.AlwaysGranted)
            .SetConfirmationMessage(string.Format(Localization.LocalizationResource.ChangingTheApplicationLanguageWillNotAffectUsersWhoHaveAlreadySetTheirPreferredLanguageWouldYouLikeToContinue, Environment.NewLine))
            .SetImageName("Action_Language")
            .ShowItemsOnClick()
            .SetTargetViewType(ViewType.DetailView)
            .WithoutCurrentSelection()
            .SetObjectSpaceRefreshAfterExecution()
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Deactivate)
            .OnExecute(ChangeApplicationLanguageActionOnExecute)
            .Build();

        ChangeApplicationRegionalFormatAction = factory.CreateSingleChoiceAction("ChangeApplicationRegionalFormatAction", SecurityMode.AlwaysGranted)
            .SetConfirmationMessage(string.Format(Localization.LocalizationResource.ChangingTheApplicationRegionWillNotAffectUsersWhoHaveAlreadySetTheirPreferredRegionWouldYouLikeToContinue, Environment.NewLine))
            .SetImageName("Action_RegionalFormat")
            .ShowItemsOnClick()
            .SetTargetViewType(ViewType.DetailView)
            .WithoutCurrentSelection()
            .SetObjectSpaceRefreshAfterExecution()
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Deactivate)
            .OnExecute(ChangeApplicationRegionalFormatActionOnExecute)
            .Build();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        if (this.IsDetailView())
        {
            GeneralWinMainWindowController.HandleLanguageActionOnActivated(this.ElrivioApplication, this.ChangeApplicationLanguageAction, LanguageXafActionType.ChangeApplicationLanguageAction);
            GeneralWinMainWindowController.HandleRegionalFormatActionOnActivated(this.ElrivioApplication, this.ChangeApplicationRegionalFormatAction, RegionalFormatXafActionType.ChangeApplicationRegionalFormatAction);

        }

        this.ObjectSpace.Committing += this.ObjectSpace_Committing;
    }

    protected override void OnDeactivated()
    {
        if (this.ObjectSpace is not null)
        {
            this.ObjectSpace.Committing -= this.ObjectSpace_Committing;
        }

        base.OnDeactivated();
    }

    private void ObjectSpace_Committing(object? sender, CancelEventArgs e)
    {
        IElrivioObjectSpace? elrivioObjectSpace = this.ObjectSpace;
        if (elrivioObjectSpace is null)
        {
            return;
        }

        var systemSetup = elrivioObjectSpace.GetObjectsToSave(false).OfType<SystemSetup>().FirstOrDefault();
    }

    private void TestSmtpConfigurationActionOnExecute(SimpleExecuteContext context)
    {
        bool success;
        string? errorMessage = null;
        try
        {
            this.Application.ShowWaitForm();

            var smtpConfigurationOptions = this.GetCurrentObject<IMailConfiguration>()
                .ToSmtpOptions();

            if (smtpConfigurationOptions.Timeout == null ||
                smtpConfigurationOptions.Timeout.Value.TotalSeconds > 10)
            {
                smtpConfigurationOptions.Timeout = TimeSpan.FromSeconds(10);
            }

            using var smtpClient = SmtpClientFactory.CreateSmtpClient(smtpConfigurationOptions);
            TaskUtils.ToSynchronousTask(() => smtpClient.ConnectAsync())
                .Wait();

            success = true;
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
            success = false;
        }
        finally
        {
            this.Application.HideWaitForm();
        }

        if (success)
        {
            var message = "The connection with the SMTP server was successfully established.";
            this.Application.ShowInfo(message);
        }
        else
        {
            string message = "The connection to the SMTP server could not be established";
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                message = string.Format(Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_FailErrorMessage, message, Environment.NewLine, errorMessage);
            }
            this.Application.ShowWarning(message);
        }
    }

    private void SendTestSmtpEmailActionOnExecute(PopupWindowExecuteContext obj)
    {
        var dialog = obj.GetPopupWindowCurrentObject<SendTestEmailDialog>();

        bool success;
        string? errorMessage = null;
        try
        {
            this.Application.ShowWaitForm();

            var smtpConfigurationOptions = dialog.Configuration
                .ToSmtpOptions();

            if (smtpConfigurationOptions.Timeout == null ||
                smtpConfigurationOptions.Timeout.Value.TotalSeconds > 10)
            {
                smtpConfigurationOptions.Timeout = TimeSpan.FromSeconds(10);
            }

            using var smtpClient = SmtpClientFactory.CreateSmtpClient(smtpConfigurationOptions);
            TaskUtils.ToSynchronousTask(() => smtpClient.ConnectAsync())
                .Wait();

            var message = MailMessage.CreatePlainText(dialog.Subject, dialog.Body);
            message.SetFromAddress(dialog.Configuration.Mail_OutgoingMailAddress);
            message.AddToRecipient(dialog.Recipient);

            TaskUtils.ToSynchronousTask(() => smtpClient.SendAsync(message))
                .Wait();

            success = true;
        }
        catch (Exception ex)
        {
            errorMessage = ex.Message;
            success = false;
        }
        finally
        {
            this.Application.HideWaitForm();
        }

        if (success)
        {
            var message = Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_Success;
            this.Application.ShowInfo(message);
        }
        else
        {
            string message = Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_Fail;
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                message = string.Format(Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_FailErrorMessage, message, Environment.NewLine, errorMessage);
            }
            this.Application.ShowWarning(message);
        }
    }

    private void SendTestSmtpEmailActionCreatePopupWindow(PopupWindowCreateContext obj)
    {
        var configuration = this.GetCurrentObject<SystemSetup>(obj.ObjectSpace);
        var user = this.ObjectSpace.GetCurrentUserFromDatabase(false);

        var sendTestEmailDialog = obj.ObjectSpace.CreateObject<SendTestEmailDialog>();
        sendTestEmailDialog.Configuration = configuration;
        sendTestEmailDialog.Recipient = user.GetNotificationEmailAddress();
        sendTestEmailDialog.Subject = string.Format(System.Globalization.CultureInfo.InvariantCulture, Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_CustomizePopupWindowParams_TestSubject, this.Application.ApplicationName);
        sendTestEmailDialog.Body = string.Format(System.Globalization.CultureInfo.InvariantCulture, Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_CustomizePopupWindowParams_TestBody,
            this.Application.ApplicationName,
            Environment.NewLine,
            configuration.Mail_HostName,
            configuration.Mail_Port,
            configuration.Mail_OutgoingMailAddress);

        obj.ObjectToShow = sendTestEmailDialog;
    }

    private void VerifyLDAPAuthenticationConfigurationActionOnExecute(SimpleExecuteContext obj)
    {
        var authenticationConfiguration = this.GetCurrentObject<IAuthenticationConfiguration>();
        if (authenticationConfiguration is not null)
        {
            var result = (IsSuccess: false, Message: string.Empty);
            var hasFixAttempt = false;

            try
            {
                this.Application.ShowWaitForm();
                result = this.VerifyLDAPAuthenticationConfiguration(authenticationConfiguration);
            }
            finally
            {
                this.Application.HideWaitForm();
            }

            if (!result.IsSuccess)
            {
                var answer = this.Application
                    .ShowQuestion($"{result.Message}\n{Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_AskForAutofixConfiguration}");
                if (answer == VELTETOR.Enterprise.UI.Dialogs.GeneralDialogResult.Yes)
                {
                    hasFixAttempt = true;
                    try
                    {
                        this.Application.ShowWaitForm();
                        this.TryToFixLDAPAuthenticationConfiguration(authenticationConfiguration);
                        result = this.VerifyLDAPAuthenticationConfiguration(authenticationConfiguration);
                    }
                    catch
                    {
                        // On any exception, we continue without further feedback
                    }
                    finally
                    {
                        this.Application.HideWaitForm();
                    }
                }
            }

            if (result.IsSuccess)
            {
                this.Application.ShowInfo(result.Message);
            }
            else
            {
                var msg = result.Message;
                if (hasFixAttempt)
                {
                    msg = result.Message + "\n" + Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_AutofixNeedsManualFixes;
                }
                this.Application.ShowInfo(msg);
            }
        }
        else
        {
            this.Application.ShowInfo(Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_NotALDAPConfiguration);
            return;
        }
    }

    private void TryToFixLDAPAuthenticationConfiguration(IAuthenticationConfiguration configuration)
    {
#if IS_XAF_LDAP_AUTHENTICATION_SUPPORTED
        if (string.IsNullOrWhiteSpace(configuration.LDAPHost))
        {
            // Try to query the domain and/or LDAP host from the operating system (logon server env: \\<LDAPHost>)
            var logonServerStr = Environment.GetEnvironmentVariable("LOGONSERVER");
            if (!string.IsNullOrWhiteSpace(logonServerStr))
            {
                var logonServer = new Uri(logonServerStr);
                ((SystemSetup)configuration).Authentication_LDAPHost = logonServer.Host;
            }
        }
        if (string.IsNullOrWhiteSpace(((ILDAPAuthenticationConfiguration)configuration).LDAPUser))
        {
            // Try to query the windows identity for the username
            try
            {
                var username = CustomAuthenticationHelper.GetUsername(WindowsIdentity.GetCurrent());
                ((SystemSetup)configuration).Authentication_LDAPLoginUser = username;
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ElrivioLogSections.SECURITY, ex, "");
            }
        }

        if (configuration.LDAPHost is not null)
        {
            // Derive schemed authentication type if not explicitly set
            if (!string.IsNullOrEmpty(((ILDAPAuthenticationConfiguration)configuration).LDAPUser) &&
                configuration.LDAPAuthenticationType == LDAPAuthenticationType.Unspecified)
            {
                ((SystemSetup)configuration).Authentication_LDAPAuthenticationType = LDAPAuthenticationType.SchemedSslOnly;
            }

            // With access credentials, try to resolve domain services name and fill base DN if not set    
            if (!string.IsNullOrWhiteSpace(((ILDAPAuthenticationConfiguration)configuration).LDAPUser) &&
                !string.IsNullOrWhiteSpace(((ILDAPAuthenticationConfiguration)configuration).LDAPPassword))
            {
                using var browser = new LDAPBrowser(configuration);
                if (browser.LDAPServiceName != configuration.LDAPDomainName)
                {
                    ((SystemSetup)configuration).Authentication_LDAPDomainName = browser.LDAPServiceName;
                }
                if (string.IsNullOrWhiteSpace(configuration.LDAPBaseDN))
                {
                    ((SystemSetup)configuration).Authentication_LDAPBaseDN = browser.RootDomainNamingContext;
                }

                // If also filter is not set, apply a default filter to help users get started
                if (string.IsNullOrWhiteSpace(configuration.LDAPFilter))
                {
                    ((SystemSetup)configuration).Authentication_LDAPFilter = "(&(objectClass=user)(!(|(cn=DiscoverySearchMailbox*)(cn=ExchangeOnline-ApplicationAccount)(cn=FederatedEmail*)(cn=HealthMailbox*)(cn=Migration.*)(cn=SystemMailbox*))))";
                }
            }
        }
#endif
    }

    /// <summary>
    /// Returns true, if the authentication configuration is valid and can be used for authentication; otherwise returns false with an error message.
    /// </summary>
    private (bool IsSuccess, string Message) VerifyLDAPAuthenticationConfiguration(IAuthenticationConfiguration configuration)
    {
        bool success = true;

        var stb = new StringBuilder();
        stb.AppendLine($"{Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_ConfigurationErrorsHeader}\n");

        if (string.IsNullOrWhiteSpace(configuration.LDAPHost))
        {
            success = false;
            stb.AppendLine($"{Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_Error_LDAPHostIsNotSet}");
        }

        if (string.IsNullOrEmpty(((ILDAPAuthenticationConfiguration)configuration).LDAPUser) &&
           string.IsNullOrEmpty(((ILDAPAuthenticationConfiguration)configuration).LDAPPassword))
        {
            success = false;
            stb.AppendLine($"{Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_Error_CredentialsAreNotSet}");
        }

        if (!string.IsNullOrEmpty(((ILDAPAuthenticationConfiguration)configuration).LDAPUser) &&
            configuration.LDAPAuthenticationType == LDAPAuthenticationType.Unspecified)
        {
            success = false;
            stb.AppendLine($"{Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_Error_NotValidLDAPAuthenticationType}");
        }

#if IS_XAF_LDAP_AUTHENTICATION_SUPPORTED
        if (!string.IsNullOrWhiteSpace(configuration.LDAPHost))
        {
            if (!string.IsNullOrWhiteSpace(((ILDAPAuthenticationConfiguration)configuration).LDAPUser))
            {
                try {
                    using var browser = new LDAPBrowser(configuration);

                    if (configuration.LDAPDomainName != browser.LDAPServiceName)
                    {
                        success = false;
                        stb.AppendLine(string.Format(Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_Error_ChangeMessage, "LDAPDomainName", string.IsNullOrWhiteSpace(configuration.LDAPDomainName) ? "?" : configuration.LDAPDomainName, browser.LDAPServiceName));
                    }
                } catch (Exception ex) {
                    success = false;
                    stb.AppendLine($"{Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_Error_CannotConnect}");
                    this.Logger.LogError(ElrivioLogSections.SECURITY, ex, "");
                }
            }
        }
#endif

        if (success)
        {
            stb = new StringBuilder(Localization.LocalizationResource.VerifyLDAPAuthenticationConfiguration_ConfigOK);
        }

        return (success, stb.ToString());
    }

    protected override bool IsRelevant(XafApplication application, IViewTag? viewTag)
    {
        if (base.IsRelevant(application, viewTag))
        {
            return viewTag?.IsDetailView() ?? false;
        }

        return false;
    }

    private void ChangeApplicationLanguageActionOnExecute(SingleChoiceExecuteContext context)
    {
        var selectedItemCode = context.GetSelectedItem().Data?.ToString();
        if (string.IsNullOrWhiteSpace(selectedItemCode))
        {
            throw new InvalidOperationException("Selected choice action item has no data!");
        }

        var elrivioSelectedLanguage = ElrivioLanguageExtension.FromCode(selectedItemCode);

        using (var unitOfWork = this.UnitOfWorkFactory.CreateUnitOfWork())
        {
            var systemSetup = SystemSetup.GetConfiguration(unitOfWork);
            systemSetup.General_Language = elrivioSelectedLanguage;
            unitOfWork.CommitChanges();

            GlobalizationManager.SetGlobalApplicationLanguage(systemSetup.General_Language, systemSetup.General_RegionalFormat, systemSetup.General_CurrencySymbol);
            GlobalizationManager.ReloadThreadCultureFromLocalLanguageAndRegion();
        }

        // Update caption of available language options.
        GeneralWinMainWindowController.UpdateLanguageActionItemsCaption(this.ElrivioApplication, this.ChangeApplicationLanguageAction, LanguageXafActionType.ChangeApplicationLanguageAction);

        // Update language menu items, if they are available
        var mainWindowController = this.Application?.MainWindow?.GetController<GeneralWinMainWindowController>();
        if (mainWindowController?.LanguageAction is not null)
        {
            // Update caption of available language options.
            GeneralWinMainWindowController.UpdateLanguageActionItemsCaption(this.ElrivioApplication, mainWindowController.LanguageAction, LanguageXafActionType.LanguageAction);
        }
    }

    private void ChangeApplicationRegionalFormatActionOnExecute(SingleChoiceExecuteContext context)
    {
        var selectedRegionalFormat = context.GetSelectedItemData<ElrivioRegionalFormat>();

        using (var unitOfWork = this.UnitOfWorkFactory.CreateUnitOfWork())
        {
            var systemSetup = SystemSetup.GetConfiguration(unitOfWork);
            systemSetup.General_RegionalFormat = selectedRegionalFormat;
            unitOfWork.CommitChanges();

            GlobalizationManager.SetGlobalApplicationLanguage(systemSetup.General_Language, systemSetup.General_RegionalFormat, systemSetup.General_CurrencySymbol);
            GlobalizationManager.ReloadThreadCultureFromLocalLanguageAndRegion();
        }

        // Update caption of available regional format options.
        GeneralWinMainWindowController.UpdateRegionalFormatActionItemsCaption(this.ElrivioApplication, this.ChangeApplicationRegionalFormatAction, RegionalFormatXafActionType.ChangeApplicationRegionalFormatAction);

        // Update regional format menu items, if they are available
        var mainWindowController = this.Application?.MainWindow?.GetController<GeneralWinMainWindowController>();
        if (mainWindowController?.RegionalFormatAction is not null)
        {
            // Update caption of available regional format options.
            GeneralWinMainWindowController.UpdateRegionalFormatActionItemsCaption(this.ElrivioApplication, mainWindowController.RegionalFormatAction, RegionalFormatXafActionType.RegionalFormatAction);
        }
    }

    private void ExportSystemSetupToXlsxActionOnExecute(SimpleExecuteContext context)
    {
        using (var saveDialog = this.Application.CreateSaveFileDialog())
        {
            saveDialog.FileName = this.TypeInfo.Type.Name + ".xlsx";
            saveDialog.Filter = "Excel|*xlsx";

            if (saveDialog.ShowDialog() == VELTETOR.Enterprise.UI.Dialogs.GeneralDialogResult.OK)
            {
                this.Application.ShowWaitForm();

                var doc = new Workbook();

                Worksheet? worksheet = null;
                var worksheetName = this.TypeInfo.Type.Name;

                if (File.Exists(saveDialog.FileName))
                {
                    doc.LoadDocument(saveDialog.FileName, DocumentFormat.Xlsx);
                    worksheet = doc.Worksheets.FirstOrDefault(x => x.Name == worksheetName);
                    if (worksheet is not null)
                    {
                        worksheet.Clear(worksheet.GetUsedRange());
                    }
                    else
                    {
                        worksheet = doc.Worksheets.Add(worksheetName);
                    }
                }
                else
                {
                    worksheet = doc.Worksheets[0];
                    worksheet.Name = worksheetName;
                }

                var systemSetup = this.GetCurrentObject() as SystemSetup;

                var row = 0;
                foreach (var member in GetMembersToExport())
                {
                    var cell = worksheet[0, row];
                    cell.Value = member.Name;
                    cell.Font.FontStyle = SpreadsheetFontStyle.Bold;
                    cell.ColumnWidthInCharacters = 30;

                    row++;
                }

                row = 0;
                foreach (var member in GetMembersToExport())
                {
                    var cell = worksheet[1, row];

                    var objValue = member.GetValue(systemSetup);
                    if (objValue is not null)
                    {

                        if (typeof(ElrivioBaseObject).IsAssignableFrom(member.MemberType))
                        {
                            if (objValue is IIdOriginalSupported valueIdOriginal)
                            {
                                cell.Value = valueIdOriginal.IdOriginal;

                            }
                        }
                        else
                        {
                            cell.Value = objValue switch
                            {
                                int value => value,
                                float value => value,
                                decimal value => value,
                                long value => value,
                                bool value => value,
                                DateTime value => value,
                                _ => null
                            };

                            if (cell.Value.IsEmpty)
                            {
                                if (objValue is double d)
                                {
                                    var timeSpanAttribute = member.FindAttribute<BusinessModelling.Attributes.TimeSpanEditorOptionsAttribute>();
                                    if (timeSpanAttribute is not null)
                                    {
                                        var converter = new VELTETOR.Utils.Converters.TimeSpanConverter(false, timeSpanAttribute.NumberOfHoursInOneDay, timeSpanAttribute.EmptyNotNullvalue, timeSpanAttribute.TimeSpanUnit);
                                        cell.Value = converter.ConvertToTimeSpan(d, false, false, TimeSpanOverflowMode.SuspendOperation)!.Value.ToTimeSpanExpression(timeSpanAttribute.NumberOfHoursInOneDay);
                                    }
                                    else
                                    {
                                        cell.Value = d;
                                    }
                                }
                                else if (TypeUtils.IsNumericType(member.MemberType))
                                {
                                    cell.Value = objValue.ToString();
                                }
                                else
                                {
                                    cell.Value = objValue.ToString();
                                }
                            }
                        }
                    }

                    row++;
                }

                worksheet.ScrollToRow(0);

                doc.SaveDocument(saveDialog.FileName, DocumentFormat.Xlsx);

                string fileNameToOpen = saveDialog.FileName;
                ElrivioAlertInfo alertInfo = new ElrivioAlertInfo("System configuration", "Export was completed successfully.");
                alertInfo.Buttons.Add(new ElrivioAlertButton("Open excel", "Action_Open_Object", () =>
                {
                    ProcessUtils.StartWithShell(fileNameToOpen);
                }));
                this.Application.ShowAlert(alertInfo, true);
            }
        }
    }

    IEnumerable<IMemberInfo> GetMembersToExport()
    {
        return this.TypeInfo.GetMembers()
            .Where(x =>
            {
                if (x.IsPersistent &&
                    x.Name != nameof(IIntIdentifiedObject.Id) &&
                    x.Name != nameof(ElrivioBaseObject.GCRecord) &&
                    x.Name != nameof(ElrivioBaseObject.OptimisticLockField) &&
                    nameof(ElrivioBaseObject.ObjectType) != x.Name &&
                    nameof(ElrivioBaseObject.ObjectAuthor) != x.Name &&
                    nameof(ElrivioBaseObject.ObjectOwner) != x.Name &&
                    nameof(ElrivioBaseObject.ObjectLastUpdateAuthor) != x.Name &&
                    x.IsPublic)
                {
                    var valueConverterAttribute = x.FindAttribute<DevExpress.Xpo.ValueConverterAttribute>();
                    if (valueConverterAttribute is null || valueConverterAttribute is not null && valueConverterAttribute.ConverterType != typeof(VELTETOR.Enterprise.Xpo.ValueConverters.SecurityValueConverter))
                    {
                        return true;
                    }
                }
                return false;
            })
            .OrderBy(x => x.Name);
    }
}
