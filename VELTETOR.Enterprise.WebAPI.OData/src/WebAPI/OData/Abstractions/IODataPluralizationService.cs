namespace VELTETOR.Enterprise.WebAPI.OData.Abstractions
{
    /// <summary>
    /// Provides services for making words plural.
    /// </summary>
    public interface IODataPluralizationService
    {
        /// <summary>
        /// Return the plural of the given word.
        /// </summary>
        /// <param name="text">The word to make plural.</param>
        /// <returns>The word that means plural of the given word.</returns>
        string Pluralize(string text);
    }
}
