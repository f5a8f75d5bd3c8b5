namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// Default members apply only when used through the interface; the base controllers re-declare them
/// as virtual properties.
/// </summary>
public interface IElrivioController
{
    /// <summary>
    /// Use this to override the default behavior that one controller can only be new instanced by
    /// the application (IApplication.NewInstanceOfController(type : ControllerType)).
    /// </summary>
    public bool OnlyForSysAdmin => false;

    /// <summary>
    /// Use this hide the controller from the lookup list of controllers in the XAF configuration and
    /// also prevent their creation using the ControllerRegistrationManager. (#2645)
    /// </summary>
    public bool IsExcludedFromApplication => false;

    /// <summary>
    /// True if actions are visible in the permission lookup.
    /// FALSE if views controller has some fixed state where their user cannot turn off some action in principle. (#2673)
    /// Disable automatically add permissions with actions.
    /// </summary>
    public bool ShowActionsInPermissionLookup => true;
}
