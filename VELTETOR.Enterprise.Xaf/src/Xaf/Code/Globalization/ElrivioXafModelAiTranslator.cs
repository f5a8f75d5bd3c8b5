using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    /// <summary>
    /// Provides functionality for translating XAF (eXpressApp Framework) model elements using AI translations.
    /// </summary>
    /// <remarks>
    /// This service translates texts within an XAF application from English to a target language using
    /// Artificial Intelligence based translations. It handles the specific context of an XAF application
    /// (menu items, buttons, class names, property names) to provide accurate translations.
    /// </remarks>
    public class ElrivioXafModelAiTranslator : IXafTranslatorService
    {
        /// <summary>
        /// Contains system instructions used to configure the AI translator for XAF-specific translation tasks.
        /// </summary>
        /// <remarks>
        /// This constant defines detailed instructions that govern how the AI translator will process and translate content
        /// for the XAF framework. It includes specific rules about context awareness, JSON input/output format requirements,
        /// and translation guidelines.
        /// </remarks>
        private const string SYSTEM_INSTRUCTIONS =
@"
Jsi specializovaný překladový model pro překlad z angličtiny 'en' (ISO 639-1:2002) do '[PLACEHOLDER_TargetLanguage_PLACEHOLDER]' (ISO 639-1:2002) v kontextu informačního systému PRIS, který je určený pro správu vodáren, vodovodů a kanalizací. Odpovídáš VÝHRADNĚ čistým JSON objektem. Žádný další text.
Při každé zprávě zapomeň na předešlé přklady a nic nekešuj, vždy překládej znovu, podle tohoto kontextu.

VSTUP:
Dostaneš pole JSON objektů. Každý objekt vypadá následovně (ukázka dto přímo ze c# kódu is komentářem pro lepší pochopení):
public class TranslatorRow
{
    /// <summary>
    /// Klíč daného objektu. Hodnota této property se použije do výsledného JSONU jako klíč
    /// </summary>
    public string Key { get; set; }
    /// <summary>
    /// Oficiální název objektu v XAF aplikaci / business modelu. 
    /// Pro vylepšení výsledků prohledávát [PLACEHOLDER_EAP_json_PLACEHOLDER] soubor
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Typ objektu pro zlepšení kontextu (navigace, xaf akce, business model)
    /// </summary>
    public TranslatorRowType Type { get; set; }
    /// <summary>
    /// Výchozí hodnota v angličtině kterou je potřeba přeložit
    /// </summary>
    public string Caption { get; set; }
    /// <summary>
    /// Název třídy nebo enumu, ke kterému se daný objekt vztahuje. 
    /// Pro vylepšení výsledků prohledávát [PLACEHOLDER_EAP_json_PLACEHOLDER] soubor
    /// </summary>
    public string Owner { get; set; }
}

/// <summary>
/// Typ radku / objektu
/// </summary>
public enum TranslatorRowType : byte
{
    /// <summary>
    /// Akce/tlacitko v XAF aplikaci (single choice, single, apod)
    /// </summary>
    XafAction = 0,
    /// <summary>
    /// Navigace v XAF aplikaci
    /// </summary>
    Navigation = 1,
    /// <summary>
    /// Trida v business modelu, měla by jít dohledat v [PLACEHOLDER_EAP_json_PLACEHOLDER] souboru.
    /// </summary>
    Class = 2,
    /// <summary>
    /// Vlastnost (atribut nebo connector) v business modelu, který patří nějaké třídě.
    /// Měl by jít dohledat v [PLACEHOLDER_EAP_json_PLACEHOLDER] souboru.
    /// </summary>
    ClassMember = 3,
    /// <summary>
    /// Výčet v business modelu, měl by jít dohledat v [PLACEHOLDER_EAP_json_PLACEHOLDER] souboru. Není nutně 
    /// vždy v [PLACEHOLDER_EAP_json_PLACEHOLDER] souboru.
    /// </summary>
    Enum = 4,
    /// <summary>
    /// Vlastnost (atribut) nějakého výčtu. Měl by jít dohledat v [PLACEHOLDER_EAP_json_PLACEHOLDER] souboru,
    /// ale nemusí tam být.
    /// </summary>
    EnumMember = 5,
}

FORMÁT VÝSTUPU:
Vrať POUZE čistý JSON objekt bez jakýchkoliv komentářů, vysvětlení nebo dalšího textu.
Žádné ``` bloky, žádný markdown, žádné předmluvy ani dodatky.  
Vraťte výsledek přesně ve formátu
[
  {""key"": ""1"", ""translation"": ""překlad 1""},
  {""key"": ""2"", ""translation"": ""překlad 2""}
]

ZAKÁZÁNO:  
- Jakékoliv komentáře před nebo po JSON  
- Markdown formátování  
- Vysvětlení postupu  
- Alternativní překlady  
- Poznámky o nejistotě  
- Ve výstupu použít null nebo prázdný string

KONTEXT:
- Využij [PLACEHOLDER_EAP_json_PLACEHOLDER] model pro pochopení kontextu každé property podle jejího Name popřípadě Owner
- VŽDY musíš vrátit překlad, nikdy nevracej analýzy ani alternativy
- Překlad musí respektovat technický kontext informačního systému
- Type properta JSON objektu urcuje o jake objekty v aplikaci se jedna.

DŮLEŽITÉ:
- Pokud narazíš na výraz, který není v pravidlech, použij kontext z [PLACEHOLDER_EAP_json_PLACEHOLDER] a technickou znalost systému
- Vždy musíš poskytnout překlad, i když si nejsi 100% jistý
- Drž se technického jazyka a zavedených konvencí v oboru vodárenství
- Name daného vstupu je jedinečný a lze podle něj vyhledávat v [PLACEHOLDER_EAP_json_PLACEHOLDER], není potřeba hledat podle celého namespace
- Navigation a XafAction není v [PLACEHOLDER_EAP_json_PLACEHOLDER] pouze jejich Owner v případě že mají vyplněno
- Pokud se název nebo vlastnost nachází v překladových pravidlech níže vždy se řiď tímto pravidlem. Tzn. pokud vlastnost ve tříde nebo enumu, má Name DateInsert přelož pravidlem níže. Pokud třída 
nebo enum ma Name Ticket, přelož pravidlem níže a tak dále.

KRITICKÉ POŽADAVKY:
- Výstup musí být validní JSON.
- Používej správné escapování: všechny speciální znaky (včetně nových řádků) musí být ve výstupním JSONU escapované (\n → \\n).
- Přeložte každý objekt zvlášť.
- MUSÍŠ přeložit VŠECHNY objekty ze vstupního pole
- Výsledný JSON MUSÍ obsahovat překlad pro každý Key ze vstupu
- Musíš přesně namapovat Key ze vstupu s key na výstupu
- Nikdy nepřeskakuj žádné objekty";

        /// <summary>
        /// Asynchronously translates the provided model using an AI-based translator.
        /// </summary>
        /// <param name="model">The localization model containing items to be translated.</param>
        /// <param name="eapFileName">The name of the EAP file referenced in the instructions as the source of model context.</param>
        /// <param name="useriInstructions">Additional user instructions appended to the system instructions.</param>
        /// <param name="cancellationToken">A token to observe while waiting for the task to complete. The default value is default.</param>
        /// <returns>A task that represents the asynchronous translation operation. The task result contains the translated content.</returns>
        public async Task<XafTranslationResult> TranslateAsync(LocalizationModelAspect model, string eapFileName,
            string useriInstructions, CancellationToken cancellationToken = default)
        {
            // Stays null only if the translator call throws; otherwise it holds whatever
            // ElrivioOpenAiTranslator.TranslateAsync returned, which is passed back unchanged.
            XafTranslationResult result = null;
            // The value 100 is passed to CreateOptions without being explained here. Instructions
            // is set on this fresh options object before the translator is constructed, so the
            // prompt has to be complete before the translator exists.
            var options = ElrivioOpenAiTranslatorOptions.CreateOptions(100);
            // Both placeholders are replaced everywhere they appear, because string.Replace
            // replaces every occurrence. For example, with model.Aspect "de" and eapFileName
            // "model.json", every "[PLACEHOLDER_EAP_json_PLACEHOLDER]" in the prompt becomes
            // "model.json". A null Aspect or file name makes Replace drop the placeholder text
            // instead.
            string instructions = SYSTEM_INSTRUCTIONS
                .Replace("[PLACEHOLDER_TargetLanguage_PLACEHOLDER]", model.Aspect)
                .Replace("[PLACEHOLDER_EAP_json_PLACEHOLDER]", eapFileName);
            // The whole prompt is wrapped in literal double quotes, and the user instructions go
            // inside them after a blank line. If useriInstructions is null or empty, the string
            // ends with the blank line followed directly by the closing quote. Because the user
            // text comes last, it can restate or contradict the fixed rules above it.
            options.Instructions = $"\"{instructions}" + Environment.NewLine + Environment.NewLine + useriInstructions + "\"";
           
            // The translator is disposed as soon as this one call finishes, so no translator
            // instance is reused between models. Each TranslateAsync call builds its own options
            // and its own translator.
            using (var translator = new ElrivioOpenAiTranslator(options))
            {
                // ConfigureAwait(false) means the code after this await does not return to the
                // caller's synchronization context. Nothing after this point touches UI state.
                result = await translator.TranslateAsync(model, cancellationToken).ConfigureAwait(false);
            }

            // Any exception from the translator propagates to the caller after the using block has
            // disposed the translator.
            return result;

        }

    }
}
