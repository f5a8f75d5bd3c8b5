using System.IO;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Drawing
{
    /// <summary>
    /// Rozhrani generatoru nahledovych obrazku.
    /// </summary>
    public interface IThumbnailGenerator
    {
        /// <summary>
        /// Nacte do generatory objekt, ze ktereho budou nasledne
        /// generovany nahledy.
        /// </summary>
        /// <param name="thumbnailSource">Zdrojovy objekt, ze ktereho budou generovany nahledove obrazky.</param>
        void LoadThumbnailSource(object thumbnailSource);

        /// <summary>
        /// Generuje nahledovy obrazek.
        /// </summary>
        /// <param name="thumbnailSize">Velikost nahledoveho obrazku.</param>
        /// <param name="resultStream">Stream pro naplneni daty vysledneho obrazku.</param>
        void CreateThumbnail(ThumbnailSize thumbnailSize, MemoryStream resultStream);
    }
}
