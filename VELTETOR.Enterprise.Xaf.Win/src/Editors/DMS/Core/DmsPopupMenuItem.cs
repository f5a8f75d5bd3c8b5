/*
 * Describes a context-menu entry as a set of delegates plus an Execute callback. The delegates
 * copy image, enabled state, caption and tooltip onto a DXMenuItem. An entry can be built from a
 * WinForms button, an XAF action, or one choice of a single-choice action. Each delegate reads its
 * source only when it is invoked, so a menu built later shows the source's current state. Nested
 * entries go in Items.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    /// <summary>
    /// Not inherited from <see cref="DXMenuItem"/> because this way a new instance can be added
    /// to the <see cref="DXMenuItemCollection"/> in <see cref="WinExplorerPopupMenuArgs.PopupMenu"/> multiple times.
    /// </summary>
    public class DmsPopupMenuItem
    {
        public bool BeginGroup { get; set; }

        public object Source { get; }
        public Action Execute { get; }

        public Action<DXMenuItem> AssignImage { get; }
        public Action<DXMenuItem> AssignCaption { get; }
        public Action<DXMenuItem> AssignEnabled { get; }

        public Action<DXMenuItem> AssignTooltip { get; }

        public List<DmsPopupMenuItem> Items { get; } = new List<DmsPopupMenuItem>();

        /// <summary>
        /// Every Assign delegate reads the button when it is called, so later changes to its image,
        /// text, tooltip or Enabled still reach newly built menu items.
        /// </summary>
        public DmsPopupMenuItem(SimpleButton simpleButton, Action executeAction)
        {
            Source = simpleButton;
            Execute = executeAction;
            AssignImage = x => { x.ImageOptions.SvgImage = simpleButton.ImageOptions.SvgImage; x.ImageOptions.SvgImageSize = simpleButton.ImageOptions.SvgImageSize; };
            AssignEnabled = x => x.Enabled = simpleButton.Enabled;
            AssignCaption = x => x.Caption = simpleButton.Text;
            AssignTooltip = x => x.SuperTip = simpleButton.SuperTip;
        }

        /// <summary>
        /// Shared by the two public action constructors; it sets neither Source nor Execute, so
        /// each caller sets those itself.
        /// </summary>
        private DmsPopupMenuItem(ActionBase action, WinActionManager actionManager)
        {
            AssignImage = x => x.ImageOptions.AssignSmallImage(action.ImageName);
            AssignEnabled = x => x.Enabled = action.Enabled;
            AssignCaption = x => x.Caption = action.Caption;
            AssignTooltip = x => x.SuperTip = actionManager.EvaluateToolTip(action);
        }

        public DmsPopupMenuItem(SimpleAction action, WinActionManager actionManager) : this((ActionBase)action, actionManager)
        {
            Source = action;
            Execute = () => action.DoExecute();
        }

        /// <summary>
        /// Execute is left null for this entry.
        /// </summary>
        public DmsPopupMenuItem(SingleChoiceAction action, WinActionManager actionManager) : this((ActionBase)action, actionManager)
        {
            Source = action;
        }

        /// <summary>
        /// Describes one choice of the action; AssignTooltip is left null, and Execute runs the
        /// action with this item as the chosen one.
        /// </summary>
        public DmsPopupMenuItem(SingleChoiceAction action, ChoiceActionItem item)
        {
            Source = action;
            AssignImage = x => x.ImageOptions.AssignSmallImage(item.ImageName);
            AssignEnabled = x => x.Enabled = item.Enabled;
            AssignCaption = x => x.Caption = item.Caption;
            Execute = () => action.DoExecute(item);
        }
    }
}
