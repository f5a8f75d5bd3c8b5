/*
 * Validation exception that records the responsible actor, an optional detail text and an error
 * code that defaults to 1000. Callers can use the constructors or the static factories named after
 * each actor. In every factory pair, the overload without detail forwards detail: null to the
 * overload with detail, which builds the instance through Core. Actor and Detail are fixed at
 * construction, while ErrorCode keeps a public setter.
 */
namespace VELTETOR.Utils.Exceptions
{
  public class ModelValidationException : Exception , IResponsibleActorException , IErrorCodeException
  {
    public ResponsibleActor Actor { get; }
    public string? Detail { get; }

    /// <summary>
    /// ResponsibleActorException defaults to 1001, so with default codes the two exception types
    /// can be told apart by code alone.
    /// </summary>
    public const int DEFAULT_ERROR_CODE = 1000;
    /// <summary>
    /// Handlers may change the code after creation; Actor and Detail have no setter.
    /// </summary>
    public int ErrorCode { get; set; }

    /// <summary>
    /// Detail stays null with this constructor.
    /// </summary>
    public ModelValidationException(ResponsibleActor actor, string message, int errorCode = DEFAULT_ERROR_CODE) : base(message)
    {
      Actor = actor;
      ErrorCode = errorCode;
    }
    public ModelValidationException(ResponsibleActor actor, string message, string? detail, int errorCode = DEFAULT_ERROR_CODE) : base(message)
    {
      Actor = actor;
      Detail = detail;
      ErrorCode = errorCode;
    }
    /// <summary>
    /// The inner exception goes to the base Exception, which exposes it as InnerException; Detail
    /// stays null here.
    /// </summary>
    public ModelValidationException(ResponsibleActor actor, string message, Exception? innerException, int errorCode = DEFAULT_ERROR_CODE) : base(message, innerException)
    {
      Actor = actor;
      ErrorCode = errorCode;
    }
    public ModelValidationException(ResponsibleActor actor, string message, string? detail, Exception? innerException, int errorCode = DEFAULT_ERROR_CODE) : base(message, innerException)
    {
      Actor = actor;
      Detail = detail;
      ErrorCode = errorCode;
    }

    /// <summary>
    /// The named detail: null makes the call bind to the string? overload instead of calling
    /// itself. errorCode may follow positionally because every named argument sits in its own
    /// position.
    /// </summary>
    public static ModelValidationException User(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ModelValidationException.User(message, detail: null, innerException: innerException, errorCode);
    }

    /// <summary>
    /// A string second argument binds here as detail. A bare unnamed null as the second argument
    /// would be ambiguous between the two User overloads.
    /// </summary>
    public static ModelValidationException User(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.User, message, detail, innerException, errorCode);
    }

    public static ModelValidationException Vendor(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ModelValidationException.Vendor(message, detail: null, innerException: innerException, errorCode);
    }
    public static ModelValidationException Vendor(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.Vendor, message, detail, innerException, errorCode);
    }

    public static ModelValidationException Admin(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ModelValidationException.Admin(message, detail: null, innerException: innerException, errorCode);
    }
    public static ModelValidationException Admin(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.Admin, message, detail, innerException, errorCode);
    }

    public static ModelValidationException System(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ModelValidationException.System(message, detail: null, innerException: innerException, errorCode);
    }
    public static ModelValidationException System(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return Core(ResponsibleActor.System, message, detail, innerException, errorCode);
    }

    public static ModelValidationException Unknown(string message, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ModelValidationException.Unknown(message, detail: null, innerException: innerException, errorCode);
    }
    public static ModelValidationException Unknown(string message, string? detail, Exception? innerException = null, int errorCode = DEFAULT_ERROR_CODE)
    {
      return ModelValidationException.Core(ResponsibleActor.Unknown, message, detail, innerException, errorCode);
    }

    /// <summary>
    /// Single construction point for every factory; it uses the constructor that keeps both detail
    /// and innerException, and either may be null.
    /// </summary>
    private static ModelValidationException Core(ResponsibleActor actor, string message, string? detail, Exception? innerException, int errorCode = DEFAULT_ERROR_CODE)
    {
      return new ModelValidationException(actor: actor, message: message, detail, innerException: innerException, errorCode);
    }

    /// <summary>
    /// Returns the base property, which is null when no inner exception was supplied.
    /// </summary>
    Exception? IResponsibleActorException.InnerException => base.InnerException; // InnerException is marked as nullable on .NET 8.
  }
}
