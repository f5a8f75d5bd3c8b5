/*
 * Exception that can carry XPO class and member metadata, alongside the usual message and
 * inner-exception constructors.
 */
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Validation.PersistentAliases {
    [Serializable]
    public class PersistentAliasValidationException : Exception {
        public XPClassInfo ValidatedType    { get; set; }
        /// <summary>
        /// No constructor sets ValidatedType or ValidatedMembers, so both stay null unless the code
        /// throwing it assigns them.
        /// </summary>
        public IEnumerable<XPMemberInfo> ValidatedMembers { get; set; }
        public PersistentAliasValidationException() {
        }
        public PersistentAliasValidationException(string message) : base(message) {
        }
        public PersistentAliasValidationException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
