namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
    /// <summary>
    /// Definuje výčet stavů vstahu vlastníka a objektu <see cref="ElrivioBaseObject"/>.
    /// </summary>
    public enum ObjectConnectionType
    {
        /// <summary>
        /// Objekt nemá žádný vztah
        /// </summary>
        NoRelation,
        /// <summary>
        /// Objekt má vztah k vlastníkovi (navázaný, smazaný)
        /// </summary>
        WithoutChange,
        /// <summary>
        /// Objekt má vztah k vlastníkovi a je navázaný
        /// </summary>
        Connected,
        /// <summary>
        /// Objekt má vztah k vlastníkovi, ale je smazaný
        /// </summary>
        Disconected
    }
}
