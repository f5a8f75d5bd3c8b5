namespace VELTETOR.Enterprise {
    /// <summary>
    /// Where an <see cref="ElrivioIgnoreCompareAttribute"/> also applies besides comparing.
    /// </summary>
    public enum CheckCopyToMode {
        /// <summary>
        /// The member is also left out when an object is copied.
        /// </summary>
        Copy = 1,
    }
}
