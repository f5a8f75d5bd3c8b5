/*
 * A persistent object that holds a picture as a raw byte array.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IPictureHolder : IXpoPersistentObject
{
    byte[] Picture { get; set; }
}
