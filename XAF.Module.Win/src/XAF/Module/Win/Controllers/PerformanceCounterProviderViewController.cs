/*
 * Targets PerformanceCounterProvider objects with a view controller whose activation, control
 * creation and deactivation overrides only call the base implementation and add no behavior of
 * their own.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Utils;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Controllers;

namespace XAF.Module.Win.Controllers;

public class PerformanceCounterProviderViewController : ElrivioWinViewController
{
    public PerformanceCounterProviderViewController() : base()
    {
        // Limits the controller to views of PerformanceCounterProvider.
        TargetObjectType = typeof(PerformanceCounterProvider);
    }

    protected override void OnActivated()
    {
        base.OnActivated();
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
    }
}
