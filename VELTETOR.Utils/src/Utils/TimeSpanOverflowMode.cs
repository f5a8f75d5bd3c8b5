namespace VELTETOR.Utils;

/// <summary>
/// What <see cref="TimeSpanUtils.FromTimeSpanExpression(string, int, TimeSpanOverflowMode)"/> does when the
/// expression is out of the <see cref="TimeSpan"/> range.
/// </summary>
public enum TimeSpanOverflowMode
{
    /// <summary>
    /// The <see cref="OverflowException"/> is thrown.
    /// </summary>
    ThrowException = 0,
    /// <summary>
    /// The overflow is suppressed and <see cref="TimeSpan.MinValue"/> or <see cref="TimeSpan.MaxValue"/> is
    /// returned according to the sign of the expression.
    /// </summary>
    SuspendOperation = 1,
}
