using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization
{
    /// <summary>
    /// Multilingual caption of a type: a business model class or an enum.
    /// </summary>
    public interface ITypeTranslation : ICaptionTranslation
    {
    }
}
