/*
 * Plain layout group with an optional relative size for empty space at its end. Outside the class,
 * instances come only from the internal Create, which FindOrCreateGroup uses.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
    public class LayoutGroupInfo
        : BaseLayoutGroupInfo
    {
        public override LayoutContentType Type => LayoutContentType.Group;
        public int? RelativeSizeOfTheEmptySpaceOnTheEnd { get; set; }
        private LayoutGroupInfo(string id)
            :base(id)
        {
        }
        internal static LayoutGroupInfo Create(string id) => new LayoutGroupInfo(id);
    }
}
