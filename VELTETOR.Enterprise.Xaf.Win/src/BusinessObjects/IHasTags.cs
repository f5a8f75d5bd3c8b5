using VELTETOR.Enterprise.BusinessModelling.Tags;

namespace VELTETOR.Enterprise.Xaf.Win.BusinessObjects
{
    /// <summary>
    /// An object that shows its tags through a <see cref="TagCollection"/> property; the grid names its tags column after it.
    /// </summary>
    public interface IHasTags
    {
        /// <summary>
        /// The tags of the object.
        /// </summary>
        TagCollection TagCollection { get; }
    }
}
