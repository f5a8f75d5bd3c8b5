namespace XAF.Module.Win.Localization {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("XAF.Module.Win.Localization.LocalizationResource", typeof(LocalizationResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Action_New {
            get {
                return ResourceManager.GetString("Action_New", resourceCulture);
            }
        }
        
        internal static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }
        
        internal static string AvailabilityMetricForDatasourceDoesNotExist {
            get {
                return ResourceManager.GetString("AvailabilityMetricForDatasourceDoesNotExist", resourceCulture);
            }
        }
        
        internal static string Board_HasBeenSuccessfully {
            get {
                return ResourceManager.GetString("Board_HasBeenSuccessfully", resourceCulture);
            }
        }
        
        internal static string Board_HasBeenSuccessfullyDeployed {
            get {
                return ResourceManager.GetString("Board_HasBeenSuccessfullyDeployed", resourceCulture);
            }
        }
        
        internal static string Board_Paused {
            get {
                return ResourceManager.GetString("Board_Paused", resourceCulture);
            }
        }
        
        internal static string Board_Started {
            get {
                return ResourceManager.GetString("Board_Started", resourceCulture);
            }
        }
        
        internal static string Board_Stopped {
            get {
                return ResourceManager.GetString("Board_Stopped", resourceCulture);
            }
        }
        
        internal static string BoardDiagnostic_DiagnosticForBoard {
            get {
                return ResourceManager.GetString("BoardDiagnostic_DiagnosticForBoard", resourceCulture);
            }
        }
        
        internal static string BoardDiagnostic_Disabled {
            get {
                return ResourceManager.GetString("BoardDiagnostic_Disabled", resourceCulture);
            }
        }
        
        internal static string BoardDiagnostic_Enabled {
            get {
                return ResourceManager.GetString("BoardDiagnostic_Enabled", resourceCulture);
            }
        }
        
        internal static string BoardDiagnostic_HasBeenSuccessfully {
            get {
                return ResourceManager.GetString("BoardDiagnostic_HasBeenSuccessfully", resourceCulture);
            }
        }
        
        internal static string BoardIsDisabled {
            get {
                return ResourceManager.GetString("BoardIsDisabled", resourceCulture);
            }
        }
        
        internal static string BoardIsNotRunning {
            get {
                return ResourceManager.GetString("BoardIsNotRunning", resourceCulture);
            }
        }
        
        internal static string BoardIsNotValid {
            get {
                return ResourceManager.GetString("BoardIsNotValid", resourceCulture);
            }
        }
        
        internal static string BoardIsPaused {
            get {
                return ResourceManager.GetString("BoardIsPaused", resourceCulture);
            }
        }
        
        internal static string BoardIsPausing {
            get {
                return ResourceManager.GetString("BoardIsPausing", resourceCulture);
            }
        }
        
        internal static string BoardIsRunning {
            get {
                return ResourceManager.GetString("BoardIsRunning", resourceCulture);
            }
        }
        
        internal static string BoardIsStartingPleaseWait {
            get {
                return ResourceManager.GetString("BoardIsStartingPleaseWait", resourceCulture);
            }
        }
        
        internal static string BoardIsStoppingPleaseWait {
            get {
                return ResourceManager.GetString("BoardIsStoppingPleaseWait", resourceCulture);
            }
        }
        
        internal static string BoardWasExportedSucessfuly {
            get {
                return ResourceManager.GetString("BoardWasExportedSucessfuly", resourceCulture);
            }
        }
        
        internal static string ChangesAreNotSaved {
            get {
                return ResourceManager.GetString("ChangesAreNotSaved", resourceCulture);
            }
        }
        
        internal static string ConnectionToTheDeviceHasBeenSuccessful {
            get {
                return ResourceManager.GetString("ConnectionToTheDeviceHasBeenSuccessful", resourceCulture);
            }
        }
        
        internal static string CouldNotConnectToDevice {
            get {
                return ResourceManager.GetString("CouldNotConnectToDevice", resourceCulture);
            }
        }
        
        internal static string CreateIndicator {
            get {
                return ResourceManager.GetString("CreateIndicator", resourceCulture);
            }
        }
        
        internal static string CreateSignal {
            get {
                return ResourceManager.GetString("CreateSignal", resourceCulture);
            }
        }
        
        internal static string DataSourceHasChanged {
            get {
                return ResourceManager.GetString("DataSourceHasChanged", resourceCulture);
            }
        }
        
        internal static string DataSourceHasChangedText {
            get {
                return ResourceManager.GetString("DataSourceHasChangedText", resourceCulture);
            }
        }
        
        internal static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        internal static string DiagnosticIsDisabled {
            get {
                return ResourceManager.GetString("DiagnosticIsDisabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticIsEnabled {
            get {
                return ResourceManager.GetString("DiagnosticIsEnabled", resourceCulture);
            }
        }
        
        internal static string DiagramExtensions_GetBoardObjectFromFilter_DiagramListViewMustHaveCriteriaWithKeyStarting0 {
            get {
                return ResourceManager.GetString("DiagramExtensions_GetBoardObjectFromFilter_DiagramListViewMustHaveCriteriaWithKeyStarting0", resourceCulture);
            }
        }
        
        internal static string DiagramExtensions_GetBoardObjectFromFilter_MonitoringBoardIsObsoleteOrDeletedKey0 {
            get {
                return ResourceManager.GetString("DiagramExtensions_GetBoardObjectFromFilter_MonitoringBoardIsObsoleteOrDeletedKey0", resourceCulture);
            }
        }
        
        internal static string DiagramViewController_RefreshActionsCaption_HideDetails {
            get {
                return ResourceManager.GetString("DiagramViewController_RefreshActionsCaption_HideDetails", resourceCulture);
            }
        }
        
        internal static string DiagramViewController_RefreshActionsCaption_ShowDetails {
            get {
                return ResourceManager.GetString("DiagramViewController_RefreshActionsCaption_ShowDetails", resourceCulture);
            }
        }
        
        internal static string DisabledForBoardInstance {
            get {
                return ResourceManager.GetString("DisabledForBoardInstance", resourceCulture);
            }
        }
        
        internal static string DisabledInDesigner {
            get {
                return ResourceManager.GetString("DisabledInDesigner", resourceCulture);
            }
        }
        
        internal static string DoYouReallyWantToRewriteCustomFormulaBySelectedFormula {
            get {
                return ResourceManager.GetString("DoYouReallyWantToRewriteCustomFormulaBySelectedFormula", resourceCulture);
            }
        }
        
        internal static string DoYouWantToDeleteIndicatorAlso {
            get {
                return ResourceManager.GetString("DoYouWantToDeleteIndicatorAlso", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_OnViewControlsCreated_ShowPanAndZoomPanelCaptionHide {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_OnViewControlsCreated_ShowPanAndZoomPanelCaptionHide", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_OnViewControlsCreated_ShowPanAndZoomPanelCaptionShow {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_OnViewControlsCreated_ShowPanAndZoomPanelCaptionShow", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_CreatePanAndZoomPanel_Text {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_CreatePanAndZoomPanel_Text" +
                        "", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowGridAction_Execute_HideGrid {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowGridAction_Execute_HideGrid" +
                        "", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowGridAction_Execute_ShowGrid {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowGridAction_Execute_ShowG" +
                        "rid", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowPageBreaksAction_Execute_HidePageBreaks {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowPageBreaksAction_Execut" +
                        "e_HidePageBreaks", resourceCulture);
            }
        }
        
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowPageBreaksAction_Execute_ShowPageBreaks {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controllers_Diagram_DiagramBindingViewController_ShowPageBreaksAction_Execut" +
                        "e_ShowPageBreaks", resourceCulture);
            }
        }
        
        internal static string ExportSuccess {
            get {
                return ResourceManager.GetString("ExportSuccess", resourceCulture);
            }
        }
        
        internal static string FileAlreadyExist {
            get {
                return ResourceManager.GetString("FileAlreadyExist", resourceCulture);
            }
        }
        
        internal static string FormulaIsEmptyItIsNotPossibleToTestIt {
            get {
                return ResourceManager.GetString("FormulaIsEmptyItIsNotPossibleToTestIt", resourceCulture);
            }
        }
        
        internal static string GrafanaIntegration {
            get {
                return ResourceManager.GetString("GrafanaIntegration", resourceCulture);
            }
        }
        
        internal static string GrafanaIntegrationIsConfigured {
            get {
                return ResourceManager.GetString("GrafanaIntegrationIsConfigured", resourceCulture);
            }
        }
        
        internal static string ImportFailed {
            get {
                return ResourceManager.GetString("ImportFailed", resourceCulture);
            }
        }
        
        internal static string ImportFailed_Message {
            get {
                return ResourceManager.GetString("ImportFailed_Message", resourceCulture);
            }
        }
        
        internal static string ImportSuccess {
            get {
                return ResourceManager.GetString("ImportSuccess", resourceCulture);
            }
        }
        
        internal static string ImportSuccess_Message {
            get {
                return ResourceManager.GetString("ImportSuccess_Message", resourceCulture);
            }
        }
        
        internal static string InfoTextBuilder_BuildTextBoard_DesignView {
            get {
                return ResourceManager.GetString("InfoTextBuilder_BuildTextBoard_DesignView", resourceCulture);
            }
        }
        
        internal static string InfoTextBuilder_BuildTextBoard_LicensedNodes0 {
            get {
                return ResourceManager.GetString("InfoTextBuilder_BuildTextBoard_LicensedNodes0", resourceCulture);
            }
        }
        
        internal static string InfoTextBuilder_BuildTextBoard_Version0 {
            get {
                return ResourceManager.GetString("InfoTextBuilder_BuildTextBoard_Version0", resourceCulture);
            }
        }
        
        internal static string InfoTextBuilder_BuildTextBoardInstance_DiagnosticDisabled {
            get {
                return ResourceManager.GetString("InfoTextBuilder_BuildTextBoardInstance_DiagnosticDisabled", resourceCulture);
            }
        }
        
        internal static string InfoTextBuilder_BuildTextBoardInstance_DiagnosticEnabled {
            get {
                return ResourceManager.GetString("InfoTextBuilder_BuildTextBoardInstance_DiagnosticEnabled", resourceCulture);
            }
        }
        
        internal static string InfoTextBuilder_BuildTextBoardInstance_OnlineView {
            get {
                return ResourceManager.GetString("InfoTextBuilder_BuildTextBoardInstance_OnlineView", resourceCulture);
            }
        }
        
        internal static string LayoutBoard {
            get {
                return ResourceManager.GetString("LayoutBoard", resourceCulture);
            }
        }
        
        internal static string LayoutBoard_Text {
            get {
                return ResourceManager.GetString("LayoutBoard_Text", resourceCulture);
            }
        }
        
        internal static string MonitoringBoardIsNotValidAndCannotBeDeployed {
            get {
                return ResourceManager.GetString("MonitoringBoardIsNotValidAndCannotBeDeployed", resourceCulture);
            }
        }
        
        internal static string MonitoringDesignerCannotBeShownFromViewThatIsNotRoot {
            get {
                return ResourceManager.GetString("MonitoringDesignerCannotBeShownFromViewThatIsNotRoot", resourceCulture);
            }
        }
        
        internal static string MoreInformation {
            get {
                return ResourceManager.GetString("MoreInformation", resourceCulture);
            }
        }
        
        internal static string MqttBrokerIsNotSupportedYet {
            get {
                return ResourceManager.GetString("MqttBrokerIsNotSupportedYet", resourceCulture);
            }
        }
        
        internal static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        internal static string ObjectsManipulation {
            get {
                return ResourceManager.GetString("ObjectsManipulation", resourceCulture);
            }
        }
        
        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        internal static string OpenContainingFolder {
            get {
                return ResourceManager.GetString("OpenContainingFolder", resourceCulture);
            }
        }
        
        internal static string ReplacedByNewMonitoringBoardAction {
            get {
                return ResourceManager.GetString("ReplacedByNewMonitoringBoardAction", resourceCulture);
            }
        }
        
        internal static string ResetSignalTransformationCalculation {
            get {
                return ResourceManager.GetString("ResetSignalTransformationCalculation", resourceCulture);
            }
        }
        
        internal static string ResetSignalTransformationCalculationIsSuccessfulDone {
            get {
                return ResourceManager.GetString("ResetSignalTransformationCalculationIsSuccessfulDone", resourceCulture);
            }
        }
        
        internal static string RunningInstanceCannotBeDeleted {
            get {
                return ResourceManager.GetString("RunningInstanceCannotBeDeleted", resourceCulture);
            }
        }
        
        internal static string ScriptExecutionTest {
            get {
                return ResourceManager.GetString("ScriptExecutionTest", resourceCulture);
            }
        }
        
        internal static string ScriptExecutionTestCaption {
            get {
                return ResourceManager.GetString("ScriptExecutionTestCaption", resourceCulture);
            }
        }
        
        internal static string ScriptExecutionThrowsException01 {
            get {
                return ResourceManager.GetString("ScriptExecutionThrowsException01", resourceCulture);
            }
        }
        
        internal static string ScriptIsCorrectlyExecutableResultValueIsValueForInputValueInputValue {
            get {
                return ResourceManager.GetString("ScriptIsCorrectlyExecutableResultValueIsValueForInputValueInputValue", resourceCulture);
            }
        }
        
        internal static string SelectSignalSWhichYouWantToTransformIntoIndicator {
            get {
                return ResourceManager.GetString("SelectSignalSWhichYouWantToTransformIntoIndicator", resourceCulture);
            }
        }
        
        internal static string SelectSignalSWhichYouWantToUseAsSourceSignalWhenDerivingNewSignal {
            get {
                return ResourceManager.GetString("SelectSignalSWhichYouWantToUseAsSourceSignalWhenDerivingNewSignal", resourceCulture);
            }
        }
        
        internal static string SignalDoesNotHaveAnyTransformations {
            get {
                return ResourceManager.GetString("SignalDoesNotHaveAnyTransformations", resourceCulture);
            }
        }
        
        internal static string SomeFilesAlreadyExistsInTheSelectedFolderDoYouWantToOverwriteThem {
            get {
                return ResourceManager.GetString("SomeFilesAlreadyExistsInTheSelectedFolderDoYouWantToOverwriteThem", resourceCulture);
            }
        }
        
        internal static string SourceSignalsStringJoinCodesDoesnTContainsValuesToProcess {
            get {
                return ResourceManager.GetString("SourceSignalsStringJoinCodesDoesnTContainsValuesToProcess", resourceCulture);
            }
        }
        
        internal static string SwitchToCustomComputation {
            get {
                return ResourceManager.GetString("SwitchToCustomComputation", resourceCulture);
            }
        }
        
        internal static string SwitchToSharedComputation {
            get {
                return ResourceManager.GetString("SwitchToSharedComputation", resourceCulture);
            }
        }
        
        internal static string TaskServer_Available {
            get {
                return ResourceManager.GetString("TaskServer_Available", resourceCulture);
            }
        }
        
        internal static string TaskServer_ErrorInMessaging {
            get {
                return ResourceManager.GetString("TaskServer_ErrorInMessaging", resourceCulture);
            }
        }
        
        internal static string TaskServer_ErrorInMessagingText {
            get {
                return ResourceManager.GetString("TaskServer_ErrorInMessagingText", resourceCulture);
            }
        }
        
        internal static string TaskServer_ErrorOccuredInTheMQTTMessaging {
            get {
                return ResourceManager.GetString("TaskServer_ErrorOccuredInTheMQTTMessaging", resourceCulture);
            }
        }
        
        internal static string TaskServer_LoadingInfo {
            get {
                return ResourceManager.GetString("TaskServer_LoadingInfo", resourceCulture);
            }
        }
        
        internal static string TaskServer_RunningNodes {
            get {
                return ResourceManager.GetString("TaskServer_RunningNodes", resourceCulture);
            }
        }
        
        internal static string TaskServer_Unavailable {
            get {
                return ResourceManager.GetString("TaskServer_Unavailable", resourceCulture);
            }
        }
        
        internal static string TransformationMustHaveIsActiveFalseAndNotEmptyExecutionError {
            get {
                return ResourceManager.GetString("TransformationMustHaveIsActiveFalseAndNotEmptyExecutionError", resourceCulture);
            }
        }
        
        internal static string UnableToFindRelatedMetrics {
            get {
                return ResourceManager.GetString("UnableToFindRelatedMetrics", resourceCulture);
            }
        }
        
        internal static string UnlinkIndikator {
            get {
                return ResourceManager.GetString("UnlinkIndikator", resourceCulture);
            }
        }
        
        internal static string UnlinkSignal {
            get {
                return ResourceManager.GetString("UnlinkSignal", resourceCulture);
            }
        }
        
        internal static string ViewNowSupported {
            get {
                return ResourceManager.GetString("ViewNowSupported", resourceCulture);
            }
        }
        
        internal static string YouHaveExceededTheMaximumAllowedNumberOfMetricsToBeDisplayedAtOnce {
            get {
                return ResourceManager.GetString("YouHaveExceededTheMaximumAllowedNumberOfMetricsToBeDisplayedAtOnce", resourceCulture);
            }
        }
    }
}
