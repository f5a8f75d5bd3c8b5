using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Reprezentace jedne textove poznamky
    /// </summary>
    public interface INote
    {
        /// <summary>
        /// Obsah textove poznamky
        /// </summary>
        string Text { get; set; }
    }
}
