namespace VELTETOR.Utils.Exceptions
{
  /// <summary>
  /// Common view of exceptions that name a responsible actor.
  /// </summary>
  public interface IResponsibleActorException : IErrorCodeException
  {
    ResponsibleActor Actor { get; }
    Exception InnerException { get;} // InnerException is marked as nullable on .NET 8.
    string Message { get; }

    /// <summary>
    /// The default body returns null for implementers without their own Detail. The classes shown
    /// declare Detail and report their own value.
    /// </summary>
#if NETFRAMEWORK
    string? Detail { get; }
#else
    string? Detail { get { return null; } }
#endif
  }

  /// <summary>
  /// A general error tagged with the responsible actor, with default error code 1001.
  /// </summary>
  public class ResponsibleActorException : Exception, IResponsibleActorException, IErrorCodeException
  {
    public const int DEFAULT_ERROR_CODE = 1001;
    public ResponsibleActor Actor { get; }
    public string? Detail { get; }

    /// <summary>
    /// Settable after construction, unlike Actor and Detail.
    /// </summary>
    public int ErrorCode { get; set; }

    /// <summary>
    /// Without a detail argument, Detail stays null.
    /// </summary>
    public ResponsibleActorException(ResponsibleActor actor, string message, int errorCode = DEFAULT_ERROR_CODE) : base(message)
    {
      Actor = actor;
      ErrorCode = errorCode;
    }
    public ResponsibleActorException(ResponsibleActor actor, string message, string? detail, int errorCode = DEFAULT_ERROR_CODE) : base(message)
    {
      Actor = actor;
      Detail = detail;
      ErrorCode = errorCode;
    }
    public ResponsibleActorException(ResponsibleActor actor, string message, Exception? innerException, int errorCode = DEFAULT_ERROR_CODE) : base(message, innerException)
    {
      Actor = actor;
      ErrorCode = errorCode;
    }

    public ResponsibleActorException(ResponsibleActor actor, string message, string? detail, Exception? innerException, int errorCode = DEFAULT_ERROR_CODE) : base(message, innerException)
    {
      Actor = actor;
      Detail = detail;
      ErrorCode = errorCode;
    }

    /// <summary>
    /// Shorthand factory for a user-caused error. It passes detail as a named null so the call
    /// resolves to the detail overload.
    /// </summary>
    public static ResponsibleActorException User(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ResponsibleActorException.User(message, detail: null, innerException: innerException, errorCode);
    }

    /// <summary>
    /// When the second argument is a string, the call binds to this overload and treats it as
    /// detail, not as an inner exception.
    /// </summary>
    public static ResponsibleActorException User(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.User, message, detail, innerException, errorCode);
    }

    public static ResponsibleActorException Vendor(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ResponsibleActorException.Vendor(message, detail: null, innerException: innerException, errorCode);
    }
    public static ResponsibleActorException Vendor(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.Vendor, message, detail, innerException, errorCode);
    }

    public static ResponsibleActorException Admin(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ResponsibleActorException.Admin(message, detail: null, innerException: innerException, errorCode);
    }
    public static ResponsibleActorException Admin(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.Admin, message, detail, innerException, errorCode);
    }

    public static ResponsibleActorException System(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ResponsibleActorException.System(message, detail: null, innerException: innerException, errorCode);
    }
    public static ResponsibleActorException System(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.System, message, detail, innerException, errorCode);
    }

    public static ResponsibleActorException Unknown(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ResponsibleActorException.Unknown(message, detail: null, innerException: innerException, errorCode);
    }
    public static ResponsibleActorException Unknown(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ResponsibleActorException.Core(ResponsibleActor.Unknown, message, detail, innerException, errorCode);
    }

    /// <summary>
    /// All factories funnel through here. Through the interface, InnerException still yields null
    /// when none was supplied, despite the non-nullable declaration.
    /// </summary>
    private static ResponsibleActorException Core(ResponsibleActor actor, string message, string? detail, Exception? innerException, int errorCode = DEFAULT_ERROR_CODE)
    {
      return new ResponsibleActorException(actor: actor, message: message, detail, innerException: innerException, errorCode);
    }

    // Exception.InnerException is marked as nullable on .NET 8.
    Exception IResponsibleActorException.InnerException => this.InnerException!;
  }
}
