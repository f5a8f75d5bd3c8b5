/*
 * Defines the Windows-side view tag contract, which combines the general view tag with disposal,
 * custom metadata and tree drag-and-drop support and adds access to the list editor wrapper.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Win.Controls;
using VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.ViewManagement;

namespace VELTETOR.Enterprise.Xaf.Win.ViewManagement
{
    /// <summary>
    /// An implementer must satisfy all four base contracts, so it has to release its resources
    /// through Dispose as well as supply metadata and drag-and-drop handling.
    /// </summary>
    public interface IWinViewTag:IViewTag, IDisposable, ICustomMetadataProvider, ITreeDragAndDropViewTag
    {
     
        /// <summary>
        /// Wrapper over the list editor of a list view, used for grid, pivot and scheduler checks.
        /// </summary>
        IListEditorWrapper ListEditorWrapper { get; }
    }
}
