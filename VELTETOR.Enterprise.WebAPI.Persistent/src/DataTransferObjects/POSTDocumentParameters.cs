using Microsoft.AspNetCore.Http;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.WebAPI.Persistent.DataTransferObjects;

/// <summary>
/// What one multipart document POST hands to its validation and commit steps: the form, its
/// first file, the open file stream and the unit of work the changes go into.
/// </summary>
public class POSTDocumentParameters
{
    public FormCollection Form { get; set; }
    public IFormFile File { get; set; }
    public Stream Stream { get; set; }
    public IElrivioUnitOfWork UnitOfWork { get; set; }
}
