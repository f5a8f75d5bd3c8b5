namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// Name repeats INamedObject.Name, so one property can satisfy both.
    /// </summary>
    public interface IVatNumberHolder
    {
        /// <summary>
        /// Urcuje jmeno VAT holderu
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Vraci registered VAT number vat holdera
        /// </summary>
        string TaxpayerIdentificationNumber { get; }
    }
}
