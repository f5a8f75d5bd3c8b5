namespace VELTETOR.Utils.Exceptions
{
  /// <summary>
  /// One failed validation rule: the object it failed on, its type, the message and the rule.
  /// </summary>
  public interface IValidationResultItem
  {
    string Id { get; }

    string TargetType { get; }

    string Message { get; }

    string RuleName { get; }
  }
}
