using System;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class LocalizableDataAttribute : Attribute
    {
        /// <summary>
        /// Indikuje, zda je dana data entita, vlastnost nebo metoda lokalizovana
        /// </summary>
        public bool IsLocalizable { get; set; }

        /// <summary>
        /// A bare [LocalizableData] means localizable; use the bool overload to mark data as
        /// explicitly not localizable.
        /// </summary>
        public LocalizableDataAttribute() : this(true)
        { }

        public LocalizableDataAttribute(bool isLocalizable)
        {
            IsLocalizable = isLocalizable;
        }
    }
}
