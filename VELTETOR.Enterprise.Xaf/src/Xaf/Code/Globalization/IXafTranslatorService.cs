/*
 * Asynchronously translates a localization model aspect, using a file name and user instructions,
 * and can be cancelled through a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    public interface IXafTranslatorService
    {
        Task<XafTranslationResult> TranslateAsync(LocalizationModelAspect model, string eapFileName,
            string useriInstructions, CancellationToken cancellationToken = default);
    }
}
