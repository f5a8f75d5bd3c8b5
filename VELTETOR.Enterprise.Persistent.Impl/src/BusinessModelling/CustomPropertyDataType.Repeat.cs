namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Data type of properties in <see cref="CustomProperty"/>.
/// </summary>
public enum CustomPropertyDataType : byte
{
	/// <summary>
	/// The <see cref="string"/> type.
	/// </summary>
	String = 0,

	/// <summary>
	/// The <see cref="bool"/> type.
	/// </summary>
	Boolean = 1,

	/// <summary>
	/// The <see cref="int"/> type.
	/// </summary>
	Integer = 2,

	/// <summary>
	/// The <see cref="double"/> type.
	/// </summary>
	Double = 3,

	/// <summary>
	/// The <see cref="System.DateTime"/> type.
	/// </summary>
	DateTime = 4,
}
