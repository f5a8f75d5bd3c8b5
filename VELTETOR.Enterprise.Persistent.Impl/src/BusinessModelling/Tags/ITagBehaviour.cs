/*
 * Tag creation strategies, and a behaviour that picks a strategy for a given tagged owner and
 * names the tag group for a type.
 */
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.BusinessModelling.Tags
{
    public enum TagCreationStrategy : byte
    {
        Auto,
        AutoWithGroup,
        Manual,
        CombineOnly,
        CreateNewAndCombine
    }

    public interface ITagBehaviour
    {
        TagCreationStrategy GetTagCreationStrategy(ITaggingSupported tagOwner);
        string GetTagGroup(ElrivioTypeInfo typeInfo);
    }
}
