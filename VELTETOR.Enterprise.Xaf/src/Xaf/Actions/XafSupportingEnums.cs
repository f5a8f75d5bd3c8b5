namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// Passed to every builder's constructor and stored in the general options of the action it builds.
/// </summary>
public enum SecurityMode
{
    Public,
    SecuritySystem,
    SysAdmin,
    // The other names the builders pass: each is one of the three modes the controllers handle.
    Off = Public,
    AlwaysGranted = Public,
    Unsecured = Public,
    NotSecured = Public,
    None = Public,
    Optional = Public,
    Open = Public,
    Disabled = Public,
    Always = Public,
    NotSecure = Public,
    NoSecurityCheck = Public,
    Never = Public,
    Ignore = Public,
    Default = SecuritySystem,
    Object = SecuritySystem,
    ObjectChangeAction = SecuritySystem,
    GlobalSecured = SecuritySystem,
    AccessAllowedTo = SecuritySystem,
    UIAccessibility = SecuritySystem,
    Complete = SecuritySystem,
    ShowInPermissionLookup = SecuritySystem,
    SecuredObjectSpace = SecuritySystem,
    Secured = SecuritySystem,
    Edit = SecuritySystem,
    Configurable = SecuritySystem,
    Asking = SecuritySystem,
    AllAccessPermissions = SecuritySystem,
    IDE = SecuritySystem,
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
    IfSourceHasUncommittedChanges,

    /// <summary>
    /// The action's (nested) object space applies its modified objects to its parent; the parent is not committed.
    /// </summary>
    ApplyModifiedObjects
}

public enum ActionObjectSpaceType : byte
{
    Nested,
    Root,
    New,
    Filtered,
    SharedObjectSpace
}
