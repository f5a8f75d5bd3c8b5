namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Starts at 1; 0 is not a defined orientation.
    /// </summary>
    public enum OrientationType
    {
        /// <summary>
        /// Vodorovna orientace (upresneni, co je na vodorovne ose zavisi na aplikaci).
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Svisla orientace (upresneni, co je na svisle ose zavisi na aplikaci).
        /// </summary>
        Vertical = 2,

        /// <summary>
        /// Automaticka orientace.
        /// </summary>
        Auto = 3
    }
}
