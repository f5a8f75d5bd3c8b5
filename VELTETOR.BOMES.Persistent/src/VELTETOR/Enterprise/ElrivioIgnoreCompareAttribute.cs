using System;

namespace VELTETOR.Enterprise {
    /// <summary>
    /// Leaves a field out when objects are compared; given a <see cref="CheckCopyToMode"/>, also
    /// when they are copied. A field may carry both forms.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ElrivioIgnoreCompareAttribute : Attribute {
        public ElrivioIgnoreCompareAttribute() {
        }

        public ElrivioIgnoreCompareAttribute(CheckCopyToMode mode) {
            Mode = mode;
        }

        /// <summary>
        /// Null when the field is left out of comparing only.
        /// </summary>
        public CheckCopyToMode? Mode { get; }
    }
}
