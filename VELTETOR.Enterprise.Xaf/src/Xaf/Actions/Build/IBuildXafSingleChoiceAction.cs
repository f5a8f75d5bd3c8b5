using DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Actions.Build
{
    /// <summary>
    /// Builder contract for a single-choice action. It also exposes GeneralOptions through
    /// IGeneralActionOptionsOwner. DropDownRowsMaxCount is nullable: null leaves the count unset,
    /// and -1 means no limit. ShowItemsOnClick, ShowImageOnlyForSelectedItem and EmptyItemsBehavior
    /// each have a stated default that applies until a builder sets it.
    /// </summary>
    public interface IBuildXafSingleChoiceAction : IBuildXafAction, IGeneralActionOptionsOwner
    {
        /// <summary>
        /// Type of the items
        /// </summary>
        SingleChoiceActionItemType ItemType { get; set; }

        /// <summary>
        /// <para> Empty items behavior (off by default)</para>
        /// <para>
        ///     Please use this flag if you want to show items only on the item choose combobox click (not just view
        ///     open)
        /// </para>
        /// </summary>
        bool ShowItemsOnClick { get; set; }

        /// <summary>
        /// DropDownRowsMaxCount (-1 for unlimited count)
        /// </summary>
        int? DropDownRowsMaxCount { get; set; }

        /// <summary>
        /// ShowImageOnlyForSelectedItem (false by default)
        /// </summary>
        bool ShowImageOnlyForSelectedItem { get; set; }

        /// <summary>
        /// ImageMode (left by default)
        /// </summary>
        ImageMode ImageMode { get; set; }

        /// <summary>
        /// DefaultItemMode (LastExecutedItem by default)
        /// </summary>
        DefaultItemMode DefaultItemMode { get; set; }

        /// <summary>
        /// EmptyItemsBehavior (EmptyItemsBehavior.DoNothing by default)
        /// </summary>
        EmptyItemsBehavior EmptyItemsBehavior { get; set; }

        /// <summary>
        /// Add choicve action item
        /// </summary>
        void AddItem(ChoiceActionItem item, bool select);
    }
}
