/*
 * Class-only attribute that stores a list of property names, given as params arguments, for JSON
 * import to read.
 */
using System;

using DevExpress.ExpressApp.DC;


namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Attributes
{
	#region JsonImportAddtionalUniqePropertiesAttribute
	[AttributeUsageAttribute(AttributeTargets.Class)]
	public sealed class JsonImportAddtionalUniqePropertiesAttribute : Attribute
	{
		public string[] Properties { get; }

		public JsonImportAddtionalUniqePropertiesAttribute(params string[] properties)
		{
			// The array is kept as passed, and calling with no arguments gives an empty array.
			Properties = properties;
		}
	}
	#endregion
}
