// Stands in for the WinForms action controls XAF adds to an action container (a single choice action shown as a bar
// combo box; an action shown as bar items by its kind), written from this project's callers (027
// ElrivioActionControlsSiteController, the action containers of the templates).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.ExpressApp.Templates.ActionControls
{
    /// <summary>A single choice action shown as a bar edit item with a combo box of its items.</summary>
    public class BarSingleChoiceActionControl : IActionControl
    {
        public BarSingleChoiceActionControl(string actionId, bool isHierarchical, SingleChoiceActionItemType itemType)
        {
            ActionId = actionId;
            IsHierarchical = isHierarchical;
            ItemType = itemType;
            BarEditItem = new BarEditItem { Edit = new RepositoryItemComboBox() };
        }

        public string ActionId { get; }
        public bool IsHierarchical { get; }
        public SingleChoiceActionItemType ItemType { get; }
        public BarEditItem BarEditItem { get; }
        public object NativeControl => BarEditItem;
    }

    /// <summary>
    /// An action shown as bar items by its kind: a button for a simple or popup window action, a drop-down of its items
    /// for a single choice action (a button running it with no item while it has none), a text box and a button for a
    /// parametrized action. The items are shown while the
    /// action and its controller are active, enabled with the action, with the model's caption of the action (else its
    /// own); using them runs the action as its DoExecute does (a popup window action shows its popup first).
    /// </summary>
    public class BarActionControl : IActionControl
    {
        readonly BarItem button;
        readonly BarEditItem edit;
        readonly BarSubItem choices;
        List<ChoiceActionItem> shownChoices = new List<ChoiceActionItem>();

        public BarActionControl(ActionBase action)
        {
            Action = action;
            if (action is SingleChoiceAction choice)
            {
                choices = new BarSubItem { Name = action.Id };
                choice.ItemsChanged += (sender, e) => Update();
            }

            if (action is ParametrizedAction)
                edit = new BarEditItem { Name = action.Id + "_Value", Edit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit() };
            button = new BarButtonItem { Name = action.Id };
            button.ItemClick += (sender, e) => Run(Execute);
            BarItems = new BarItem[] { choices ?? (BarItem)edit, button }.Where(i => i != null).ToList();
            action.Changed += (sender, e) => Update();
            if (action.Controller != null)
            {
                action.Controller.Activated += (sender, e) => Update();
                action.Controller.Deactivated += (sender, e) => Update();
            }

            Update();
        }

        public ActionBase Action { get; }
        public string ActionId => Action.Id;

        /// <summary>The bar items that show the action, in their order: a single choice action's drop-down or a
        /// parametrized action's text box, then its button.</summary>
        public IList<BarItem> BarItems { get; }

        public object NativeControl => BarItems[0];

        /// <summary>The caption the model gives the action; its own where the model gives none.</summary>
        public string Caption => Action.Model?.Caption is string caption && caption.Length > 0 ? caption : Action.Caption;

        /// <summary>Brings the bar items in step with the action.</summary>
        public void Update()
        {
            var shown = Action.Active && (Action.Controller == null || Action.Controller.IsActive);
            if (choices != null) UpdateChoices();
            button.Caption = Caption;
            foreach (var item in BarItems)
            {
                item.Enabled = Action.Enabled;
                // A single choice action is its drop-down while it has items, else its button.
                var hasItems = choices?.ItemLinks.Count > 0;
                item.Visibility = shown && (choices == null || (item == choices) == hasItems) ? BarItemVisibility.Always : BarItemVisibility.Never;
            }

            if (choices != null) choices.Caption = Caption;

            if (edit != null)
                edit.Caption = (Action as ParametrizedAction)?.NullValuePrompt ?? Caption;
        }

        /// <summary>Makes the drop-down's items again when the action's items changed: an item with items is a drop-down of them.</summary>
        void UpdateChoices()
        {
            var action = (SingleChoiceAction)Action;
            var all = new List<ChoiceActionItem>();
            void Collect(IEnumerable<ChoiceActionItem> items) { foreach (var item in items) { all.Add(item); Collect(item.Items); } }
            Collect(action.Items);
            if (all.SequenceEqual(shownChoices)) return;
            shownChoices = all;
            void Add(BarItemLinkCollection links, IEnumerable<ChoiceActionItem> items)
            {
                foreach (var item in items.Where(i => i.Active))
                {
                    if (item.Items.Count > 0)
                    {
                        var sub = new BarSubItem { Caption = item.Caption };
                        Add(sub.ItemLinks, item.Items);
                        links.Add(sub, item.BeginGroup);
                        continue;
                    }

                    var choice = new BarButtonItem { Caption = item.Caption, Enabled = item.Enabled };
                    choice.ItemClick += (sender, e) => Run(() => action.DoExecute(item));
                    links.Add(choice, item.BeginGroup);
                }
            }

            choices.ItemLinks.Clear();
            Add(choices.ItemLinks, action.Items);
        }

        /// <summary>Runs the action by its kind, once the user agreed to its confirmation message where it has one.</summary>
        void Execute()
        {
            if (!string.IsNullOrEmpty(Action.ConfirmationMessage)
                && MessageBox.Show(Action.ConfirmationMessage, Action.Application?.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            switch (Action)
            {
                case SimpleAction simple:
                    simple.DoExecute();
                    break;
                case SingleChoiceAction choice:
                    choice.DoExecute(null);
                    break;
                case ParametrizedAction parametrized:
                    parametrized.DoExecute(edit.EditValue);
                    break;
                case PopupWindowShowAction popup:
                    ShowPopup(popup);
                    break;
            }
        }

        /// <summary>Shows the popup's view in a modal window with its dialog controller: accepting it runs the action
        /// with that window, cancelling it cancels the action.</summary>
        static void ShowPopup(PopupWindowShowAction action)
        {
            if (!action.Active || !action.Enabled) return;
            var args = action.GetPopupWindowParams();
            if (args.View == null) return;
            var parameters = new ShowViewParameters(args.View)
            {
                Context = args.Context == default(TemplateContext) ? TemplateContext.PopupWindow : args.Context,
                TargetWindow = TargetWindow.NewModalWindow
            };
            if (args.DialogController != null) parameters.Controllers.Add(args.DialogController);
            action.Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(action.Controller?.Frame, action));
        }

        /// <summary>Runs the work; an exception goes to the application's exception handling (a message on screen).</summary>
        void Run(System.Action work)
        {
            try
            {
                work();
            }
            catch (Exception e) when (Action.Application is DevExpress.ExpressApp.Win.WinApplication application)
            {
                application.HandleException(e);
            }
        }
    }

    public static class WinActionControlContainerExtensions
    {
        /// <summary>Adds a control for the single choice action to the container and returns it.</summary>
        public static BarSingleChoiceActionControl AddSingleChoiceActionControl(this IActionControlContainer container, string actionId, bool isHierarchical, SingleChoiceActionItemType itemType)
        {
            var control = new BarSingleChoiceActionControl(actionId, isHierarchical, itemType);
            container.ActionControls.Add(control);
            return control;
        }
    }
}
