/*
 * Holds the settings for a translation run: the namespaces to translate, a file name and a
 * translator service. A second class holds the translator's API key, assistant id, instructions
 * and batch size, built either from static defaults or from explicit values.
 */
namespace VELTETOR.Enterprise.Xaf.Code.Globalization;

public class TranslationOptions {


    /// <summary>
    /// Any missing part makes the options empty: no service, null or zero-length namespaces, or a
    /// blank file name. E.g. namespaces ["A"] with file name "  " is still empty.
    /// </summary>
    public bool IsEmpty => TranslatorService == null || NamespacesToTranslate == null || NamespacesToTranslate.Length == 0 || string.IsNullOrWhiteSpace(EapFileName);

    public string[] NamespacesToTranslate { get; set; }
    public string EapFileName { get; set; }
    /// <summary>
    /// Defaults to a new ElrivioXafModelAiTranslator, so the service check in IsEmpty only fails if
    /// it is set to null.
    /// </summary>
    public IXafTranslatorService TranslatorService { get; set; } = new ElrivioXafModelAiTranslator();

    /// <summary>
    /// Passing no namespaces gives an empty array, not null, and IsEmpty treats that as empty.
    /// </summary>
    public TranslationOptions(string eapFileName = null, params string[] namespacesToTranslate) {
        NamespacesToTranslate = namespacesToTranslate;
        EapFileName = eapFileName;
    }
}

public class ElrivioOpenAiTranslatorOptions {

    private const int DEFAULT_BATCH_SIZE = 100;

    public string ApiKey { get; set; }
    public string AssistantId { get; set; }
    public string Instructions { get; set; }
    public int BatchSize { get; set; } = DEFAULT_BATCH_SIZE;

    /// <summary>
    /// The parameterless CreateOptions reads these static values at call time, so changing them
    /// affects only options created afterwards.
    /// </summary>
    public static string API_KEY { get; set; } = "YOUR_OPENAI_API_KEY";
    public static string ASSISTANT_ID { get; set; } = "YOUR_OPENAI_ASSISTANT_ID";

    public static ElrivioOpenAiTranslatorOptions CreateOptions(int batchSize = DEFAULT_BATCH_SIZE) {
        return new ElrivioOpenAiTranslatorOptions {
            ApiKey = API_KEY,
            AssistantId = ASSISTANT_ID,
            BatchSize = batchSize,
        };
    }

    public static ElrivioOpenAiTranslatorOptions CreateOptions(string apiKey, string assistantId, int batchSize = DEFAULT_BATCH_SIZE) {
        return new ElrivioOpenAiTranslatorOptions {
            ApiKey = apiKey,
            AssistantId = assistantId,
            BatchSize = batchSize,
        };
    }
}
