/*
 * Base for grid-like column wrappers that extends a column's tooltip with the caption chain of a
 * path member. AdjustTooltipText resolves the column's view class through XpoCache. It then passes
 * the property name and the existing model tooltip to GetToolTipText. If the member is a path of
 * more than one step, the model captions of the steps are joined and added to the tooltip. This
 * happens at most once per instance.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Wrappers {
    public abstract class BaseGridLikeColumnInfo {
        public abstract IModelColumn ModelColumn { get; }
        public abstract string ToolTip { get; set; }

        /// <summary>
        /// Set after the first AdjustTooltipText call even when nothing could be resolved, so later
        /// calls do nothing and a tooltip is never extended twice.
        /// </summary>
        bool TooltipAlreadyAdjusted { get; set; }

        /// <summary>
        /// Sets the tooltip text in a way that it contains the full path if the column is a path member.
        /// </summary>
        public void AdjustTooltipText() {
            if(!TooltipAlreadyAdjusted) {
                var columnModel = ModelColumn;
                if(columnModel?.ParentView != null) {
                    var viewModel = columnModel.ParentView.AsObjectView;
                    if(viewModel?.ModelClass != null && viewModel.ModelClass.TypeInfo != null) {
                        var typeInfo = XpoCache.FindTypeInfo(viewModel.ModelClass.TypeInfo.Type);
                        if(typeInfo != null) {
                            ToolTip = GetToolTipText(columnModel, typeInfo, columnModel.PropertyName, columnModel.ToolTip);
                        }
                    }
                }
                TooltipAlreadyAdjusted = true;
            }
        }
        string GetToolTipText(IModelColumn modelNode, ElrivioTypeInfo typeInfo, string propertyName, string defaultToolTip) {
            string result = defaultToolTip;
            ElrivioMemberInfo? memberInfo = typeInfo.FindMember(propertyName, false);
            if(memberInfo != null && memberInfo.IsPathMember) {
                IList<IMemberInfo> path = memberInfo.Source.GetPath();
                // A one-member path adds nothing beyond the column's own caption, so the default
                // tooltip is kept.
                if(path.Count > 1) {
                    List<string> pathStrings = new List<string>();
                    foreach(var memberInPath in path) {
                        var modelMember = memberInPath.GetModelMember(modelNode, false);
                        // Members with no model node are skipped, so the joined text can have
                        // fewer parts than the path has members.
                        if(modelMember != null) {
                            pathStrings.Add(modelMember.Caption);
                        }
                    }
                    var pathText = string.Join(" >> ", pathStrings);
                    // Example: a path Customer then Name, with those captions, gives "Customer >>
                    // Name". An empty default tooltip becomes that text, and a default of "Client"
                    // becomes "Client (Customer >> Name)".
                    if (string.IsNullOrWhiteSpace(result)) {
                        result = pathText;
                    }
                    else {
                        result = $"{result} ({pathText})";
                    }
                }
            }
            return result;
        }
    }
}
