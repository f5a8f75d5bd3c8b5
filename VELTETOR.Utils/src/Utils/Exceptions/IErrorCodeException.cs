namespace VELTETOR.Utils.Exceptions
{
  /// <summary>
  /// An exception that carries a numeric error code.
  /// </summary>
  public interface IErrorCodeException
  {
    int ErrorCode { get; }
  }
}
