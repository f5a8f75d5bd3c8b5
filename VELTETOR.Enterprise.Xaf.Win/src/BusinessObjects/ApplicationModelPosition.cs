namespace VELTETOR.Enterprise.Xaf.Win.BusinessObjects
{
	public enum ApplicationModelPosition
	{
		/// <summary>
		/// Explicit values starting at 1, so a default-initialised 0 matches neither position.
		/// </summary>
		Local = 1,
		Global = 2,
		/// <summary>
		/// The rename dialog's names for the same two layers: the user-specified (global) model and the personalized (local) one.
		/// </summary>
		UserSpecified = Global,
		Personalized = Local
	}
}
