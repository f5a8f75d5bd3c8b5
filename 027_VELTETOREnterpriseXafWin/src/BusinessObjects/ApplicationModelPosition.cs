namespace VELTETOR.Enterprise.Xaf.Win.BusinessObjects
{
	public enum ApplicationModelPosition
	{
		/// <summary>
		/// Explicit values starting at 1, so a default-initialised 0 matches neither position.
		/// </summary>
		Local = 1,
		Global = 2
	}
}
