namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Names both the owner of the object and whoever last updated it.
/// </summary>
public interface IObjectOwnerAndLastAuthor : IObjectOwner, IObjectLastUpdateAuthor
{
}
