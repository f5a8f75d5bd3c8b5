/*
 * Shows the tree settings only on an ITreeModelProperty member that is not a list and whose type
 * implements IHierarchySupported; missing member info hides them.
 */
using DevExpress.ExpressApp.Model;

using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.TreeView {
    public class ITreeModelPropertyVisibilityCalculator : IModelIsVisible {
        public bool IsVisible(IModelNode node, string propertyName) {
            return (node is ITreeModelProperty) && (node is IModelMember member) && member.MemberInfo?.IsList == false && member.MemberInfo.MemberTypeInfo?.Implements<IHierarchySupported>() == true;
        }
    }
}
