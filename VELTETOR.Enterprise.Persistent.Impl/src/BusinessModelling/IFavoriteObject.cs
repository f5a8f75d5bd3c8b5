namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Records a user can mark as a favourite.
/// </summary>
public interface IFavoriteObject : IXpoPersistentObject, IGuidIdentifiedObject
{
}
