/*
 * Extends the inherited configuration detail layout with extra application settings.
 * CustomizeDetailGroup first lets the base class build its layout, then adds members to the
 * general tab and sets up metering, scripting and task server tabs. Each helper fetches a tab by
 * its string key through FindOrCreateGroup and gets a group for it from CreateGeneralGroup. It
 * then adds property members to that group by name, one call per setting.
 */
namespace XAF.Module.Win.Layout {
    using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
    using VELTETOR.Enterprise.Xaf.Win.Code.Layout;

    public class ApplicationConfigurationLayoutBuilder : ConfigurationLayoutBuilder {
        protected override void CustomizeDetailGroup(LayoutTabGroupInfo mainGroup) {
            // The base customization runs before the additions, so the helpers work on the layout
            // it has already built.
            base.CustomizeDetailGroup(mainGroup);
            UpdateGeneralGroup(mainGroup);
            AddMeteringTab(mainGroup);
            AddScriptingTab(mainGroup);
            AddTaskServerTab(mainGroup);
        }

        private void UpdateGeneralGroup(LayoutTabGroupInfo mainGroup) {
            // Unlike the other helpers, this one sets no caption, image or empty-space size, so
            // the general tab keeps whatever the lookup returns.
            var generalTabInfo = mainGroup.FindOrCreateGroup("GeneralConfiguration");
            var generalGroup = CreateGeneralGroup(generalTabInfo);
            generalGroup.FindOrCreatePropertyMember("General_DefaultCountry");
            generalGroup.FindOrCreatePropertyMember("General_DefaultPartyCurrency");
            generalGroup.FindOrCreatePropertyMember("General_DesktopUserManual");
            generalGroup.FindOrCreatePropertyMember("General_OwningOrganizationUnit");
        }


        private void AddTaskServerTab(LayoutTabGroupInfo mainGroup) {
            var taskServerTab = mainGroup.FindOrCreateGroup("TaskServerConfiguration");
            taskServerTab.Caption.AddLocalization("en", "TaskServer Configuration");
            taskServerTab.Caption.AddLocalization("cs", "Konfigurace TaskServeru");
            taskServerTab.ImageName = "BO_Device";
            // The metering and scripting tabs use the same value of 75 for this property.
            taskServerTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;

            var generalGroup = CreateGeneralGroup(taskServerTab);
            generalGroup.FindOrCreatePropertyMember("TaskServer_MqttBrokerHost");
            generalGroup.FindOrCreatePropertyMember("TaskServer_MqttBrokerPort");
        }

        private void AddMeteringTab(LayoutTabGroupInfo mainGroup) {
            var meteringTab = mainGroup.FindOrCreateGroup("MeteringConfiguration");
            meteringTab.Caption.AddLocalization("en", "Metering Configuration");
            meteringTab.Caption.AddLocalization("cs", "Konfigurace měření");
            meteringTab.ImageName = "BO_Signal";
            meteringTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;

            // Members appear in the group in the order they are added here.
            var generalGroup = CreateGeneralGroup(meteringTab);
            generalGroup.FindOrCreatePropertyMember("Metering_IsAutoCreateSignalEnabled");
            generalGroup.FindOrCreatePropertyMember("Metering_DiagnosticDataCleanInterval");
            generalGroup.FindOrCreatePropertyMember("Metering_OutdatedDataCleanerBatchSize");


        }

        private void AddScriptingTab(LayoutTabGroupInfo mainGroup) {
            // Despite its name, this variable holds the scripting tab, which uses the same image
            // as the metering tab.
            var meteringTab = mainGroup.FindOrCreateGroup("ScriptingConfiguration");
            meteringTab.Caption.AddLocalization("en", "Scripting Configuration");
            meteringTab.Caption.AddLocalization("cs", "Konfigurace použití skriptů ve výpočtech");
            meteringTab.ImageName = "BO_Signal";
            meteringTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;

            var generalGroup = CreateGeneralGroup(meteringTab);
            // The scripting tab has only this one setting.
            generalGroup.FindOrCreatePropertyMember("Scripting_IsAutoRecompileScriptEnabled");
        }
    }
}
