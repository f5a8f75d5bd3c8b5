using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Drawing
{
    /// <summary>
    /// Rozhrani supportujici pouziti zdroje do nahledoveho generatoru.
    /// </summary>
    public interface IThumbnailSource
    {
        /// <summary>
        /// The object handed to LoadThumbnailSource.
        /// </summary>
        object ThumbnailSource { get; }
    }
}
