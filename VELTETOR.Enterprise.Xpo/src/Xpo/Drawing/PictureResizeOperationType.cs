using VELTETOR.Data;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.Drawing
{
    /// <summary>
    /// Resizing behavior for given picture.
    /// </summary>
    public enum PictureResizeOperationType
    {
        /// <summary>
        /// Default member, value 0, so an unset field both enlarges and shrinks.
        /// </summary>
        UpscaleDownscale,
        Upscale,
        Downscale
    }
}
