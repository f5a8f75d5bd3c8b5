/*
 * Registers a criteria function ToUtc that converts a DateTime to UTC when evaluated in memory.
 * Format passes its operand through unchanged, so database-side queries see the plain value.
 */
namespace VELTETOR.Enterprise.Xpo.FunctionOperators;

using DevExpress.Data.Filtering;

public class ToUtcCriteriaOperator : ICustomFunctionOperatorFormattable
{
	public static string OperatorName
	{
		get { return "ToUtc"; }
	}

	public string Name
	{
		get { return OperatorName; }
	}

	// Methods
	public Type ResultType(params Type[] operands)
	{
		return typeof(DateTime?);
	}

	/// <summary>
	/// Exactly one operand is required. Null yields null, a non-DateTime value throws, and a Utc
	/// value is returned as is. Local and Unspecified kinds go through ToUniversalTime, which
	/// treats Unspecified as local time.
	/// </summary>
	public object Evaluate(params object[] operands)
	{
		if (operands == null || operands.Length != 1)
			throw new ArgumentException("ToUtc operator must have one operand", "operands");

		object operand = operands[0];

		if (operand == null)
			return null;

		DateTime value;
		if (operand is DateTime)
			value = (DateTime)operand;
		else
			throw new InvalidOperationException($"ToUtc operator needs DateTime value. Value: {operand}");

		if (value.Kind == DateTimeKind.Utc)
			return value;

		return value.ToUniversalTime();
	}

	public string Format(Type providerType, params string[] operands)
	{
		if (operands == null || operands.Length != 1)
			throw new ArgumentException("ToUtc operator must have one operand", "operands");

		return operands[0];
	}

	/// <summary>
	/// Registration is skipped when a function with this name already exists, so this can be called
	/// more than once.
	/// </summary>
	public static void Register()
	{
		if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
			CriteriaOperator.RegisterCustomFunction(new ToUtcCriteriaOperator());
	}

	public int MinOperandCount
	{
		get { return 1; }
	}

	public int MaxOperandCount
	{
		get { return 1; }
	}

	public string Description
	{
		get { return "ToUtc(DateTime datetime)\r\nConverts an arg0 value to a DateTime in UTC."; }
	}

	public DevExpress.Data.Filtering.FunctionCategory Category
	{
		get { return DevExpress.Data.Filtering.FunctionCategory.DateTime; }
	}

	public bool IsValidOperandCount(int count)
	{
		return count == 1;
	}

	/// <summary>
	/// Any operand type passes here; Evaluate does the DateTime check.
	/// </summary>
	public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
	{
		return true;
	}

	public string FunctionCategory
	{
		get { return "DateTime"; }
	}
}
