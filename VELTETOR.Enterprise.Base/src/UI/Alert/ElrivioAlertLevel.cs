namespace VELTETOR.Enterprise.UI.Alert
{
    /// <summary>
    /// The alert level to be used when calling ShowAlert method
    /// </summary>
    public enum ElrivioAlertLevel : byte
    {
        /// <summary>
        /// Byte-backed and ordered from most to least severe.
        /// </summary>
        Error = 0,
        Warning = 1,
        Information = 2,
        Success = 3,
        /// <summary>
        /// Other names callers use for the levels above.
        /// </summary>
        Critical = Error,
        Info = Information,
        Done = Success
    }
}
