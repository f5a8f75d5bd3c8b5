namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// Default members apply only when used through the interface; the base controllers re-declare them
/// as virtual properties.
/// </summary>
public interface IElrivioController
{
#if !NETFRAMEWORK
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
#endif
}
#if NETFRAMEWORK

/// <summary>
/// .NET Framework has no default interface members: read through the interface, a member is the controller's own
/// public property of that name, else the default the interface gives on .NET.
/// </summary>
public static class ElrivioControllerDefaults
{
    extension(IElrivioController controller)
    {
        public bool OnlyForSysAdmin => controller.Read("OnlyForSysAdmin", false);

        public bool IsExcludedFromApplication => controller.Read("IsExcludedFromApplication", false);

        public bool ShowActionsInPermissionLookup => controller.Read("ShowActionsInPermissionLookup", true);

        private bool Read(string name, bool defaultValue) => controller.GetType().GetProperty(name, typeof(bool))?.GetValue(controller) as bool? ?? defaultValue;
    }
}
#endif
