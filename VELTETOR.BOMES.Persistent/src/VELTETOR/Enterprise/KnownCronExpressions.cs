/*
 * Holds seven-field cron strings for fixed intervals in seconds and minutes, with fields for
 * seconds, minutes, hours, day of month, month, day of week and year.
 */
namespace VELTETOR.Enterprise;

/// <summary>
/// definition of commonly used cron expressions
/// </summary>
public static class KnownCronExpressions {
	#region seconds
	/// <summary>
	/// "0/1" starts at second 0 and steps by 1, so it fires every second.
	/// </summary>
	public const string EVERY_01_SECOND = "0/1 * * ? * * *";
	public const string EVERY_05_SECOND = "0/5 * * ? * * *";
	public const string EVERY_10_SECOND = "0/10 * * ? * * *";
	public const string EVERY_30_SECOND = "0/30 * * ? * * *";
	#endregion
	#region minutes
	/// <summary>
	/// Seconds are fixed at 0 and the minute field steps from 0, so EVERY_05_MINUTE fires at :00,
	/// :05, :10 and so on.
	/// </summary>
	public const string EVERY_01_MINUTE = "0 0/1 * 1/1 * ? *";
	public const string EVERY_05_MINUTE = "0 0/5 * 1/1 * ? *";
	public const string EVERY_10_MINUTE = "0 0/10 * 1/1 * ? *";
	#endregion
}
