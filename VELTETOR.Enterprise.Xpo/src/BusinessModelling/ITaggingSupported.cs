using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Objekty které implementují toto rozhraní se automaticky zavěsí do XPO a lze k nim přidělovat značky.
    /// </summary>
    public interface ITaggingSupported : IXpoPersistentObject
    {
        /// <summary>
        /// Tags attached to this object, held in a collection that belongs to the object.
        /// </summary>
        TagCollection Tags { get; }
    }
}
