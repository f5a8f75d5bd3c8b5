namespace VELTETOR.Utils.Exceptions
{
  /// <summary>
  /// Common view of validation errors: a message, a text for the user and the individual results.
  /// </summary>
  public interface IValidationException
  {
    string Message { get; }

    string UserFriendlyMessage { get; }

    IEnumerable<IValidationResultItem> ValidationResultItems { get; }
  }
}
