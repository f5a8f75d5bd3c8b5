using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;


namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.TreeListSettingsListView
{
    public interface ITreeListSettings : IModelNode
    {
        /// <summary>
        ///     Specifies whether the tree list view state is saved.
        /// </summary>
        [Description("Save tree list view state into AM.")]
        [DefaultValue(true)]
        bool SaveTreeListViewState { get; set; }
        
        /// <summary>
        /// Tree state stored in the application model alongside SaveTreeListViewState. Whatever
        /// writes and reads these id strings must agree on one format.
        /// </summary>
        string ExpandedNodeIds { get; set; }        
        string SelectedNodeIds { get; set; }        
        string CheckedNodeIds { get; set; }        
        Guid FocusedNodeId { get; set; }        
        int TopIndex { get; set; }


        /// <summary>
        ///     AutoExpand tree to level. Expand All = -1, Disable autoexpand = 0
        /// </summary>
        [Description("Auto expand tree to level. Expand All = -1, Disable auto expand = 0")]
        [DefaultValue(0)]
        int AutoExpandToLevel { get; set; }
    }
}
