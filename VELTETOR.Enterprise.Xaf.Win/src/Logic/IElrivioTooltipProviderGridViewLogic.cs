/*
 * Adds rich tooltips to grid list views whose objects support comments or supply their own
 * tooltips. Activation records which of the two interfaces the object type implements. Once the
 * grid control exists, the logic configures the grid's ToolTipController and subscribes to
 * GetActiveObjectInfo; deactivation or disposal of the grid detaches it again. On each hover the
 * handler first tries a last-comment tooltip on the HasComments column, then falls back to the row
 * object's own tooltip for any data cell. Each object's last comment is queried once and kept in a
 * cache that lives from control creation until deactivation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.UI;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class IElrivioTooltipProviderGridViewLogic: ElrivioWinViewLogic
    {
        /// <summary>
        /// Both flags are set in OnActivated. They decide whether the grid is hooked at all and
        /// which tooltip branches run.
        /// </summary>
        bool _isCommentsSupported = false;
        bool _isElrivioToolTipProvider = false;

        /// <summary>
        /// Maps each row object to its newest comment, or to null when it has none, so the comments
        /// query runs once per object. The dictionary exists only between control creation and
        /// deactivation.
        /// </summary>
        Dictionary<ElrivioBaseObject, LastComment> _lastCommentCache;

        public IElrivioTooltipProviderGridViewLogic()
        {
            ViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (View?.ObjectTypeInfo != null)
            {
                _isCommentsSupported = View.ObjectTypeInfo.Implements<ICommentsSupported>();
                _isElrivioToolTipProvider = View.ObjectTypeInfo.Implements<IElrivioToolTipProvider>();
            }
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // Only grid-based list editors of qualifying types get tooltips; other editors keep
            // their default behaviour.
            if (IsGridListEditor(out IGridListWrapper wrapper) && IsAvailableForCurrentType())
            {
                _lastCommentCache = new Dictionary<ElrivioBaseObject, LastComment>();
                OnViewControlsCreatedGrid(wrapper);
            }
        }

        protected override void OnDeactivated()
        {
            if (IsGridListEditor(out IGridListWrapper wrapper) && IsAvailableForCurrentType())
            {
                OnDeactivatedGrid(wrapper);
                // Dropping the cache releases its references to the row objects.
                _lastCommentCache?.Clear();
                _lastCommentCache = null;
            }
            base.OnDeactivated();
        }

        bool IsAvailableForCurrentType()
        {
            return _isCommentsSupported || _isElrivioToolTipProvider;
        }

        void OnViewControlsCreatedGrid(IGridListWrapper wrapper)
        {
            if(wrapper.GridControl == null)
            {
                return;
            }

            // Reuses the grid's existing controller, or creates and assigns one. An AutoPopDelay
            // of int.MaxValue keeps a tooltip open while the pointer stays on the cell. The
            // SuperTip type is needed for the title, content and footer built in the handler.
            ToolTipController controller = wrapper.GridControl.ToolTipController ?? (wrapper.GridControl.ToolTipController = new ToolTipController());
            if (controller.AutoPopDelay != int.MaxValue)
                controller.AutoPopDelay = int.MaxValue;
            controller.ToolTipType = ToolTipType.SuperTip;
            controller.ShowBeak = true;
            controller.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfoGrid;
            // Detaching on disposal covers a grid that is destroyed before OnDeactivated runs.
            wrapper.GridControl.Disposed += GridControl_Disposed;
        }

        void GridControl_Disposed(object sender, System.EventArgs e)
        {
            GridControl gridControl = sender as GridControl;
            if (gridControl != null && gridControl.ToolTipController != null)
            {
                gridControl.ToolTipController.GetActiveObjectInfo -= ToolTipController_GetActiveObjectInfoGrid;
            }
        }

        void OnDeactivatedGrid(IGridListWrapper wrapper)
        {
            if (wrapper.GridControl != null)
            {
                wrapper.GridControl.Disposed -= GridControl_Disposed;
                if (wrapper.GridControl.ToolTipController != null)
                    wrapper.GridControl.ToolTipController.GetActiveObjectInfo -= ToolTipController_GetActiveObjectInfoGrid;
            }
        }

        /// <summary>
        /// Runs whenever the controller asks what is under the pointer; leaving e.Info null shows
        /// no tooltip. The comments branch returns as soon as it sets a tooltip, so a last comment
        /// takes priority over the provider tooltip on the same cell.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfoGrid(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (_isCommentsSupported)
            {
                GridControl gridControl = e.SelectedControl as GridControl;
                if (gridControl != null)
                {
                    GridView grid = gridControl.FocusedView as GridView;
                    if(grid != null)
                    {
                        GridHitInfo hitInfo = grid.CalcHitInfo(e.ControlMousePosition);
                        // Only a data cell of the HasComments column shows the last comment.
                        // Headers, other rows and other columns fall through to the provider
                        // branch.
                        if (hitInfo != null && hitInfo.InDataRow && hitInfo.InRowCell && hitInfo.Column != null && hitInfo.Column.FieldName == "HasComments")
                        {
                            ElrivioBaseObject obj = grid.GetRow(hitInfo.RowHandle) as ElrivioBaseObject;
                            if (obj != null)
                            {
                                LastComment comment = GetLastComment(obj);
                                if (comment != null)
                                {
                                    StringBuilder footer = new StringBuilder();
                                    // The footer joins user and date, for example a user name,
                                    // five spaces, then the date in general format. If only one of
                                    // the two is known, it appears alone.
                                    if(!string.IsNullOrWhiteSpace(comment.User))
                                        footer.Append($"{comment.User}");
                                    if (comment.DateOccurred.HasValue)
                                    {
                                        if (footer.Length > 0)
                                            footer.Append("     ");
                                        footer.Append($"{comment.DateOccurred:G}");

                                    }
                                        
                                    ElrivioToolTip tooltip = new ElrivioToolTip();
                                    tooltip.Title.Text = LocalizationResource.LastComment;
                                    tooltip.Content.Text = comment.Message;
                                    tooltip.Footer.Text = footer.ToString();
                                    // The key identifies the hovered cell, e.g. "5;HasComments"
                                    // for row handle 5. The controller therefore treats a move to
                                    // another row as a new tooltip.
                                    var tooltipKey = $"{hitInfo.RowHandle};HasComments";
                                    e.Info = CreateSuperTooltip(tooltip, tooltipKey);
                                    return;
                                }
                            }
                        }
                    }
                }

            }

            if (_isElrivioToolTipProvider)
            {
                // Keeps the info the grid supplied, then clears it, so no tooltip shows unless a
                // step below sets one.
                ToolTipControlInfo gridInfo = e.Info;
                e.Info = null;
                GridControl gridControl = e.SelectedControl as GridControl;
                if (gridControl != null)
                {
                    GridView grid = gridControl.FocusedView as GridView;
                    if (grid != null)
                    {
                        GridHitInfo hitInfo = grid.CalcHitInfo(e.ControlMousePosition);
                        if (hitInfo != null
                            && hitInfo.InDataRow
                            && hitInfo.InRowCell)
                        {
                            GridViewInfo viewInfo = grid.GetViewInfo() as GridViewInfo;
                            if (viewInfo != null)
                            {
                                GridCellInfo cellInfo = viewInfo.GetGridCellInfo(hitInfo);
                                if(cellInfo != null)
                                {
                                    // A cell showing error icon text keeps the grid's own tooltip.
                                    // Only cells without error text ask the row object for its
                                    // tooltip.
                                    if (!string.IsNullOrWhiteSpace(cellInfo?.ViewInfo?.ErrorIconText))
                                        e.Info = gridInfo;
                                    if (string.IsNullOrWhiteSpace(cellInfo?.ViewInfo?.ErrorIconText))
                                    {
                                        IElrivioToolTipProvider obj = grid.GetRow(hitInfo.RowHandle) as IElrivioToolTipProvider;

                                        if (obj != null)
                                        {
                                            ToolTipContext ctx = CreateTooltipContext();
                                            ElrivioToolTip tooltip = obj.GetToolTip(ctx);
                                            // A null or empty tooltip leaves e.Info null, so
                                            // nothing pops up.
                                            if (tooltip != null && !tooltip.IsEmpty)
                                            {
                                                // Keyed by row handle and column field name, so each
                                                // cell gets its own tooltip identity.
                                                var tooltipKey = $"{hitInfo.RowHandle};{cellInfo.Column?.FieldName}";
                                                e.Info = CreateSuperTooltip(tooltip, tooltipKey);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the cached newest comment for the object, computing it on the first request.
        /// </summary>
        LastComment GetLastComment(ElrivioBaseObject obj)
        {
            // Objects whose session is disposed are removed from the cache and get no tooltip.
            if (obj.ElrivioSession.IsDisposed)
            {
                _lastCommentCache.Remove(obj);
                return null;
            }
            LastComment comment;
            if (!_lastCommentCache.TryGetValue(obj, out comment))
            {
                if (obj is ICommentsSupported cs && cs.HasComments)
                {
                    ((IElrivioObject)obj).ToBusinessModelType();
                    // Orders the object's comments by occurrence date, newest first, and projects
                    // the first into a LastComment. For example, comments on day 1 and day 3 give
                    // the day-3 one; an empty query gives null.
                    comment = cs.CommentsQuery(false).OrderByDescending(x => x.DateOccured).Select(x => new LastComment
                    {
                        Message = x.Message,
                        User = x.CreatedBy.Name,
                        DateOccurred =x.DateOccured
                    }).FirstOrDefault();
                }
                else
                {
                    comment = null;
                }
                // Null results are cached too, so objects without comments are not queried again.
                _lastCommentCache[obj] = comment;
            }
            return comment;
        }

        /// <summary>
        /// Builds the context passed to GetToolTip. In a nested list backed by a
        /// PropertyCollectionSource it includes the master object; otherwise the master is null.
        /// </summary>
        private ToolTipContext CreateTooltipContext()
        {
            object masterObject = null;
            if (IsListView(out DevExpress.ExpressApp.ListView listView))
            {
                if (listView.CollectionSource is PropertyCollectionSource pcs)
                    masterObject = pcs.MasterObject;
            }
            return ToolTipContext.CreateXafContext(View, masterObject);
        }

        DevExpress.Utils.ToolTipControlInfo CreateSuperTooltip(ElrivioToolTip tooltip, string tooltipKey)
        {
            var superTooltip = SuperToolTipHelper.CreateSuperToolTip(tooltip);

            var tooltipControlInfo = new ToolTipControlInfo(tooltipKey, "Text");
            tooltipControlInfo.ToolTipType = ToolTipType.SuperTip;
            tooltipControlInfo.SuperTip = superTooltip;

            Screen scr = Screen.PrimaryScreen;
            // Caps the tooltip at half the primary screen's working width, e.g. 960 pixels on a
            // 1920-wide area. A missing screen or zero width skips the cap.
            if (scr != null && scr.WorkingArea.Width != 0)
            {
                if(tooltipControlInfo.SuperTip != null)
                {
                    int widthFactor = (int)(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width * 0.5);
                    tooltipControlInfo.SuperTip.MaxWidth = widthFactor;
                }
            }

            return tooltipControlInfo;
        }

        /// <summary>
        /// Holds the three comment values shown in the tooltip's content and footer.
        /// </summary>
        class LastComment
        {
            public string Message { get; set; }
            public string User { get; set; }
            public DateTime? DateOccurred { get; set; }
        }
    }
}
