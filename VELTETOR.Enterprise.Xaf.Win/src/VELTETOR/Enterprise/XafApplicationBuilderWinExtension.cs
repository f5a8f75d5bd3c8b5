using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Dashboards;
using DevExpress.ExpressApp.Dashboards.Win;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.ReportsV2.Win;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.XtraBars.Ribbon;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Security;
using VELTETOR.Enterprise.Xaf.Win;

// ReSharper disable once CheckNamespace
namespace VELTETOR.Enterprise;

/// <summary>
/// Extends <see cref="XafApplicationBuilder"/> for the Win platform
/// </summary>
public static class XafApplicationBuilderWinExtension {
    
    /// <summary>
    /// Adds a build step
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="step">The build step to add</param>
    /// <typeparam name="T">The type of the builder</typeparam>
    /// <returns>The builder</returns>
    public static T AddBuildStep<T>(this T builder, Action<BaseWinApplication> step) where T : XafApplicationBuilder {
        builder.RegisterBuildStep(step);
        return builder;
    }
    
    /// <summary>
    /// Registers the <see cref="SystemModule"/> and the <see cref="SystemWindowsFormsModule"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="baseModuleSetup">Optional configuration delegate for the base module</param>
    /// <param name="winModuleSetup">Optional configuration delegate for the Win module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddSystem(this XafModuleBuilder builder,
            Action<SystemModule>? baseModuleSetup = null, Action<SystemWindowsFormsModule>? winModuleSetup = null) =>
        builder
            .Add(baseModuleSetup)
            .Add(winModuleSetup);
    
    /// <summary>
    /// Registers the <see cref="ConditionalAppearanceModule"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="moduleSetup">Optional configuration delegate for the module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddConditionalAppearance(this XafModuleBuilder builder, Action<ConditionalAppearanceModule>? moduleSetup = null) =>
        builder.Add(moduleSetup);
    
    /// <summary>
    /// Registers the <see cref="SecurityModule"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="moduleSetup">Optional configuration delegate for the module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddSecurity(this XafModuleBuilder builder, Action<SecurityModule>? moduleSetup = null) =>
        builder.Add(moduleSetup);
    
    /// <summary>
    /// Registers the <see cref="PivotGridModule"/> and the <see cref="PivotGridWindowsFormsModule"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="baseModuleSetup">Optional configuration delegate for the base module</param>
    /// <param name="winModuleSetup">Optional configuration delegate for the Win module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddPivotGrids(this XafModuleBuilder builder,
            Action<PivotGridModule>? baseModuleSetup = null, Action<PivotGridWindowsFormsModule>? winModuleSetup = null) =>
        builder
            .Add(baseModuleSetup)
            .Add(winModuleSetup);
    
    /// <summary>
    /// Registers the <see cref="DashboardsModule"/> and the <see cref="DashboardsWindowsFormsModule"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="baseModuleSetup">Optional configuration delegate for the base module</param>
    /// <param name="winModuleSetup">Optional configuration delegate for the Win module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddDashboards(this XafModuleBuilder builder,
            Action<DashboardsModule> baseModuleSetup,
            Action<DashboardsWindowsFormsModule>? winModuleSetup = null) =>
        builder
            .Add(baseModuleSetup)
            .Add<DashboardsWindowsFormsModule>(module => {
                module.DesignerFormStyle = null;
                winModuleSetup?.Invoke(module);
            });

    /// <summary>
    /// Registers the <see cref="ReportsModuleV2"/> and the <see cref="ReportsWindowsFormsModuleV2"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="baseModuleSetup">Optional configuration delegate for the base module</param>
    /// <param name="winModuleSetup">Optional configuration delegate for the Win module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddReports(this XafModuleBuilder builder,
            Action<ReportsModuleV2> baseModuleSetup,
            Action<ReportsWindowsFormsModuleV2>? winModuleSetup = null) =>
        builder
            .Add<ReportsModuleV2>(module => {
                module.EnableInplaceReports = true;
                baseModuleSetup?.Invoke(module);
            })
            .Add(winModuleSetup);
    
    /// <summary>
    /// Adds and configures the <see cref="GeneralModule"/> and <see cref="GeneralWindowsFormsModule"/>
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="baseModuleSetup">Optional configuration delegate for the base module</param>
    /// <param name="winModuleSetup">Optional configuration delegate for the Win module</param>
    /// <returns>The builder</returns>
    public static XafModuleBuilder AddElrivioGeneral(this XafModuleBuilder builder,
            Action<GeneralModule>? baseModuleSetup = null,
            Action<GeneralWindowsFormsModule>? winModuleSetup = null) =>
        builder
            .Add<GeneralModule>(baseModuleSetup)
            .Add<GeneralWindowsFormsModule>(module => {
                module.ClientAndDatabaseTimeCompareConfigurationType = typeof(SystemSetup);
                winModuleSetup?.Invoke(module);
            });
    
    /// <summary>
    /// Registers the authentication and configures the security strategy
    /// </summary>
    /// <param name="builder">The builder to extend</param>
    /// <param name="options">Configuration options for the security strategy</param>
    /// <returns>The builder</returns>
    public static XafApplicationBuilder UseXafSecurity(this XafApplicationBuilder builder, Action<ElrivioSecurityStrategy>? options) =>
        builder.AddBuildStep(application => {
            var authentication = new XAFAuthentication(application, null) { CreateUserAutomatically = true };
            var security = ElrivioSecurityStrategy.Create(application.TypesInfo);
            security.Authentication = authentication;
            security.PermissionsReloadMode = PermissionsReloadMode.CacheOnFirstAccess;
            security.AllowAnonymousAccess = false;
            security.UseOptimizedPermissionRequestProcessor = true;
            security.SupportNavigationPermissionsForTypes = true;
            options?.Invoke(security);
            
            application.Security = security;
        });
}
