namespace VELTETOR.Enterprise.Xpo.Model
{
    /// <summary>
    	/// Xpo Model Source.
	/// </summary>
	public enum XpoModelSource : byte
    {
        /// <summary>
        /// Project.
        /// </summary>
        Project = 0,

        /// <summary>
        /// ESENT.
        /// </summary>
        ESENT = 1
    }
}
