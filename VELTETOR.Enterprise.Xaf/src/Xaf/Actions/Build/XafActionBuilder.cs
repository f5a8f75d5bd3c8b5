/*
 * Holds the settings shared by all action builders and turns a raw id into an action id, caption
 * and image name. Subclasses create their specific action in Build, then call FillActionBase,
 * which copies these settings onto the action and registers it with XafActionFactory. The settings
 * are private fields set only through the explicit IBuildXafAction members. Category and
 * GeneralOptions are protected, so subclasses can pass them into the action's constructor and
 * options.
 */
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;
using DevEx = DevExpress.ExpressApp.Actions;
using DevExApp = DevExpress.ExpressApp;
using DevExTemplate = DevExpress.ExpressApp.Templates;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

/// <summary>
/// Lists the settings common to every action builder. XafActionBuilder implements these members
/// explicitly, so they can be reached only through this interface.
/// </summary>
public interface IBuildXafAction : IGeneralActionOptionsOwner
{
    public string Caption                           { get; set; }
    public string ImageName                         { get; set; }
    public string Category                          { get; set; }
    public DevEx.SelectionDependencyType SelectionDependencyType { get; set; }
    public string ConfirmationMessage               { get; set; }
    public string Shortcut                          { get; set; }
    public DevExApp.Nesting TargetViewNesting       { get; set; }
    public Type? TargetObjectType                   { get; set; }
    public DevExApp.ViewType TargetViewType         { get; set; }
    public DevExTemplate.ActionItemPaintStyle PaintStyle { get; set; }
    public string ToolTip                           { get; set; }
    public DevEx.TargetObjectsCriteriaMode          TargetObjectsCriteriaMode { get; set; }
}

/// <summary>
/// Adds two ways to supply the address: a fixed StaticUrl or a function that returns it.
/// </summary>
public interface IBuildXafHyperLinkAction : IBuildXafAction, IGeneralActionOptionsOwner
{
    public string StaticUrl                         { get; set; }
    public Func<string> ? GetUrlFunction { get; set; }
}

/// <summary>
/// Combines the common settings with object-space options and captions for the popup's accept and
/// cancel buttons.
/// </summary>
public interface IBuildXafPopupWindowAction : IObjectSpaceActionOptionsOwner, IBuildXafAction
{
    /// <inheritdoc cref="DevEx.PopupWindowShowAction.AcceptButtonCaption"/>
    public string AcceptButtonCaption               { get; set; }
    /// <inheritdoc cref="DevEx.PopupWindowShowAction.CancelButtonCaption"/>
    public string CancelButtonCaption               { get; set; }
}

/// <inheritdoc/>
public abstract class XafActionBuilder : IBuildXafAction
{
    protected XafActionFactory XafActionFactory { get; }
    /// <summary>
    /// Read through the factory on every access, not stored by the builder.
    /// </summary>
    protected ActionAdapter Adapter => this.XafActionFactory.Adapter;
    /// <summary>
    /// Subclasses pass this to the action's constructor. Unless changed through
    /// IBuildXafAction.Category, it stays "Edit".
    /// </summary>
    protected string? Category { get; set; } = "Edit";
    protected string ActionId { get; }

    /// <summary>
    /// Created once per builder. The constructor sets SecurityMode here, and subclasses pass this
    /// instance into their action options.
    /// </summary>
    protected ActionOptionsGeneral GeneralOptions { get; } = new();

    #region IBuildXafAction properties
    private string? Caption { get; set; }
    private string? ImageName { get; set; }
    private DevEx.SelectionDependencyType SelectionDependencyType { get; set; }
    private string? ConfirmationMessage { get; set; }
    private string? Shortcut { get; set; }
    private DevExApp.Nesting TargetViewNesting { get; set; }
    private Type? TargetObjectType { get; set; }
    private DevExApp.ViewType TargetViewType { get; set; }
    private DevExTemplate.ActionItemPaintStyle PaintStyle { get; set; }
    private string? ToolTip { get; set; }
    /// <summary>
    /// Unlike the other enum settings, this one does not start at its zero value but at TrueForAll.
    /// </summary>
    private DevEx.TargetObjectsCriteriaMode TargetObjectsCriteriaMode { get; set; }
        = DevEx.TargetObjectsCriteriaMode.TrueForAll;
    #endregion

    protected XafActionBuilder(
        XafActionFactory    factory,
        string              rawId,
        SecurityMode        securityMode
    )
    {
        // rawId must not be null, because EndsWith is called on it below.
        this.XafActionFactory = factory;
        this.GeneralOptions.SecurityMode = securityMode;

        // caption from action id without its suffix
        string caption;
        // Example: for rawId "SaveItem", the else branch gives ActionId "SaveItemAction" and
        // ImageName "Action_SaveItem". A rawId that already ends in "Action" is used unchanged as
        // ActionId, and the caption is then built from it by StringUtils.TrimEnd.
        if (rawId.EndsWith("Action"))
        {
            this.ActionId = rawId;
            caption = StringUtils.TrimEnd(this.ActionId, "Action");
        }
        else
        {
            caption = rawId;
            this.ActionId = rawId + "Action";
        }

        // The caption and image name are only defaults. Both can be overwritten through
        // IBuildXafAction before Build.
        this.Caption = StringUtils.SplitByUpperCaseLetters(caption);
        this.ImageName = "Action_" + caption;
    }

    /// <summary>
    /// Subclasses call this from Build after creating the action. It copies every common setting,
    /// including null strings, and then registers the action with the factory as its last step.
    /// </summary>
    protected void FillActionBase<T>(T action)
        where T : DevEx.ActionBase, IElrivioXafAction
    {
        action.Caption = this.Caption;
        action.ImageName = this.ImageName;
        action.SelectionDependencyType = this.SelectionDependencyType;
        action.ConfirmationMessage = this.ConfirmationMessage;
        action.Shortcut = this.Shortcut;
        action.TargetViewNesting = this.TargetViewNesting;
        action.TargetObjectType = this.TargetObjectType;
        action.TargetViewType = this.TargetViewType;
        action.PaintStyle = this.PaintStyle;
        action.ToolTip = this.ToolTip;
        action.TargetObjectsCriteriaMode = this.TargetObjectsCriteriaMode;
        // Registration happens once per FillActionBase call, so each Build registers its own new
        // action.
        this.XafActionFactory.RegisterAction(action);
    }

    #region Implementation
    /// <summary>
    /// Exposes the same protected GeneralOptions instance, so changes made through the interface
    /// reach the options that Build passes to the action.
    /// </summary>
    ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => this.GeneralOptions;

    /// <inheritdoc/>
    string? IBuildXafAction.Caption
    {
        get => this.Caption;
        set => this.Caption = value;
    }
    /// <inheritdoc/>
    string? IBuildXafAction.ImageName
    {
        get => this.ImageName;
        set => this.ImageName = value;
    }
    /// <inheritdoc/>
    string? IBuildXafAction.Category
    {
        // Setting Category here changes the protected property that subclasses pass to the
        // action's constructor at Build.
        get => this.Category;
        set => this.Category = value;
    }
    /// <inheritdoc/>
    DevEx.SelectionDependencyType IBuildXafAction.SelectionDependencyType
    {
        get => this.SelectionDependencyType;
        set => this.SelectionDependencyType = value;
    }
    /// <inheritdoc/>
    string? IBuildXafAction.ConfirmationMessage
    {
        get => this.ConfirmationMessage;
        set => this.ConfirmationMessage = value;
    }
    /// <inheritdoc/>
    string? IBuildXafAction.Shortcut
    {
        get => this.Shortcut;
        set => this.Shortcut = value;
    }
    /// <inheritdoc/>
    DevExApp.Nesting IBuildXafAction.TargetViewNesting
    {
        get => this.TargetViewNesting;
        set => this.TargetViewNesting = value;
    }
    /// <inheritdoc/>
    Type? IBuildXafAction.TargetObjectType
    {
        get => this.TargetObjectType;
        set => this.TargetObjectType = value;
    }
    /// <inheritdoc/>
    DevExApp.ViewType IBuildXafAction.TargetViewType
    {
        get => this.TargetViewType;
        set => this.TargetViewType = value;
    }
    /// <inheritdoc/>
    DevExTemplate.ActionItemPaintStyle IBuildXafAction.PaintStyle
    {
        get => this.PaintStyle;
        set => this.PaintStyle = value;
    }
    /// <inheritdoc/>
    string? IBuildXafAction.ToolTip
    {
        get => this.ToolTip;
        set => this.ToolTip = value;
    }
    /// <inheritdoc/>
    DevEx.TargetObjectsCriteriaMode IBuildXafAction.TargetObjectsCriteriaMode
    {
        // Values written through these explicit members are what FillActionBase copies. The
        // class's own members are private, so code outside can reach them only through the
        // interface.
        get => this.TargetObjectsCriteriaMode;
        set => this.TargetObjectsCriteriaMode = value;
    }
    #endregion
}
