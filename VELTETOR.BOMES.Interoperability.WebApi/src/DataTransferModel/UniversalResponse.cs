/*
 * Simple response body whose Message is "successful" unless set otherwise.
 */
using DevExpress.Xpo;

namespace VELTETOR.BOMES.Interoperability.WebApi.DataTransferModel;

public class UniversalResponse
{
    public string Message { get; set; } = "successful";
}
