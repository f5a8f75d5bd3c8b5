namespace Installer.Localization
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class LocalizationResource
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationResource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Installer.Localization.LocalizationResource", typeof(LocalizationResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        public static string ActualVersionInstalled
        {
            get
            {
                return ResourceManager.GetString("ActualVersionInstalled", resourceCulture);
            }
        }
        public static string ActualVersionInstalledDesc
        {
            get
            {
                return ResourceManager.GetString("ActualVersionInstalledDesc", resourceCulture);
            }
        }
        public static string Application0AlreadyExistsUnder1
        {
            get
            {
                return ResourceManager.GetString("Application0AlreadyExistsUnder1", resourceCulture);
            }
        }
        public static string Application0CreatedAt1
        {
            get
            {
                return ResourceManager.GetString("Application0CreatedAt1", resourceCulture);
            }
        }
        public static string ApplicationExitError
        {
            get
            {
                return ResourceManager.GetString("ApplicationExitError", resourceCulture);
            }
        }
        public static string ApplicationNotFoundAtPath
        {
            get
            {
                return ResourceManager.GetString("ApplicationNotFoundAtPath", resourceCulture);
            }
        }
        public static string ApplicationPool0CreatedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("ApplicationPool0CreatedSuccessfully", resourceCulture);
            }
        }
        public static string ApplicationPool0Exception1
        {
            get
            {
                return ResourceManager.GetString("ApplicationPool0Exception1", resourceCulture);
            }
        }
        public static string ApplicationPoolPoolNameAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("ApplicationPoolPoolNameAlreadyExists", resourceCulture);
            }
        }
        public static string CancelConfirmationTitle
        {
            get
            {
                return ResourceManager.GetString("CancelConfirmationTitle", resourceCulture);
            }
        }
        public static string CheckingWasSuccessfully
        {
            get
            {
                return ResourceManager.GetString("CheckingWasSuccessfully", resourceCulture);
            }
        }
        public static string ChooseFolder
        {
            get
            {
                return ResourceManager.GetString("ChooseFolder", resourceCulture);
            }
        }
        public static string ConfirmCancelInstallation
        {
            get
            {
                return ResourceManager.GetString("ConfirmCancelInstallation", resourceCulture);
            }
        }
        public static string ConnectionDBControl_ErrorOpeningUrl
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_ErrorOpeningUrl", resourceCulture);
            }
        }
        public static string ConnectionDBControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Completed
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Completed", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_FileFound
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_FileFound", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_NoChanges
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_NoChanges", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_AlreadyOk
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_AlreadyOk", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_Checking
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_Checking", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_Error_Manual
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_Error_Manual", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_Error_Permission
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_Error_Permission", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_FileNotFound
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_FileNotFound", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_FileNotFound_Manual
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_FileNotFound_Manual", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_Fixing
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_Fixing", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step1_Success
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step1_Success", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Adding
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Adding", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Checking
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Checking", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Error_Manual
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Error_Manual", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Error_ManualRule
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Error_ManualRule", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Error_Permission
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Error_Permission", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_FileNotFound
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_FileNotFound", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_FileNotFound_Manual
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_FileNotFound_Manual", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step2_Success
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step2_Success", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step3_Restarting
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step3_Restarting", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step3_Warning
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step3_Warning", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Step3_Warning_Manual
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Step3_Warning_Manual", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_AutoFix_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_AutoFix_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_DatabaseExists
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_DatabaseExists", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_DatabaseNotExists
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_DatabaseNotExists", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_Detail
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_Detail", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_OpeningFile
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_OpeningFile", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_PgHbaConfError_Description
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_PgHbaConfError_Description", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_PostgreSqlConfError_Description
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_PostgreSqlConfError_Description", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_PostgreSqlConfError_Note
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_PostgreSqlConfError_Note", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_RestartService_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_RestartService_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_RestartService_Error_Manual
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_RestartService_Error_Manual", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_RestartService_Restarting
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_RestartService_Restarting", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_RestartService_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_RestartService_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_SearchingPgHbaConf
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_SearchingPgHbaConf", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_SearchingPgHbaConf_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_SearchingPgHbaConf_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_SearchingPostgreSqlConf
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_SearchingPostgreSqlConf", resourceCulture);
            }
        }
        public static string ConnectionDBControl_Log_SearchingPostgreSqlConf_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_Log_SearchingPostgreSqlConf_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_NoChanges
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_NoChanges", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_NoChanges_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_NoChanges_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_RestartWarning
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_RestartWarning", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_RestartWarning_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_RestartWarning_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_Success
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_Success", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_AutoFix_Success_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_AutoFix_Success_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_InstallingPostgre_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_InstallingPostgre_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_OpeningFile_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_OpeningFile_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_PgHbaConfNotFound
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_PgHbaConfNotFound", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_PostgreOnly
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_PostgreOnly", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_PostgreSqlConfNotFound
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_PostgreSqlConfNotFound", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_RestartService_Error
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_RestartService_Error", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_RestartService_Error2
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_RestartService_Error2", resourceCulture);
            }
        }
        public static string ConnectionDBControl_MessageBox_RestartService_Success_Title
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_MessageBox_RestartService_Success_Title", resourceCulture);
            }
        }
        public static string ConnectionDBControl_PostgreSQLNetworkConnectionRejected
        {
            get
            {
                return ResourceManager.GetString("ConnectionDBControl_PostgreSQLNetworkConnectionRejected", resourceCulture);
            }
        }
        public static string ConnectionError
        {
            get
            {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        public static string CopyingUninstallFiles
        {
            get
            {
                return ResourceManager.GetString("CopyingUninstallFiles", resourceCulture);
            }
        }
        public static string DecompressControl_ErrorChangingLanguage
        {
            get
            {
                return ResourceManager.GetString("DecompressControl_ErrorChangingLanguage", resourceCulture);
            }
        }
        public static string DecompressControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("DecompressControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string DecompressControl_Log_NoNETSupportInstalled
        {
            get
            {
                return ResourceManager.GetString("DecompressControl_Log_NoNETSupportInstalled", resourceCulture);
            }
        }
        public static string DecompressErr
        {
            get
            {
                return ResourceManager.GetString("DecompressErr", resourceCulture);
            }
        }
        public static string DecompressFinished
        {
            get
            {
                return ResourceManager.GetString("DecompressFinished", resourceCulture);
            }
        }
        public static string DefaultConfigControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("DefaultConfigControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string Error
        {
            get
            {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        public static string ErrorAppVersionCheck
        {
            get
            {
                return ResourceManager.GetString("ErrorAppVersionCheck", resourceCulture);
            }
        }
        public static string ErrorAppVersionCheckDesc
        {
            get
            {
                return ResourceManager.GetString("ErrorAppVersionCheckDesc", resourceCulture);
            }
        }
        public static string ErrorChooseDatabaseType
        {
            get
            {
                return ResourceManager.GetString("ErrorChooseDatabaseType", resourceCulture);
            }
        }
        public static string ErrorConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("ErrorConnectionFailed", resourceCulture);
            }
        }
        public static string ErrorDecompressFailed
        {
            get
            {
                return ResourceManager.GetString("ErrorDecompressFailed", resourceCulture);
            }
        }
        public static string ErrorDecompressNoSourceFile
        {
            get
            {
                return ResourceManager.GetString("ErrorDecompressNoSourceFile", resourceCulture);
            }
        }
        public static string ErrorGizmoNotFound
        {
            get
            {
                return ResourceManager.GetString("ErrorGizmoNotFound", resourceCulture);
            }
        }
        public static string ErrorLoadYaml
        {
            get
            {
                return ResourceManager.GetString("ErrorLoadYaml", resourceCulture);
            }
        }
        public static string ErrorOccurredDuringInstallationCompletion
        {
            get
            {
                return ResourceManager.GetString("ErrorOccurredDuringInstallationCompletion", resourceCulture);
            }
        }
        public static string ErrorPowerShell
        {
            get
            {
                return ResourceManager.GetString("ErrorPowerShell", resourceCulture);
            }
        }
        public static string ErrorUnkownDatabaseConnectionType
        {
            get
            {
                return ResourceManager.GetString("ErrorUnkownDatabaseConnectionType", resourceCulture);
            }
        }
        public static string ErrorWhenCalculatingFolderSize0
        {
            get
            {
                return ResourceManager.GetString("ErrorWhenCalculatingFolderSize0", resourceCulture);
            }
        }
        public static string ErrorWithCopyFIles
        {
            get
            {
                return ResourceManager.GetString("ErrorWithCopyFIles", resourceCulture);
            }
        }
        public static string FilesSuccessfullyCopied
        {
            get
            {
                return ResourceManager.GetString("FilesSuccessfullyCopied", resourceCulture);
            }
        }
        public static string FillInTheParameter
        {
            get
            {
                return ResourceManager.GetString("FillInTheParameter", resourceCulture);
            }
        }
        public static string FinishInstallControl_FinishButton
        {
            get
            {
                return ResourceManager.GetString("FinishInstallControl_FinishButton", resourceCulture);
            }
        }
        public static string FinishInstallControl_InstallationCompletedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("FinishInstallControl_InstallationCompletedSuccessfully", resourceCulture);
            }
        }
        public static string FinishInstallControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("FinishInstallControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string FinishWebInstallControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("FinishWebInstallControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string Form_PageTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("Form_PageTypeNotFound", resourceCulture);
            }
        }
        public static string FormTitle
        {
            get
            {
                return ResourceManager.GetString("FormTitle", resourceCulture);
            }
        }
        public static string GizmoExitedWithErrorCode
        {
            get
            {
                return ResourceManager.GetString("GizmoExitedWithErrorCode", resourceCulture);
            }
        }
        public static string IISServiceIsNotAvailableOnYourComputer
        {
            get
            {
                return ResourceManager.GetString("IISServiceIsNotAvailableOnYourComputer", resourceCulture);
            }
        }
        public static string IISTools_Log_ApplicationDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_ApplicationDoesNotExist", resourceCulture);
            }
        }
        public static string IISTools_Log_ApplicationRemovedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_ApplicationRemovedSuccessfully", resourceCulture);
            }
        }
        public static string IISTools_Log_AppPoolDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_AppPoolDoesNotExist", resourceCulture);
            }
        }
        public static string IISTools_Log_AppPoolRemovedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_AppPoolRemovedSuccessfully", resourceCulture);
            }
        }
        public static string IISTools_Log_AppPoolStillInUse
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_AppPoolStillInUse", resourceCulture);
            }
        }
        public static string IISTools_Log_AppPoolStopped
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_AppPoolStopped", resourceCulture);
            }
        }
        public static string IISTools_Log_ErrorRemovingApplication
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_ErrorRemovingApplication", resourceCulture);
            }
        }
        public static string IISTools_Log_ErrorRemovingAppPool
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_ErrorRemovingAppPool", resourceCulture);
            }
        }
        public static string IISTools_Log_UpdatedApplicationPoolName
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_UpdatedApplicationPoolName", resourceCulture);
            }
        }
        public static string IISTools_Log_UpdatedPhysicalPathForApplication
        {
            get
            {
                return ResourceManager.GetString("IISTools_Log_UpdatedPhysicalPathForApplication", resourceCulture);
            }
        }
        public static string IISTools_WebNotFound
        {
            get
            {
                return ResourceManager.GetString("IISTools_WebNotFound", resourceCulture);
            }
        }
        public static string IISTools_WebsiteAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("IISTools_WebsiteAlreadyExists", resourceCulture);
            }
        }
        public static string IISTools_WebsiteCreated
        {
            get
            {
                return ResourceManager.GetString("IISTools_WebsiteCreated", resourceCulture);
            }
        }
        public static string InstalationControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("InstalationControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string InstalationDesktopControl_ErrorOccurred
        {
            get
            {
                return ResourceManager.GetString("InstalationDesktopControl_ErrorOccurred", resourceCulture);
            }
        }
        public static string InstalationDesktopControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("InstalationDesktopControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string InstalationDesktopControl_RepairApplicationButton
        {
            get
            {
                return ResourceManager.GetString("InstalationDesktopControl_RepairApplicationButton", resourceCulture);
            }
        }
        public static string InstalationDesktopControl_UpdateApplicationButton
        {
            get
            {
                return ResourceManager.GetString("InstalationDesktopControl_UpdateApplicationButton", resourceCulture);
            }
        }
        public static string InstalationWebControl_ErrorOccurred
        {
            get
            {
                return ResourceManager.GetString("InstalationWebControl_ErrorOccurred", resourceCulture);
            }
        }
        public static string InstalationWebControl_ErrorProcessingJson
        {
            get
            {
                return ResourceManager.GetString("InstalationWebControl_ErrorProcessingJson", resourceCulture);
            }
        }
        public static string InstalationWebControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("InstalationWebControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string InstalationWebControl_Log_ConfigurationUpdated
        {
            get
            {
                return ResourceManager.GetString("InstalationWebControl_Log_ConfigurationUpdated", resourceCulture);
            }
        }
        public static string InstalationWebControl_RepairApplicationButton
        {
            get
            {
                return ResourceManager.GetString("InstalationWebControl_RepairApplicationButton", resourceCulture);
            }
        }
        public static string InstallationCanceledByUser
        {
            get
            {
                return ResourceManager.GetString("InstallationCanceledByUser", resourceCulture);
            }
        }
        public static string InstallationCancelled
        {
            get
            {
                return ResourceManager.GetString("InstallationCancelled", resourceCulture);
            }
        }
        public static string InstallationSuccessfullyCompleted
        {
            get
            {
                return ResourceManager.GetString("InstallationSuccessfullyCompleted", resourceCulture);
            }
        }
        public static string InstallTheDesktopClientApplicationOrSetUpTheWebAPIService
        {
            get
            {
                return ResourceManager.GetString("InstallTheDesktopClientApplicationOrSetUpTheWebAPIService", resourceCulture);
            }
        }
        public static string InvalidServiceName
        {
            get
            {
                return ResourceManager.GetString("InvalidServiceName", resourceCulture);
            }
        }
        public static string Logger_LogFilePathCannotBeEmpty
        {
            get
            {
                return ResourceManager.GetString("Logger_LogFilePathCannotBeEmpty", resourceCulture);
            }
        }
        public static string NetFramework6CheckError
        {
            get
            {
                return ResourceManager.GetString("NetFramework6CheckError", resourceCulture);
            }
        }
        public static string NetFramework6InstallPrompt
        {
            get
            {
                return ResourceManager.GetString("NetFramework6InstallPrompt", resourceCulture);
            }
        }
        public static string NetFramework6Missing
        {
            get
            {
                return ResourceManager.GetString("NetFramework6Missing", resourceCulture);
            }
        }
        public static string NetFramework6RequiredWarning
        {
            get
            {
                return ResourceManager.GetString("NetFramework6RequiredWarning", resourceCulture);
            }
        }
        public static string NewVersionAvailable
        {
            get
            {
                return ResourceManager.GetString("NewVersionAvailable", resourceCulture);
            }
        }
        public static string NewVersionAvailableDesc
        {
            get
            {
                return ResourceManager.GetString("NewVersionAvailableDesc", resourceCulture);
            }
        }
        public static string NoAvailablePortsFound
        {
            get
            {
                return ResourceManager.GetString("NoAvailablePortsFound", resourceCulture);
            }
        }
        public static string OnThisComputerIsInstalledNET6
        {
            get
            {
                return ResourceManager.GetString("OnThisComputerIsInstalledNET6", resourceCulture);
            }
        }
        public static string PathMustBeLocalWhenUsingLocalhost
        {
            get
            {
                return ResourceManager.GetString("PathMustBeLocalWhenUsingLocalhost", resourceCulture);
            }
        }
        public static string PathTools_InvalidPathProvided
        {
            get
            {
                return ResourceManager.GetString("PathTools_InvalidPathProvided", resourceCulture);
            }
        }
        public static string PathTools_PathCannotBeNullOrEmpty
        {
            get
            {
                return ResourceManager.GetString("PathTools_PathCannotBeNullOrEmpty", resourceCulture);
            }
        }
        public static string PgHbaConfFileNotFound
        {
            get
            {
                return ResourceManager.GetString("PgHbaConfFileNotFound", resourceCulture);
            }
        }
        public static string PortalConfigControl_AspNetCoreNotAvailable
        {
            get
            {
                return ResourceManager.GetString("PortalConfigControl_AspNetCoreNotAvailable", resourceCulture);
            }
        }
        public static string PortalConfigControl_IISAppPoolParameterCannotBeNull
        {
            get
            {
                return ResourceManager.GetString("PortalConfigControl_IISAppPoolParameterCannotBeNull", resourceCulture);
            }
        }
        public static string PortalConfigControl_IISSiteNameParameterCannotBeNull
        {
            get
            {
                return ResourceManager.GetString("PortalConfigControl_IISSiteNameParameterCannotBeNull", resourceCulture);
            }
        }
        public static string PortalConfigControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("PortalConfigControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string PortalConfigControl_WebApiNotEnabled
        {
            get
            {
                return ResourceManager.GetString("PortalConfigControl_WebApiNotEnabled", resourceCulture);
            }
        }
        public static string PortMustBeNumber
        {
            get
            {
                return ResourceManager.GetString("PortMustBeNumber", resourceCulture);
            }
        }
        public static string PostgreSQLAllowLocalhost
        {
            get
            {
                return ResourceManager.GetString("PostgreSQLAllowLocalhost", resourceCulture);
            }
        }
        public static string PostgreSQLServiceRestartedSuccessfully
        {
            get
            {
                return ResourceManager.GetString("PostgreSQLServiceRestartedSuccessfully", resourceCulture);
            }
        }
        public static string ProcessInstaller_CouldNotCreateWScriptShellInstance
        {
            get
            {
                return ResourceManager.GetString("ProcessInstaller_CouldNotCreateWScriptShellInstance", resourceCulture);
            }
        }
        public static string ProcessInstaller_CouldNotFindWScriptShellType
        {
            get
            {
                return ResourceManager.GetString("ProcessInstaller_CouldNotFindWScriptShellType", resourceCulture);
            }
        }
        public static string RecommendedSolutionDownloadTheInstallationPackageAndPerformTheEntireInstallationProcedure
        {
            get
            {
                return ResourceManager.GetString("RecommendedSolutionDownloadTheInstallationPackageAndPerformTheEntireInstallationProcedure", resourceCulture);
            }
        }
        public static string RegistrovýKlíč0NebylNalezen
        {
            get
            {
                return ResourceManager.GetString("RegistrovýKlíč0NebylNalezen", resourceCulture);
            }
        }
        public static string RegistryManager_ErrorCheckingInstallation
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_ErrorCheckingInstallation", resourceCulture);
            }
        }
        public static string RegistryManager_ErrorReadingRegistry
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_ErrorReadingRegistry", resourceCulture);
            }
        }
        public static string RegistryManager_Log_DownloadingAndInstalling
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_DownloadingAndInstalling", resourceCulture);
            }
        }
        public static string RegistryManager_Log_DownloadingInstallScript
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_DownloadingInstallScript", resourceCulture);
            }
        }
        public static string RegistryManager_Log_ErrorCheckingNETVersion
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_ErrorCheckingNETVersion", resourceCulture);
            }
        }
        public static string RegistryManager_Log_ErrorInstallingRuntime
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_ErrorInstallingRuntime", resourceCulture);
            }
        }
        public static string RegistryManager_Log_InstallationEndedWithCode
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_InstallationEndedWithCode", resourceCulture);
            }
        }
        public static string RegistryManager_Log_InstallationWindowOpens
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_InstallationWindowOpens", resourceCulture);
            }
        }
        public static string RegistryManager_Log_PleaseDownloadManually
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_PleaseDownloadManually", resourceCulture);
            }
        }
        public static string RegistryManager_Log_RuntimeInstalledSuccessfully
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_Log_RuntimeInstalledSuccessfully", resourceCulture);
            }
        }
        public static string RegistryManager_UnknownRuntime
        {
            get
            {
                return ResourceManager.GetString("RegistryManager_UnknownRuntime", resourceCulture);
            }
        }
        public static string RegistryNotFound
        {
            get
            {
                return ResourceManager.GetString("RegistryNotFound", resourceCulture);
            }
        }
        public static string RuntimeNotInstalled
        {
            get
            {
                return ResourceManager.GetString("RuntimeNotInstalled", resourceCulture);
            }
        }
        public static string SelectedFolderNotEmptyConfirmation
        {
            get
            {
                return ResourceManager.GetString("SelectedFolderNotEmptyConfirmation", resourceCulture);
            }
        }
        public static string ServiceAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("ServiceAlreadyExists", resourceCulture);
            }
        }
        public static string SharedConfigControl_ErrorCopyingFile
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_ErrorCopyingFile", resourceCulture);
            }
        }
        public static string SharedConfigControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string SharedConfigControl_Log_InstallerAppConfiguration
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_Log_InstallerAppConfiguration", resourceCulture);
            }
        }
        public static string SharedConfigControl_Log_SavingConfiguration
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_Log_SavingConfiguration", resourceCulture);
            }
        }
        public static string SharedConfigControl_PrepareDesktopNotAvailable_LocalhostOnly
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_PrepareDesktopNotAvailable_LocalhostOnly", resourceCulture);
            }
        }
        public static string SharedConfigControl_PrepareWebApiPortalNotAvailable_LocalhostOnly
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_PrepareWebApiPortalNotAvailable_LocalhostOnly", resourceCulture);
            }
        }
        public static string SharedConfigControl_PrepareWebApiPortalNotAvailable_WebApiEnabled
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_PrepareWebApiPortalNotAvailable_WebApiEnabled", resourceCulture);
            }
        }
        public static string SharedConfigControl_SelectedFolderIsNotNetwork
        {
            get
            {
                return ResourceManager.GetString("SharedConfigControl_SelectedFolderIsNotNetwork", resourceCulture);
            }
        }
        public static string StartingInstallation
        {
            get
            {
                return ResourceManager.GetString("StartingInstallation", resourceCulture);
            }
        }
        public static string Terminate
        {
            get
            {
                return ResourceManager.GetString("Terminate", resourceCulture);
            }
        }
        public static string ThankYouForChoosing_RTF
        {
            get
            {
                return ResourceManager.GetString("ThankYouForChoosing_RTF", resourceCulture);
            }
        }
        public static string TheConnectionWasSuccessful0
        {
            get
            {
                return ResourceManager.GetString("TheConnectionWasSuccessful0", resourceCulture);
            }
        }
        public static string TheConnectionWithTheDatabaseWasSuccessful
        {
            get
            {
                return ResourceManager.GetString("TheConnectionWithTheDatabaseWasSuccessful", resourceCulture);
            }
        }
        public static string ThePortIsAlreadyOccupied
        {
            get
            {
                return ResourceManager.GetString("ThePortIsAlreadyOccupied", resourceCulture);
            }
        }
        public static string UnexpectedErrorOccurred
        {
            get
            {
                return ResourceManager.GetString("UnexpectedErrorOccurred", resourceCulture);
            }
        }
        public static string UnInstalationControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("UnInstalationControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string UninstallationCancelledByUser
        {
            get
            {
                return ResourceManager.GetString("UninstallationCancelledByUser", resourceCulture);
            }
        }
        public static string UninstallationStarting
        {
            get
            {
                return ResourceManager.GetString("UninstallationStarting", resourceCulture);
            }
        }
        public static string UninstallCancelConfirmation
        {
            get
            {
                return ResourceManager.GetString("UninstallCancelConfirmation", resourceCulture);
            }
        }
        public static string UninstallConfirmationMessage
        {
            get
            {
                return ResourceManager.GetString("UninstallConfirmationMessage", resourceCulture);
            }
        }
        public static string UninstallConfirmationTitle
        {
            get
            {
                return ResourceManager.GetString("UninstallConfirmationTitle", resourceCulture);
            }
        }
        public static string UninstallInstallDirRemovalError
        {
            get
            {
                return ResourceManager.GetString("UninstallInstallDirRemovalError", resourceCulture);
            }
        }
        public static string UninstallRegistryRemovalError
        {
            get
            {
                return ResourceManager.GetString("UninstallRegistryRemovalError", resourceCulture);
            }
        }
        public static string UninstallRemovingInstallDirectory
        {
            get
            {
                return ResourceManager.GetString("UninstallRemovingInstallDirectory", resourceCulture);
            }
        }
        public static string UninstallRemovingRegistry
        {
            get
            {
                return ResourceManager.GetString("UninstallRemovingRegistry", resourceCulture);
            }
        }
        public static string UninstallRemovingShortcuts
        {
            get
            {
                return ResourceManager.GetString("UninstallRemovingShortcuts", resourceCulture);
            }
        }
        public static string UninstallShortcutsRemovalError
        {
            get
            {
                return ResourceManager.GetString("UninstallShortcutsRemovalError", resourceCulture);
            }
        }
        public static string UninstallSuccessfullyCompleted
        {
            get
            {
                return ResourceManager.GetString("UninstallSuccessfullyCompleted", resourceCulture);
            }
        }
        public static string UnkownDatabaseProvider
        {
            get
            {
                return ResourceManager.GetString("UnkownDatabaseProvider", resourceCulture);
            }
        }
        public static string UpdateCancelConfirmation
        {
            get
            {
                return ResourceManager.GetString("UpdateCancelConfirmation", resourceCulture);
            }
        }
        public static string UpdateConfirmationMessage
        {
            get
            {
                return ResourceManager.GetString("UpdateConfirmationMessage", resourceCulture);
            }
        }
        public static string UpdateConfirmationTitle
        {
            get
            {
                return ResourceManager.GetString("UpdateConfirmationTitle", resourceCulture);
            }
        }
        public static string UpdateInitiating
        {
            get
            {
                return ResourceManager.GetString("UpdateInitiating", resourceCulture);
            }
        }
        public static string UpdateSuccessfullyCompleted
        {
            get
            {
                return ResourceManager.GetString("UpdateSuccessfullyCompleted", resourceCulture);
            }
        }
        public static string UpdatingFiles
        {
            get
            {
                return ResourceManager.GetString("UpdatingFiles", resourceCulture);
            }
        }
        public static string UpdatingRegistry
        {
            get
            {
                return ResourceManager.GetString("UpdatingRegistry", resourceCulture);
            }
        }
        public static string UpgradeControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("UpgradeControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string Utils_FailedToTerminateProcess
        {
            get
            {
                return ResourceManager.GetString("Utils_FailedToTerminateProcess", resourceCulture);
            }
        }
        public static string Utils_Log_ApplicationNotFound
        {
            get
            {
                return ResourceManager.GetString("Utils_Log_ApplicationNotFound", resourceCulture);
            }
        }
        public static string Utils_Log_ErrorTerminatingProcess
        {
            get
            {
                return ResourceManager.GetString("Utils_Log_ErrorTerminatingProcess", resourceCulture);
            }
        }
        public static string Utils_Log_ProcessTerminated
        {
            get
            {
                return ResourceManager.GetString("Utils_Log_ProcessTerminated", resourceCulture);
            }
        }
        public static string ValidationOSControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingAllRuntimesAfterInstallation
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingAllRuntimesAfterInstallation", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingAspNetCoreHostingBundle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingAspNetCoreHostingBundle", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingAspNetCoreHostingBundleInstallation
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingAspNetCoreHostingBundleInstallation", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingCoreRuntimeInstallation
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingCoreRuntimeInstallation", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingDesktopRuntimeInstallation
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingDesktopRuntimeInstallation", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingWinRM
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingWinRM", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_CheckingWinRMConfiguration
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_CheckingWinRMConfiguration", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ConfiguringWinRMWithPowerShell
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ConfiguringWinRMWithPowerShell", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_EnablingWinRM
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_EnablingWinRM", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ErrorConfiguringWinRMWithPowerShell
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ErrorConfiguringWinRMWithPowerShell", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ErrorEnablingWinRM
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ErrorEnablingWinRM", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ErrorInstallingAspNetCoreHostingBundle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ErrorInstallingAspNetCoreHostingBundle", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ErrorInstallingNETCoreRuntime
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ErrorInstallingNETCoreRuntime", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ErrorInstallingNETDesktopRuntime
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ErrorInstallingNETDesktopRuntime", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_ErrorStartingWinRMService
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_ErrorStartingWinRMService", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_InstallingAspNetCoreHostingBundle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_InstallingAspNetCoreHostingBundle", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_InstallingNETCoreRuntime
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_InstallingNETCoreRuntime", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_InstallingNETDesktopRuntime
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_InstallingNETDesktopRuntime", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_SaveAspNetCoreStatusToYamlFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_SaveAspNetCoreStatusToYamlFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_SomeRuntimesStillMissing
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_SomeRuntimesStillMissing", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_StartingWinRMService
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_StartingWinRMService", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMComponentsWarning
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMComponentsWarning", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMConfiguredSuccessfully
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMConfiguredSuccessfully", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMConfiguredWithListeners
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMConfiguredWithListeners", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMConnectionTestFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMConnectionTestFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMConnectionTestSuccessful
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMConnectionTestSuccessful", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMEnableDeclined
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMEnableDeclined", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMEnableFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMEnableFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMFirewallRulesNotSet
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMFirewallRulesNotSet", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMFirewallRulesRequired
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMFirewallRulesRequired", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMIsRunning
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMIsRunning", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMListenersConfigured
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMListenersConfigured", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMListenersNotConfigured
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMListenersNotConfigured", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMNotRunning
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMNotRunning", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMServiceNotConfigured
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMServiceNotConfigured", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMServiceStarted
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMServiceStarted", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMStartServiceFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMStartServiceFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_Log_WinRMStartTypeWarning
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_Log_WinRMStartTypeWarning", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETAspNetCoreHostingBundleInstallationDeclined
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETAspNetCoreHostingBundleInstallationDeclined", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailedManual
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailedManual", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETAspNetCoreHostingBundleInstallPrompt
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETAspNetCoreHostingBundleInstallPrompt", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETAspNetCoreHostingBundleMissingTitle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETAspNetCoreHostingBundleMissingTitle", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETAspNetCoreHostingBundleRuntimeInstalling
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETAspNetCoreHostingBundleRuntimeInstalling", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETCoreRuntimeInstallationDeclined
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETCoreRuntimeInstallationDeclined", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETCoreRuntimeInstallationFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETCoreRuntimeInstallationFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETCoreRuntimeInstallationFailedManual
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETCoreRuntimeInstallationFailedManual", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETCoreRuntimeInstalling
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETCoreRuntimeInstalling", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETCoreRuntimeMissingPrompt
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETCoreRuntimeMissingPrompt", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETCoreRuntimeMissingTitle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETCoreRuntimeMissingTitle", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETDesktopRuntimeInstallationDeclined
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETDesktopRuntimeInstallationDeclined", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETDesktopRuntimeInstallationFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETDesktopRuntimeInstallationFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETDesktopRuntimeInstallationFailedManual
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETDesktopRuntimeInstallationFailedManual", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETDesktopRuntimeInstalling
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETDesktopRuntimeInstalling", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETDesktopRuntimeInstallPrompt
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETDesktopRuntimeInstallPrompt", resourceCulture);
            }
        }
        public static string ValidationOSControl_NETDesktopRuntimeMissingTitle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_NETDesktopRuntimeMissingTitle", resourceCulture);
            }
        }
        public static string ValidationOSControl_PostgreSQLPgHbaConfMissingRule
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_PostgreSQLPgHbaConfMissingRule", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMEnabling
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMEnabling", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMNotActive
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMNotActive", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMNotActiveTitle
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMNotActiveTitle", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMSupportEnabling
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMSupportEnabling", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMSupportFailed
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMSupportFailed", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMSupportText
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMSupportText", resourceCulture);
            }
        }
        public static string ValidationOSControl_WinRMSupportWarningText
        {
            get
            {
                return ResourceManager.GetString("ValidationOSControl_WinRMSupportWarningText", resourceCulture);
            }
        }
        public static string ValidationOSDesktopControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("ValidationOSDesktopControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string ValidationOSDesktopControl_Log_PostgreSQLAllowAllIPs
        {
            get
            {
                return ResourceManager.GetString("ValidationOSDesktopControl_Log_PostgreSQLAllowAllIPs", resourceCulture);
            }
        }
        public static string ValidationOSDesktopControl_Log_PostgreSQLAllowSpecificIP
        {
            get
            {
                return ResourceManager.GetString("ValidationOSDesktopControl_Log_PostgreSQLAllowSpecificIP", resourceCulture);
            }
        }
        public static string ValidationOSDesktopControl_Log_PostgreSQLRejectedConnection
        {
            get
            {
                return ResourceManager.GetString("ValidationOSDesktopControl_Log_PostgreSQLRejectedConnection", resourceCulture);
            }
        }
        public static string ValidationOSWebControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("ValidationOSWebControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string ValidationOSWebControl_Log_PostgreSQLAllowAllIPs
        {
            get
            {
                return ResourceManager.GetString("ValidationOSWebControl_Log_PostgreSQLAllowAllIPs", resourceCulture);
            }
        }
        public static string ValidationOSWebControl_Log_PostgreSQLAllowSpecificIP
        {
            get
            {
                return ResourceManager.GetString("ValidationOSWebControl_Log_PostgreSQLAllowSpecificIP", resourceCulture);
            }
        }
        public static string ValidationOSWebControl_Log_PostgreSQLRejectedConnection
        {
            get
            {
                return ResourceManager.GetString("ValidationOSWebControl_Log_PostgreSQLRejectedConnection", resourceCulture);
            }
        }
        public static string VelcomeControl_ErrorOpeningLink
        {
            get
            {
                return ResourceManager.GetString("VelcomeControl_ErrorOpeningLink", resourceCulture);
            }
        }
        public static string VelcomeControl_FileNotFound
        {
            get
            {
                return ResourceManager.GetString("VelcomeControl_FileNotFound", resourceCulture);
            }
        }
        public static string VelcomeControl_FileNotFoundTitle
        {
            get
            {
                return ResourceManager.GetString("VelcomeControl_FileNotFoundTitle", resourceCulture);
            }
        }
        public static string WaitingForInstallationCompletion
        {
            get
            {
                return ResourceManager.GetString("WaitingForInstallationCompletion", resourceCulture);
            }
        }
        public static string Warning
        {
            get
            {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        public static string WebApiConfigControl_AspNetCoreNotAvailable
        {
            get
            {
                return ResourceManager.GetString("WebApiConfigControl_AspNetCoreNotAvailable", resourceCulture);
            }
        }
        public static string WebApiConfigControl_lblWelcomeText_RTF
        {
            get
            {
                return ResourceManager.GetString("WebApiConfigControl_lblWelcomeText_RTF", resourceCulture);
            }
        }
        public static string WebApiConfigControl_WinRMNotAvailable
        {
            get
            {
                return ResourceManager.GetString("WebApiConfigControl_WinRMNotAvailable", resourceCulture);
            }
        }
        public static string WebApplication0Exception1
        {
            get
            {
                return ResourceManager.GetString("WebApplication0Exception1", resourceCulture);
            }
        }
        public static string Website0CreatedOnPort1
        {
            get
            {
                return ResourceManager.GetString("Website0CreatedOnPort1", resourceCulture);
            }
        }
        public static string WelcomeToTheInstallationComponentOfThe0Application
        {
            get
            {
                return ResourceManager.GetString("WelcomeToTheInstallationComponentOfThe0Application", resourceCulture);
            }
        }
        public static string WelcomeToTheInstallationOfThe0Application
        {
            get
            {
                return ResourceManager.GetString("WelcomeToTheInstallationOfThe0Application", resourceCulture);
            }
        }
        public static string WinRMServiceCheckOrStartError
        {
            get
            {
                return ResourceManager.GetString("WinRMServiceCheckOrStartError", resourceCulture);
            }
        }
        public static string WinRMWasCheckedOrStarted
        {
            get
            {
                return ResourceManager.GetString("WinRMWasCheckedOrStarted", resourceCulture);
            }
        }
        public static string YAMLLoadError
        {
            get
            {
                return ResourceManager.GetString("YAMLLoadError", resourceCulture);
            }
        }
        public static string YamlParser_ValueNotQuotedStringType
        {
            get
            {
                return ResourceManager.GetString("YamlParser_ValueNotQuotedStringType", resourceCulture);
            }
        }
        public static string YouRedirectedPostgree
        {
            get
            {
                return ResourceManager.GetString("YouRedirectedPostgree", resourceCulture);
            }
        }
        public static string DefaultConfigControl_ValidateForm_ServiceExists
        {
            get
            {
                return ResourceManager.GetString("DefaultConfigControl_ValidateForm_ServiceExists", resourceCulture);
            }
        }
    }
}
