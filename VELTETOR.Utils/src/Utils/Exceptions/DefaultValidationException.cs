/*
 * Validation exception that carries a separate text for end users and a list of result items.
 * Constructors without userFriendlyMessage copy the technical message into UserFriendlyMessage.
 */
namespace VELTETOR.Utils.Exceptions
{
  public class DefaultValidationException : Exception, IValidationException
  {
    public string? UserFriendlyMessage { get; set; }

    /// <summary>
    /// The list is created empty and can be filled but not replaced; the explicit interface member
    /// below exposes this same list as an IEnumerable.
    /// </summary>
    public List<IValidationResultItem> ValidationResultItems { get; } = new List<IValidationResultItem>();

    public DefaultValidationException(string message) : base(message)
    {
      UserFriendlyMessage = message;
    }

    public DefaultValidationException(string message, Exception innerException) : base(message, innerException)
    {
      UserFriendlyMessage = message;
    }

    public DefaultValidationException(string message, string userFriendlyMessage) : base(message)
    {
      UserFriendlyMessage = userFriendlyMessage;
    }

    public DefaultValidationException(string message, string userFriendlyMessage, Exception innerException) : base(message, innerException)
    {
      UserFriendlyMessage = userFriendlyMessage;
    }

    IEnumerable<IValidationResultItem> IValidationException.ValidationResultItems => this.ValidationResultItems;
  }
}
