namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    /// <summary>
    /// Chooses whether an image is loaded as SVG, as raster, or by file extension.
    /// </summary>
    public enum ImageMode
    {
        /// <summary>
        /// SVG a RASTER se vybere podle přípony
        /// </summary>
        Default = 0,
        /// <summary>
        /// Načítá se výhradně SVG
        /// </summary>
        Svg = 1,
        /// <summary>
        /// Načítá se výhradně RASTER
        /// </summary>
        Raster = 2,
    }
}
