/*
 * A persistent, code-identified node that exposes its output and input flows as XPO collections of
 * ProcessingFlowOutput and ProcessingFlowInput.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingNode : IXpoPersistentObject, IBomesCodeIdentifiedObject
{
    XPCollection<ProcessingFlowOutput> OutputFlows { get; }
    XPCollection<ProcessingFlowInput> InputFlows { get; }
}
