/*
 * Backs a dialog that collects a recipient address, a subject and a body for a test email,
 * together with the SystemSetup to use. Each setter trims its value through TrimToEmptyString
 * before storing it. On save, all three fields are required. The class-level rule additionally
 * requires HasValidEmail whenever Recipient is not empty. The public name and size constants are
 * reused by the Size attributes and by SetPropertyValue.
 */
#nullable enable
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("ca5347d7-1699-45a2-95cc-e512cadfd0c4")]
    [RuleCriteria("SendTestEmailDialog_Invalid_Email", DefaultContexts.Save, "HasValidEmail = True",
        CustomMessageTemplate = "Zadaná emailová adresa není platná.",
        Name = "Zadaná emailová adresa není platná.",
        UsedProperties = "Recipient", SkipNullOrEmptyValues = true)]
    [RemoveXafView(RemoveViewType.DetailView)]
    public class SendTestEmailDialog : BaseNonPersistentClass {
        /// <summary>
        /// Must match the property name, because SetPropertyValue raises change notifications under
        /// this name and the class rule lists "Recipient" as a literal string.
        /// </summary>
        public const string RecipientPropertyName = "Recipient";
        public const int RecipientPropertySize = 255;
        private string recipient = default!;

        public const string SubjectPropertyName = "Subject";
        public const int SubjectPropertySize = 255;
        private string subject = default!;

        public const string BodyPropertyName = "Body";
        /// <summary>
        /// -1 equals XPO's SizeAttribute.Unlimited, so the body length is not capped, unlike the
        /// recipient and subject, which are capped at 255.
        /// </summary>
        public const int BodyPropertySize = -1;
        private string body = default!;

        [RuleRequiredField("SendTestEmailDialog_Recipient_Required", DefaultContexts.Save, "Příjemce je nutné zadat.",
            Name = "Příjemce je nutné zadat", CustomMessageTemplate = "Příjemce je nutné zadat.")]
        [Size(SendTestEmailDialog.RecipientPropertySize)]
        public string Recipient {
            get => recipient;
            set => SetPropertyValue(RecipientPropertyName, ref recipient, value.TrimToEmptyString());
        }

        [RuleRequiredField("SendTestEmailDialog_Subject_Required", DefaultContexts.Save, "Předmět je nutné zadat.",
            Name = "Předmět je nutné zadat", CustomMessageTemplate = "Předmět je nutné zadat.")]
        [Size(SendTestEmailDialog.SubjectPropertySize)]
        public string Subject {
            get => subject;
            set => SetPropertyValue(SubjectPropertyName, ref subject, value.TrimToEmptyString());
        }

        [RuleRequiredField("SendTestEmailDialog_Body_Required", DefaultContexts.Save, "Obsah emailu je nutné zadat.",
            Name = "Obsah je nutné zadat", CustomMessageTemplate = "Obsah je nutné zadat.")]
        [Size(SendTestEmailDialog.BodyPropertySize)]
        public string Body {
            get => body;
            set => SetPropertyValue(BodyPropertyName, ref body, value.TrimToEmptyString());
        }

        [Browsable(false)]
        public bool HasValidEmail { get => Recipient.IsValidEmail(); }

        [Browsable(false)]
        public SystemSetup? Configuration { get; set; }
        /// <summary>
        /// The constructor sets nothing itself, so all three text fields hold whatever their
        /// backing fields start with until the dialog assigns them.
        /// </summary>
        public SendTestEmailDialog(Session alternativeSession) : base(alternativeSession) {
        }
    }
}
