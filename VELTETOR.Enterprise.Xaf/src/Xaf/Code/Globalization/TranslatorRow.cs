using System.Text.Json.Serialization;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization
{
    /// <summary>
    /// Represents a row in a translation dictionary, containing metadata about a key that needs translation.
    /// </summary>
    /// <remarks>
    /// This class is used in the process of localizing XAF (eXpressApp Framework) applications,
    /// maintaining references and context information needed for accurate translation of various
    /// UI elements and business model components.
    /// </remarks>
    public class TranslatorRow
    {
        /// <summary>
        /// Gets or sets the key identifier of the current object. The value of this property will be used as the JSON key in the output.
        /// </summary>
        /// <value>A string that uniquely identifies the current object.</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the official name of the object in the XAF application/business model.
        /// For better results, consider examining the [PLACEHOLDER_EAP_json_PLACEHOLDER] file.
        /// </summary>
        /// <value>The official name of the XAF application object.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of object to improve context (navigation, XAF action, business model).
        /// </summary>
        /// <value>A value representing the classification of the object.</value>
        public TranslatorRowType Type { get; set; }

        /// <summary>
        /// Gets or sets the default value in English that needs to be translated.
        /// </summary>
        /// <value>A string representing the text in English that needs to be translated.</value>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the name of the class or enum that this object is associated with.
        /// For better results, consider examining the [PLACEHOLDER_EAP_json_PLACEHOLDER] file.
        /// </summary>
        /// <value>The name of the class or enum that relates to this object.</value>
        public string Owner { get; set; }

        /// <summary>
        /// InMemoryKey is skipped by System.Text.Json, so it never appears in the JSON this row is
        /// serialized to. Only the public properties Key, Name, Type, Caption and Owner are
        /// serialized. The prompt describes TranslatorRow with exactly those five properties, and
        /// output items are matched back by Key, so InMemoryKey can only be used on the local side.
        /// If the JsonIgnore attribute were removed, this internal property would still be left out
        /// by default, because System.Text.Json serializes only public members. The attribute
        /// states that intent explicitly. Any new public property added to this class would be sent
        /// to the service unless it is marked the same way, and the prompt text describing the row
        /// would then no longer match the JSON the service actually receives.
        /// </summary>
        [JsonIgnore]
        internal string InMemoryKey { get; set; }
        
    }
}
