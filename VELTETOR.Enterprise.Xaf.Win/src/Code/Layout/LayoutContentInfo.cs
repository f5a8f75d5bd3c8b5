/*
 * Base for every layout item: an id that must not be null or whitespace, the item's kind, and a
 * sort index that can be changed.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
    public abstract class LayoutContentInfo
    {
        public string Id { get; }
        public abstract LayoutContentType Type { get; }
        public int Index { get; set; }
        public LayoutContentInfo(string id) 
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(id, nameof(id));
            Id = id;
        }
    }
}
