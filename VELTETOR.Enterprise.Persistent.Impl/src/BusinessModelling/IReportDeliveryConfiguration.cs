/*
 * Report delivery defaults: the delivery group, the report used as the mail body template, and the
 * preferred mail body format.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IReportDeliveryConfiguration : IXpoPersistentObject
{
    ReportDeliveryGroup DefaultGroup { get; set; }

    BaseReport DefaultMailBodyTemplate { get; set; }

    MailBodyFormat DefaultPreferedMailBodyFormat { get; set; }
}
