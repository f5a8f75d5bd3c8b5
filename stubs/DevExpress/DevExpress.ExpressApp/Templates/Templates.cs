// Stands in for DevExpress.ExpressApp.Templates' window template contracts (IFrameTemplate's containers and view,
// IActionContainer, IWindowTemplate, IViewSiteTemplate) and the action control contracts (ActionControls,
// ActionContainers.NavigationStyle), written from this project's callers (the WinForms templates and forms): a template
// shows a frame's view and the frame's actions through the containers it holds.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.Templates
{
    public partial interface IFrameTemplate
    {
        /// <summary>The container of the actions whose category no other container takes.</summary>
        IActionContainer DefaultContainer { get; }

        ICollection<IActionContainer> GetContainers();

        /// <summary>Shows the view in the template.</summary>
        void SetView(View view);
    }

    /// <summary>A place of a template that shows the actions registered with it.</summary>
    public interface IActionContainer
    {
        /// <summary>The category of the actions the container shows.</summary>
        string ContainerId { get; }

        ReadOnlyCollection<ActionBase> Actions { get; }

        void Register(ActionBase action);
    }

    /// <summary>A template shown as a window of its own.</summary>
    public interface IWindowTemplate
    {
        void SetCaption(string caption);

        void SetStatus(ICollection<string> statusMessages);

        bool IsSizeable { get; set; }
    }

    /// <summary>A form or control that shows one view.</summary>
    public interface IViewHolder
    {
        View View { get; }
    }

    /// <summary>A template with a control the view's control is placed in.</summary>
    public interface IViewSiteTemplate
    {
        object ViewSiteControl { get; }
    }
}

namespace DevExpress.ExpressApp.Templates.ActionControls
{
    /// <summary>A control that shows one action.</summary>
    public interface IActionControl
    {
        string ActionId { get; }

        /// <summary>The platform control (bar item, button...) that shows the action.</summary>
        object NativeControl { get; }
    }

    /// <summary>A place of a template holding the controls of the actions of a category.</summary>
    public interface IActionControlContainer
    {
        string ActionCategory { get; }

        System.Collections.Generic.List<IActionControl> ActionControls { get; }

        /// <summary>Adds the container's own control for the action, made by the action's kind (simple, single choice,
        /// parametrized, popup window), which follows the action's state and runs it when used; returns it (null when
        /// the container shows no such action).</summary>
        IActionControl AddActionControl(ActionBase action);
    }

    public static class ActionControlContainerExtensions
    {
        /// <summary>The container's control of the action; null when it has none.</summary>
        public static IActionControl FindActionControl(this IActionControlContainer container, string actionId) =>
            System.Linq.Enumerable.FirstOrDefault(container.ActionControls, c => c.ActionId == actionId);
    }
}

namespace DevExpress.ExpressApp.Templates.ActionContainers
{
    /// <summary>How a navigation container shows its items.</summary>
    public enum NavigationStyle
    {
        NavBar,
        TreeList,
        Accordion
    }
}

namespace DevExpress.ExpressApp.Templates
{
    /// <summary>A template that can show or hide its actions toolbar.</summary>
    public interface ISupportActionsToolbarVisibility
    {
        void SetVisible(bool isVisible);
    }
}
