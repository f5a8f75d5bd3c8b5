namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// Says what happens when a localized value is missing. ThrowException is 0 and so is the
    /// default.
    /// </summary>
    public enum LocalizationMode
    {
        /// <summary>
        /// Výjimka je vyhozená.
        /// </summary>
        ThrowException,

        /// <summary>
        /// Vrací výchozí hodnotu aktuální kultury.
        /// </summary>
        ReturnDefaultValues,

        /// <summary>
        /// Titles for women and men of the language, else the default ones (as ReturnDefaultValues).
        /// </summary>
        FemaleMale = ReturnDefaultValues
    }
}
