namespace VELTETOR.Enterprise.BusinessModelling
{
	/// <summary>
	/// Stored as a byte; member order sets the numeric values, so new members belong at the end.
	/// </summary>
	public enum ElrivioLanguage : byte
	{ 
		English,
		Czech,
		/// <summary>
		/// Language-code name of English.
		/// </summary>
		EN = English
	}

	/// <summary>
	/// Stored as a byte; append new formats rather than reorder.
	/// </summary>
	public enum ElrivioRegionalFormat : byte
	{
		US,
		GB,
		CZ,
		SK
	}
}
