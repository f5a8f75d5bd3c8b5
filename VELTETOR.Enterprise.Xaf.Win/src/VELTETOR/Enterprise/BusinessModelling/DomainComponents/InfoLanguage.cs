/*
 * Holds a language name together with its text. HasValue is true only when Text contains
 * non-whitespace characters, so null, "" and "   " all give false.
 */
#nullable enable
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp.DC;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent]
    public class InfoLanguage {
        public string Name { get; }
        public bool HasValue { get => !string.IsNullOrWhiteSpace(Text); }

        [Browsable(false)]
        public string Text { get; set; }
        public InfoLanguage(string name) {
            Name = name;
        }
    }
}
