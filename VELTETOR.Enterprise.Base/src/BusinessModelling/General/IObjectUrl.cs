/*
 * Exposes a read-only URL string for the implementing object.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IObjectUrl
    {
        string Url { get; }
    }

}
