namespace VELTETOR.Utils.Text;

/// <summary>
/// Language in which <see cref="NumberToWordsConverterExtension"/> writes numbers.
/// </summary>
public enum ConvertLanguage
{
    English = 0,
    Czech = 1,
}
