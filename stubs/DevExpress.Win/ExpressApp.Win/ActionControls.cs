// Stands in for the WinForms action controls XAF adds to an action container (a single choice action shown as a bar
// combo box), written from this project's callers (027 ElrivioActionControlsSiteController).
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
