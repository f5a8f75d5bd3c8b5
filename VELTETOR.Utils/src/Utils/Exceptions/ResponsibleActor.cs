namespace VELTETOR.Utils.Exceptions
{
  /// <summary>
  /// Who is expected to act on an error: the one who caused it or who can fix it. Web API problem
  /// details carry it as its integer value.
  /// </summary>
  public enum ResponsibleActor
  {
    Unknown = 0,
    User = 1,
    Vendor = 2,
    Admin = 3,
    System = 4,
    /// <summary>
    /// The caller of the service itself (e.g. a bad request).
    /// </summary>
    Self = 5,
    /// <summary>
    /// An external account or service the request depends on is not available.
    /// </summary>
    ExternalAccountStranded = 6,
    Developer = 7,
  }
}
