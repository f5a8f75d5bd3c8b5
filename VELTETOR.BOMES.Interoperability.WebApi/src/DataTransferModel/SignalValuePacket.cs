/*
 * Request body holding a collection of signal value records; the collection stays null unless set.
 */
using System.Collections.Generic;

namespace VELTETOR.BOMES.Interoperability.WebApi.DataTransferModel;
public class SignalValuePacket
{
    public ICollection<SignalValueRecord> SignalValueRecords { get; set; }
}
