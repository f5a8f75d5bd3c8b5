/*
 * Push request: a data packet plus its flow and a settable creation date.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public interface IPushRequest : IDataPacket
{
    ProcessingFlow ProcessingFlow { get; }
    DateTime DateCreated { get; set; }
}
