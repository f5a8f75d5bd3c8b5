using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Identifikace pomoci textoveho kodu.
    /// </summary>
    public interface ICodeIdentifiedObject
    {
        string Code { get; }
    }
}
