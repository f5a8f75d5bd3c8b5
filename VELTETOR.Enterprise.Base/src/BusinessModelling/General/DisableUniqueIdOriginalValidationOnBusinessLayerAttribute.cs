using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Umožňuje konfigurovat, zda má dojít k validaci unikátní hodnoty <code>IdOriginal</code> v rámci entity typu.
    /// </summary>
    [Obsolete("Tento atribut již nemá žádný efekt. Použijte namísto něj nastavení vlastností třídy AdvancedUnitOfWork")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DisableUniqueIdOriginalValidationOnBusinessLayerAttribute : Attribute
    {}
}
