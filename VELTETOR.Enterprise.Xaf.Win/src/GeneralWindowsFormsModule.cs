/*
 * Configures a DevExpress XAF Windows Forms module that layers custom editors, controllers, view
 * logic and application-model extensions over the standard XAF Win, dashboards, reports and
 * security modules. The constructor fills the required-module list, localization resources and
 * extra exported types, and XAF then calls the overrides while it builds the application.
 * ExtendModelInterfaces and AddGeneratorUpdaters shape the model, and RegisterEditorDescriptors
 * removes several stock editor aliases and re-registers them with the module's own editors. The
 * two Setup overloads adjust application-wide state: ignored exceptions, the dashboard data type
 * and the static dashboard data provider. GetViewLogicDelegates hands out factories for view-logic
 * objects, so each consumer can create fresh instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Dashboards;
using DevExpress.ExpressApp.Dashboards.Win;
using DevExpress.ExpressApp.Design;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Localization;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.ReportsV2.Win;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Localization;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.Favorites;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.NodesGenerators;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.TreeView;
using VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Configuration;
using DevExpress.DashboardCommon;
using VELTETOR.Enterprise.Xaf.Win.Code;

namespace VELTETOR.Enterprise.Xaf.Win
{
    /// <summary>
    /// Win modul aplikace
    /// </summary>
    [ToolboxItem(true)]
    [Description("Obecny windows modul")]
    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public sealed class GeneralWindowsFormsModule : ModuleBase, IViewLogicProvider, IElrivioXafModuleWin, IElrivioXafModule
    {
        /// <summary>
        /// Backing field for ClientAndDatabaseTimeCompareConfigurationType; only the property
        /// setter writes it, and only after the type check passes.
        /// </summary>
        private Type clientAndDatabaseTimeCompareConfigurationType;

        public GeneralWindowsFormsModule() {
            // AddRequiredModulesAndResources runs first, so RequiredModuleTypes and
            // ResourcesExportedToModel are filled before the exception localizer and exported
            // types are registered.
            AddRequiredModulesAndResources();
            ExceptionLocalizer.Register(typeof(ValidationExceptionResourceLocalizer));

            // Types added here join the module's exported types, so XAF registers them in its type
            // info and can build views for these dialogs and setting objects.
            AdditionalExportedTypes.Add(typeof(StoredFavoriteObject));
            AdditionalExportedTypes.Add(typeof(RenameDialog));
            AdditionalExportedTypes.Add(typeof(XafViewInfo));
            AdditionalExportedTypes.Add(typeof(DisplayFormatDialog));
            AdditionalExportedTypes.Add(typeof(SendTestEmailDialog));
            AdditionalExportedTypes.Add(typeof(ViewSetting));
            AdditionalExportedTypes.Add(typeof(ListViewSetting));
            AdditionalExportedTypes.Add(typeof(DetailViewSetting));
            AdditionalExportedTypes.Add(typeof(ApplicationTranslationOptions));
            AdditionalExportedTypes.Add(typeof(AddCustomColumnDialog));
            AdditionalExportedTypes.Add(typeof(NewDataSetDialog));
        }

        /// <summary>
        /// Each element is a factory rather than an instance, so every invocation creates a new
        /// view-logic object, and nothing is constructed until the sequence is enumerated; items
        /// come out in the order of the yield statements.
        /// </summary>
        public IEnumerable<Func<ElrivioViewLogic>> GetViewLogicDelegates() {

            yield return () => new AuditRecordWinViewLogic();
            yield return () => new DashboardWinViewLogic();
            yield return () => new GeneralNestedListViewWinViewLogic();
            yield return () => new GeneralWinViewLogic();
            yield return () => new GridViewLogic();
            yield return () => new HtmlDashboardWinViewLogic();
            yield return () => new PersonWinViewLogic();
            yield return () => new ReportPrintWinViewLogic();
            yield return () => new ReportWinViewLogic();
            yield return () => new SafeDeletingWinViewLogic();
            yield return () => new ElrivioRecurrenceInfoDialogViewLogic();
            yield return () => new XafActionWinViewLogic();
            yield return () => new IElrivioTooltipProviderGridViewLogic();
            yield return () => new GridViewFullTextFilterWinViewLogic();
            yield return () => new VisibilityLinkViewLogic();
            yield return () => new ElrivioChangePasswordParametersViewLogic();
            yield return () => new NewDataSetDialogViewLogic();
            yield return () => new XafActionAccessRuleViewLogic();
            yield return () => new ICustomPropertiesModuleLogic();
            yield return () => new AddCustomColumnDialogViewLogic();
            yield return () => new CustomPropertyViewLogic();
            yield return () => new IWorkflowModuleLogic();
        }

        /// <summary>
        /// Overlaps with the RequiredModuleTypes filled in the constructor, and also names
        /// SecurityModule, SystemModule and ReportsModuleV2, which the constructor does not add;
        /// XAF loads all of these modules before this one.
        /// </summary>
        protected override DevExpress.ExpressApp.ModuleTypeList GetRequiredModuleTypesCore() {
            return new DevExpress.ExpressApp.ModuleTypeList(
                typeof(DashboardsModule), typeof(DashboardsWindowsFormsModule),
                typeof(ReportsModuleV2), typeof(ReportsWindowsFormsModuleV2),
                typeof(DevExpress.ExpressApp.Security.SecurityModule),
                typeof(DevExpress.ExpressApp.SystemModule.SystemModule),
                typeof(SystemWindowsFormsModule), typeof(GeneralModule));
        }

        /// <summary>
        /// These three dialog and layout types are exported in addition to those added through
        /// AdditionalExportedTypes in the constructor.
        /// </summary>
        protected override IEnumerable<Type> GetDeclaredExportedTypes() {
            return new Type[] {
                typeof(NewLinkDialog),
                typeof(InfoGroupLayoutDialog),
                typeof(InfoGroupLayoutItem)
            };
        }

        /// <summary>
        /// Returns an empty array for every database version, so this module contributes no
        /// updaters and performs no schema or data updates.
        /// </summary>
        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            return Array.Empty<ModuleUpdater>();
        }

        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            // Each listed controller type is instantiated by XAF for matching frames and views;
            // the list is returned as written, without filtering.
            return new List<Type>()
            {
                typeof(GeneralListViewController),
                typeof(AutoRefreshViewController),
                typeof(CronExpressionOwnerViewController),
                typeof(ElrivioWinExportController),
                typeof(NamingSupportedController),
                typeof(SortableViewController),
                typeof(GeneralWinMainWindowController),
                typeof(WizardViewController),
                typeof(NotificationViewController),
                typeof(PivotGridViewController),
                typeof(IFavoriteObjectViewController),
                typeof(SystemSetupViewController),
                typeof(RangeControlViewController),
                typeof(SysAdminWinViewController),
                typeof(SysAdminWinWindowController),
                typeof(PermissionPolicyUserSysadminViewController),
                typeof(ObjectUrlViewController),
                typeof(IFavoriteObjectViewController),
                typeof(IUserJsonSerializableViewController),
                typeof(IWorkflowObjectProviderViewController),
                typeof(WorkflowConditionStatusViewController),
                typeof(PermissionPolicyUserWinViewController),
                typeof(IHierarchySupportedViewController),
                typeof(CustomPropertySchemaWinViewController),
                typeof(XafActionViewController),
                typeof(GeneralWinWindowController),
                typeof(IDocumentsSupportedViewController),
                typeof(IDocumentProviderWinViewController),
                typeof(NewLinkDialogDetailViewController),
                typeof(ElrivioActionControlsSiteController),
                typeof(ElrivioDiagnosticInfoController),
                typeof(ElrivioViewInModelController),
                typeof(ElrivioNestedViewInModelController),
                typeof(ElrivioListViewFocusedElementToClipboardController),
                typeof(ElrivioToolbarVisibilityController),
                typeof(ElrivioEditModelController),
                typeof(ElrivioWinNewObjectViewController),
                typeof(ElrivioWinReportServiceController),
                typeof(ElrivioOpenObjectController),
                typeof(ElrivioConfigureSkinController),
                typeof(ElrivioChooseSkinController),
                typeof(ElrivioWinLogoffController),
                typeof(ElrivioWinWindowTemplateController),
                typeof(ElrivioListViewProcessCurrentObjectController),
                typeof(ElrivioGridEditorColumnChooserController),
                typeof(ElrivioWinModificationsController),
                typeof(ElrivioFilterController),
                typeof(ElrivioPrintingController),
                typeof(ElrivioWinLinkUnlinkViewController)
            };
        }

        public override void ExtendModelInterfaces(ModelInterfaceExtenders extenders) {
            // The base call keeps extenders from ModuleBase; each Add below attaches an extra
            // interface to a model node type, so those nodes gain its properties in the Model
            // Editor.
            base.ExtendModelInterfaces(extenders);
            extenders.Add<IModelOptions, ITreeViewOptions>();
            extenders.Add<IModelListView, ITreeViewSetting>();
            extenders.Add<IModelOptions, IModelAutoRefreshModuleOptions>();
            extenders.Add<IModelOptions, IElrivioModelWinOptions>();
            extenders.Add<IModelListView, IModelAutoRefreshModuleListView>();
            extenders.Add<IModelColumn, IGridViewColumnAnchor>();
            // The null-text interface is attached to members, property editors and layout items,
            // so the setting can be made on each of these nodes.
            extenders.Add<IModelMember, IModelMemberNullText>();
            extenders.Add<IModelPropertyEditor, IModelMemberNullText>();
            extenders.Add<IModelLayoutViewItem, IModelMemberNullText>();
            // The empty-data-text interface is attached to property editors and list columns.
            extenders.Add<IModelPropertyEditor, IModelMemberEmptyDataText>();
            extenders.Add<IModelColumn, IModelMemberEmptyDataText>();

            // Nastaveni
            extenders.Add<IModelOptions, IModelRangeControlModuleOptions>();
            
            //Listview
            extenders.Add<IModelListView, IModelRangeControlModuleListView>();
            extenders.Add<IModelListView, IElrivioModelListViewWin>();
            extenders.Add<IModelListView, IModelFavoriteColumnListView>();
            // Extends the Win ribbon options node, named with its full namespace, with this
            // module's own ribbon settings.
            extenders.Add<DevExpress.ExpressApp.Win.SystemModule.IModelOptionsRibbon, IElrivioIModelOptionsRibbonWin>();
            extenders.Add<IModelMember, IModelMemberNullText>();

            // Attaches the tree-related property settings to every model member node.
            extenders.Add<IModelMember, ITreeModelProperty>();
        }

        /// <summary>
        /// System.Type - typ, ktery implementuje rozhrani IClientAndDatabaseTimeCompareConfiguration
        /// </summary>
        [Description("System.Type - typ, ktery implementuje rozhrani IClientAndDatabaseTimeCompareConfiguration")]
        [TypeConverter(typeof(BusinessClassTypeConverter<IClientAndDatabaseTimeCompareConfiguration>))]
        [Category("Data")]
        public Type ClientAndDatabaseTimeCompareConfigurationType {
            // Returns whatever the setter last accepted, or null if no type has been assigned.
            get {
                return clientAndDatabaseTimeCompareConfigurationType;
            }
            // A null value is ignored rather than stored, so once a type has been set it cannot be
            // cleared through this setter.
            set {
                if (value != null) {
                    // Assignability is checked through XafTypesInfo, so the type must be
                    // registered there; a type that does not implement
                    // IClientAndDatabaseTimeCompareConfiguration goes to ThrowInvalidCastException
                    // and is never stored.
                    if (!ReflectionHelper.IsTypeAssignableFrom(
                        XafTypesInfo.Instance.FindTypeInfo(typeof(IClientAndDatabaseTimeCompareConfiguration)),
                        XafTypesInfo.Instance.FindTypeInfo(value))) {
                        ReflectionHelper.ThrowInvalidCastException(typeof(IClientAndDatabaseTimeCompareConfiguration), value);
                        return;
                    }
                    clientAndDatabaseTimeCompareConfigurationType = value;
                }
            }
        }

        public override void Setup(XafApplication application) {
            // The base Setup runs first, so the application is fully attached to the module before
            // its settings are changed.
            base.Setup(application);
            // Adding ValidationException to IgnoredExceptions keeps validation failures from being
            // treated as unexpected application errors.
            application.IgnoredExceptions.Add(typeof(ValidationException));

            // The Gantt dashboard item is registered only when DashboardExtenders exists and
            // EnableGanttControl is true; the null check comes first, so a missing options object
            // simply skips registration.
            if (ElrivioXafEditorsOptions.DashboardExtenders != null && ElrivioXafEditorsOptions.DashboardExtenders.EnableGanttControl) {
                Dashboard.CustomItemMetadataTypes.Register<GanttMetadataItem>();
            }
        }

        public override void Setup(ApplicationModulesManager moduleManager) {
            // The base Setup runs before the dashboards module is looked up in the module manager.
            base.Setup(moduleManager);

            // Data for WinDashboard
            moduleManager.Modules.FindModule<DashboardsModule>().DashboardDataType = typeof(DashboardData);
            // DataProvider is static, so this provider serves the whole process. The designer
            // returns at most 500 records, and only persistent members are shown.
            DashboardsModule.DataProvider = new CustomDashboardDataProvider {
                TopReturnedRecordsInDesigner = 500,
                ShowPersistentMembersOnly = true
            };
        }

        public override void AddGeneratorUpdaters(ModelNodesGeneratorUpdaters updaters) {
            // The updaters are applied when the Views model nodes are generated, on top of
            // whatever the base implementation adds.
            base.AddGeneratorUpdaters(updaters);
            updaters.Add(new ModelViewsNodesGeneratorWinUpdater());
            updaters.Add(new ModelViewsNodesGeneratorRangeControlWinUpdater());
        }

        protected override void RegisterEditorDescriptors(EditorDescriptorsFactory editorDescriptorsFactory) {
            // The base registration runs first, so the loop below can see and remove the
            // descriptors it produced, along with any others already in the list.
            base.RegisterEditorDescriptors(editorDescriptorsFactory);
            // The loop walks backwards because items are removed while it runs. With five
            // descriptors, removing the one at index 3 shifts index 4 down to 3, which has already
            // been visited, so no descriptor is skipped.
            for (int i = editorDescriptorsFactory.List.Count - 1; i >= 0; i--)
            {
                EditorDescriptor editor = editorDescriptorsFactory.List[i];
                // Descriptors without RegistrationParams have no alias and are left untouched; any
                // descriptor whose alias matches one of the eight names is removed.
                if ((editor.RegistrationParams != null) &&
                    ((editor.RegistrationParams.Alias == "TreeListEditor")
                        || (editor.RegistrationParams.Alias == "ObjectProperty")
                        || (editor.RegistrationParams.Alias == "GridListEditor")
                        || (editor.RegistrationParams.Alias == "PopupCriteriaPropertyEditor")
                        || (editor.RegistrationParams.Alias == "ImagePropertyEditor")
                        || (editor.RegistrationParams.Alias == "IntegerPropertyEditor")
                        || (editor.RegistrationParams.Alias == "BytePropertyEditor")
                        || (editor.RegistrationParams.Alias == "LookupProperty")
                   ))
                {
                    editorDescriptorsFactory.List.Remove(editor);
                }
            }

            // Each alias is registered first, then the editor bound to it. The last argument marks
            // the alias or editor as the default for that type, so ITreeNode lists use
            // ElrivioGridListEditor instead of a tree editor.
            editorDescriptorsFactory.RegisterListEditorAlias("TreeListEditor", typeof(ITreeNode), true);
            editorDescriptorsFactory.RegisterListEditor("TreeListEditor", typeof(ITreeNode), typeof(ElrivioGridListEditor), true);

            // Registering ElrivioGridListEditor as the default for Object makes it the list editor
            // for any business type that has no more specific registration.
            editorDescriptorsFactory.RegisterListEditorAlias("GridListEditor", typeof(Object), true);
            editorDescriptorsFactory.RegisterListEditor("GridListEditor", typeof(Object), typeof(ElrivioGridListEditor), true);

            // ElrivioObjectPropertyEditor becomes the default object property editor for all
            // reference types through the Object registration.
            editorDescriptorsFactory.RegisterPropertyEditorAlias("ObjectProperty", typeof(Object), true);
            editorDescriptorsFactory.RegisterPropertyEditor("ObjectProperty", typeof(Object), typeof(ElrivioObjectPropertyEditor), true);

            // The lookup alias is also registered for Object, with ElrivioLookupPropertyEditor as
            // its default editor.
            editorDescriptorsFactory.RegisterPropertyEditorAlias("LookupProperty", typeof(Object), true);
            editorDescriptorsFactory.RegisterPropertyEditor("LookupProperty", typeof(Object), typeof(ElrivioLookupPropertyEditor), true);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("PopupCriteriaPropertyEditor", typeof(String), true);
            // Unlike most editors here, this one is registered with false as its default flag,
            // although its String alias is a default alias.
            editorDescriptorsFactory.RegisterPropertyEditor("PopupCriteriaPropertyEditor", typeof(String), typeof(ElrivioPopupCriteriaPropertyEditor), false);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("ImagePropertyEditor", typeof(Byte[]), true);
            // As with the criteria editor, ElrivioImagePropertyEditor is not marked as the default
            // editor for Byte[] even though its alias is.
            editorDescriptorsFactory.RegisterPropertyEditor("ImagePropertyEditor", typeof(Byte[]), typeof(ElrivioImagePropertyEditor), false);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("IntegerPropertyEditor", typeof(Int32), true);
            // Int32 properties use IntegerPropertyEditor under the same alias name that was
            // removed above.
            editorDescriptorsFactory.RegisterPropertyEditor("IntegerPropertyEditor", typeof(Int32), typeof(IntegerPropertyEditor), true);

            // The alias "IntegerPropertyEditor" is registered once per integral type: Int32,
            // UInt32, Int16 and UInt16 use IntegerPropertyEditor, while Byte and SByte use
            // ElrivioBytePropertyEditor.
            editorDescriptorsFactory.RegisterPropertyEditorAlias("IntegerPropertyEditor", typeof(UInt32), true);
            editorDescriptorsFactory.RegisterPropertyEditor("IntegerPropertyEditor", typeof(UInt32), typeof(IntegerPropertyEditor), true);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("IntegerPropertyEditor", typeof(Int16), true);
            editorDescriptorsFactory.RegisterPropertyEditor("IntegerPropertyEditor", typeof(Int16), typeof(IntegerPropertyEditor), true);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("IntegerPropertyEditor", typeof(UInt16), true);
            editorDescriptorsFactory.RegisterPropertyEditor("IntegerPropertyEditor", typeof(UInt16), typeof(IntegerPropertyEditor), true);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("IntegerPropertyEditor", typeof(Byte), true);
            editorDescriptorsFactory.RegisterPropertyEditor("IntegerPropertyEditor", typeof(Byte), typeof(ElrivioBytePropertyEditor), true);

            editorDescriptorsFactory.RegisterPropertyEditorAlias("IntegerPropertyEditor", typeof(SByte), true);
            editorDescriptorsFactory.RegisterPropertyEditor("IntegerPropertyEditor", typeof(SByte), typeof(ElrivioBytePropertyEditor), true);

            // UInt64 gets its own alias, LongPropertyEditor, separate from the integer alias used
            // for the smaller integral types.
            editorDescriptorsFactory.RegisterPropertyEditorAlias("LongPropertyEditor", typeof(UInt64), true);
            editorDescriptorsFactory.RegisterPropertyEditor("LongPropertyEditor", typeof(UInt64), typeof(LongPropertyEditor), true);

            // The three editors that replace the lookup, object and popup criteria aliases are
            // registered with MaskSettingsHelper after their descriptors have been added to the
            // factory.
            MaskSettingsHelper.RegisterEditor(typeof(ElrivioLookupPropertyEditor), false);
            MaskSettingsHelper.RegisterEditor(typeof(ElrivioObjectPropertyEditor), false);
            MaskSettingsHelper.RegisterEditor(typeof(ElrivioPopupCriteriaPropertyEditor), false);
        }

        /// <summary>
        /// Each call returns a new DefaultEditorHandler, which serves here as the Win-specific
        /// editor handler.
        /// </summary>
        public IElrivioEditorHandlerWin GetEditorHandlerWin() {
            return new DefaultEditorHandler();
        }

        /// <summary>
        /// The same DefaultEditorHandler class also implements the general handler interface, and
        /// again a new instance is created on each call.
        /// </summary>
        public IElrivioEditorHandler GetEditorHandler() {
            return new DefaultEditorHandler();
        }

        private void AddRequiredModulesAndResources()
        {
            // Modules added here are loaded before this module; this list partly overlaps with
            // GetRequiredModuleTypesCore.
            RequiredModuleTypes.Add(typeof(SystemWindowsFormsModule));

            RequiredModuleTypes.Add(typeof(GeneralModule));

            RequiredModuleTypes.Add(typeof(DashboardsModule));
            RequiredModuleTypes.Add(typeof(DashboardsWindowsFormsModule));

            RequiredModuleTypes.Add(typeof(ReportsWindowsFormsModuleV2));

            // Each localizer type added to ResourcesExportedToModel exposes its control or
            // template strings in the application model's localization node, so they can be
            // translated without code changes.
            ResourcesExportedToModel.Add(typeof(TreeListControlLocalizer));
            ResourcesExportedToModel.Add(typeof(PreviewControlLocalizer));
            ResourcesExportedToModel.Add(typeof(GridControlLocalizer));
            ResourcesExportedToModel.Add(typeof(LayoutControlLocalizer));
            ResourcesExportedToModel.Add(typeof(NavBarControlLocalizer));
            ResourcesExportedToModel.Add(typeof(BarControlLocalizer));
            ResourcesExportedToModel.Add(typeof(DocumentManagerControlLocalizer));
            ResourcesExportedToModel.Add(typeof(DockManagerLocalizer));
            ResourcesExportedToModel.Add(typeof(RichEditControlLocalizer));
            ResourcesExportedToModel.Add(typeof(VerticalGridControlLocalizer));
            ResourcesExportedToModel.Add(typeof(XtraEditorsLocalizer));
            ResourcesExportedToModel.Add(typeof(LargeStringEditFindFormLocalizer));
            ResourcesExportedToModel.Add(typeof(MainFormTemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(DetailViewFormTemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(MainFormV2TemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(DetailFormV2TemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(MainRibbonFormV2TemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(DetailRibbonFormV2TemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(NestedFrameTemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(NestedFrameTemplateV2Localizer));
            ResourcesExportedToModel.Add(typeof(LookupControlTemplateLocalizer));
            ResourcesExportedToModel.Add(typeof(PopupFormTemplateLocalizer));
        }
    }
}
