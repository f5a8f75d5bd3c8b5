/*
 * Pull request with a settable processing flow and a read-only creation date.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public interface IPullRequest
{
    ProcessingFlow ProcessingFlow { get; set; }
    DateTime DateCreated { get; }
}
