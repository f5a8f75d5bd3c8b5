/*
 * Int-identified script object with a computation mode, a custom script string and a stored
 * function reference, all settable.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IScriptHolder : IInt32IdentifiedObject, IScriptObject
{
    ComputationMode ComputationMode { get; set; }
    string CustomScript { get; set; }
    StoredFunction StoredFunction { get; set; }
}
