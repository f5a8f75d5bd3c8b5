namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Validity period of an object: the same contract as <see cref="IValidInterval"/>
    /// (ValidFrom, ValidTo, IsValid), under the name the implicit member captions use.
    /// </summary>
    public interface IValidityPeriod : IValidInterval
    {
    }
}
