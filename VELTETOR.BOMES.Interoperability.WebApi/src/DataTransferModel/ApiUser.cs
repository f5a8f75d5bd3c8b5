/*
 * Web API user that carries the original identifier in IdOriginal beside the inherited user
 * fields.
 */
using VELTETOR.Enterprise.WebAPI.Security.Model;

namespace VELTETOR.BOMES.Interoperability.WebApi.DataTransferModel;

public class ApiUser : WebApiUser
{
    public string IdOriginal { get; init; }

    public ApiUser(string username)
        : base(username)
    {
    }
}
