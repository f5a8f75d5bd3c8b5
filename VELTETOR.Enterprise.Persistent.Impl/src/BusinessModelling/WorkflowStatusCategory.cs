/*
 * Broad category of a workflow status: to do, in progress or done, stored as a byte from 0 to 2.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum WorkflowStatusCategory : byte
    {
        [ImageName("Enum_WorkflowStatusCategory_Todo")]
        Todo = 0,
        [ImageName("Enum_WorkflowStatusCategory_InProgress")]
        InProgress = 1,
        [ImageName("Enum_WorkflowStatusCategory_Done")]
        Done = 2,
    }
}
