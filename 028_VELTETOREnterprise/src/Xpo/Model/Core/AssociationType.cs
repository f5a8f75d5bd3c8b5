namespace VELTETOR.Enterprise.Xpo.Model.Core
{
    /// <summary>
    	/// Xpo 2 way reference/collection multiplicity.
	/// </summary>
	public enum AssociationType : byte
    {
        /// <summary>
        /// -
        /// </summary>
        One = 0,

        /// <summary>
        /// 1:1
        /// </summary>
        OneToOne = 1,

        /// <summary>
        /// 1:n
        /// </summary>
        Many = 2,

        /// <summary>
        /// n:m
        /// </summary>
        ManyToMany = 3
    }
}
