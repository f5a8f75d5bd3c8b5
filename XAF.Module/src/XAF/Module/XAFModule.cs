/*
 * Declares the application module. Its constructor fills in the exported types, enums and required
 * modules. Setup assigns ApplicationReport as the data type for stored reports, and
 * AddGeneratorUpdaters installs the business-object model updater. Both of these hooks are
 * instance methods called on the built module, so the lists filled in by the constructor are
 * already in place when they run.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.ReportsV2;
using VELTETOR.BOMES.Persistent.Model;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Utils;

namespace XAF.Module
{
    public sealed class XAFModule : ModuleBase
    {
        public XAFModule()
        {
            InitializeModule();
        }
        public override void Setup(ApplicationModulesManager moduleManager)
        {
            base.Setup(moduleManager);
            // ReportsModuleV2 is added to RequiredModuleTypes by the constructor, so it is among
            // the modules the manager holds here.
            moduleManager.Modules.FindModule<ReportsModuleV2>().ReportDataType = typeof(VELTETOR.BOMES.Persistent.ApplicationReport);
        }
        public override void AddGeneratorUpdaters(ModelNodesGeneratorUpdaters updaters)
        {
            base.AddGeneratorUpdaters(updaters);
            // The base updaters are added first, and this one is appended after them.
            updaters.Add(new XAF.Module.ApplicationModelSettings.NodesGenerators.ModelBOModelClassNodesGeneratorUpdater());
        }
        void InitializeModule()
        {
            foreach (System.Type item in ModelInitializer.GetAdditionalExportedTypes())
            {
                // Types implementing IDocumentLink are left out, and every other type from
                // ModelInitializer is exported.
                if (!typeof(IDocumentLink).IsAssignableFrom(item))
                {
                    AdditionalExportedTypes.Add(item);
                }
            }
            RegisterEnums();
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.SystemModule));
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Security.SecurityModule));
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));
            RequiredModuleTypes.Add(typeof(VELTETOR.Enterprise.Xaf.GeneralModule));
            RequiredModuleTypes.Add(typeof(ReportsModuleV2));

            // These dialog types are exported explicitly, in addition to the ModelInitializer
            // list.
            AdditionalExportedTypes.Add(typeof(VELTETOR.BOMES.Persistent.Dialogs.CopyMonitoringBoardDialog));
            AdditionalExportedTypes.Add(typeof(VELTETOR.BOMES.Persistent.Dialogs.TransformJsonDialog));
            AdditionalExportedTypes.Add(typeof(VELTETOR.BOMES.Persistent.Dialogs.DeployBoardComponent));
            AdditionalExportedTypes.Add(typeof(VELTETOR.BOMES.Persistent.Dialogs.NewBoardComponent));
            AdditionalExportedTypes.Add(typeof(VELTETOR.BOMES.Persistent.Dialogs.GenerateOutputsRow));
            AdditionalExportedTypes.Add(typeof(VELTETOR.BOMES.Persistent.Dialogs.OrganizationUnitTreeChooser));
        }

        void RegisterEnums()
        {
            // Enums are registered with the criteria helper only in design mode; at runtime this
            // method does nothing.
            if (DesignMode)
            {
                foreach (System.Type item in ModelInitializer.GetEnums())
                {
                    // Each enum is registered under its short type name, without the namespace.
                    DevExpress.Data.Filtering.EnumProcessingHelper.RegisterEnum(item, item.Name);
                }
            }
        }
    }
}
