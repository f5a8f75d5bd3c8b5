namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// Passed to every builder's constructor and stored in the general options of the action it builds.
/// </summary>
public enum SecurityMode
{
    Public,
    SecuritySystem,
    SysAdmin,
    AccessAllowedTo,
    AllAccessPermissions,
    Always,
    AlwaysGranted,
    Asking,
    Complete,
    Configurable,
    Default,
    Disabled,
    Edit,
    GlobalSecured,
    IDE,
    Ignore,
    Never,
    NoSecurityCheck,
    None,
    NotSecure,
    NotSecured,
    Object,
    ObjectChangeAction,
    Off,
    Open,
    Optional,
    Secured,
    SecuredObjectSpace,
    ShowInPermissionLookup,
    UIAccessibility,
    Unsecured,
}

public enum ActionToolTipAlignment
{
    Default,
    Left,
    Right,
    Bottom,
    OnRight = Right
}

public enum XafActionImageSize : byte
{
    Auto,
    Small,
    Large,
    Medium,
    Disabled,
    /// <summary>Large image in the ribbon, small elsewhere.</summary>
    LargeAndSmall
}

public enum ObjectSpaceCommitMode
{
    CommitIncludingParentObjectSpace,
    CommitOnlyCurrentObjectSpace,
    CommitIncludingAllParentObjectSpaces,

    /// <summary>
    /// Object changes will not be committed.
    /// Useful when committing changes earlier than at action's execution.
    /// </summary>
    None,
    Never = None,
    OnPopupOk,
    WhenCreatingWindow,
    IfSourceHasUncommittedChanges
}

public enum ActionObjectSpaceType : byte
{
    Nested,
    Root,
    New,
    Filtered,
    SharedObjectSpace
}
