/*
 * Pairs the member being edited with the objects it is edited for. ShowInTree uses this pair to
 * add member lookup criteria when exactly one object is given.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public class TreeMemberOptions
    {
        public ElrivioMemberInfo MemberInfo { get; set; }

        public IElrivioObject[] SelectedObjects { get; set; }

        public TreeMemberOptions(ElrivioMemberInfo memberInfo, IElrivioObject[] selectedObjects)
        {
            MemberInfo = memberInfo;
            SelectedObjects = selectedObjects;
        }
    }
}
