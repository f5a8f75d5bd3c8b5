namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// The general settings of the platform plus the BOMES defaults that refer to its master data.
/// </summary>
public interface IGeneralConfiguration : VELTETOR.Enterprise.BusinessModelling.IGeneralConfiguration
{
    Country DefaultCountry { get; set; }

    Currency DefaultPartyCurrency { get; set; }

    Document DesktopUserManual { get; set; }

    OrganizationUnit OwningOrganizationUnit { get; set; }
}
