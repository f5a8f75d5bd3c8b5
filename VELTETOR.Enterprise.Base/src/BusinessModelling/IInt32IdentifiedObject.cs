namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Identified by an Int32 key; the same Id as <see cref="IIntIdentifiedObject"/>, so one property
    /// implements both.
    /// </summary>
    public interface IInt32IdentifiedObject : IIntIdentifiedObject
    {
    }
}
