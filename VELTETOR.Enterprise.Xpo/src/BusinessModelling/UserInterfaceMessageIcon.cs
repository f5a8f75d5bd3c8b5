namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Ikona pro standardní dialog používaný společní s tlačítky
    /// </summary>
    public enum UserInterfaceMessageIcon
    {
        /// <summary>
        /// Several names share one value, so Hand, Stop and Error cannot be told apart once set.
        /// </summary>
        None = 0,
        Hand = 1,
        Stop = 1,
        Error = 1,
        /// <summary>
        /// Exclamation and Warning share 3, and Asterisk and Information share 4.
        /// </summary>
        Question = 2,
        Exclamation = 3,
        Warning = 3,
        Asterisk = 4,
        Information = 4
    }
}
