namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    /// <summary>
    ///     Can be used for preparing Application model translations.
    /// </summary>
    public interface IApplicationTranslationOptions
    {
        /// <summary>
        /// Each flag selects one area of the application model for translation preparation.
        /// </summary>
        bool BusinessModel { get; }
        bool Enums { get; }
        bool Navigation { get; }
        bool XafActions { get; }
        bool Layout { get; }
    }
}
