namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Object that is authorized (approved), with the comments given to it.
/// </summary>
public abstract class AuthorizableObject
{
    public abstract string Comments { get; set; }
}
