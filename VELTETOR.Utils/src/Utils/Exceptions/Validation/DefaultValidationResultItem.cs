/*
 * Plain settable holder for one validation finding; all four strings start empty, not null.
 */
namespace VELTETOR.Utils.Exceptions.Validation
{
  public class DefaultValidationResultItem : IValidationResultItem
  {
    public string Id { get; set; } = string.Empty;
    public string TargetType { get; set; } = string.Empty;

    public string Message { get; set; } = string.Empty;

    public string RuleName { get; set; } = string.Empty;
  }
}
