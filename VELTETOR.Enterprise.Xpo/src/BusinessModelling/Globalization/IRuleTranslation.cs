namespace VELTETOR.Enterprise.BusinessModelling.Globalization
{
    /// <summary>
    /// Objekt schopný poskytnou vícejazyčnou hlášku pro odpovídající jazyk aplikace
    /// </summary>
    public interface IRuleTranslation
    {
        /// <summary>
        /// Message text for a rule; when no language is given, null is passed.
        /// </summary>
        string GetMessage(string language = null);
    }
}
