namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// The type of operation for calculation the value of the property.
/// </summary>
public enum CustomPropertyType
{
	/// <summary>
	/// The Json type of custom property is assigned only programmatically and stored in the database. Its value is entered on the UI site.
	/// </summary>
	Json = 0,

	/// <summary>
	/// The value of this type of custom property is calculated dynamically based on the schema definition.
	/// </summary>
	CalculatedJson = 1,

	/// <summary>
	/// Expression custom property whose value is calculated using an expression.
	/// </summary>
	Expression = 2,
}
