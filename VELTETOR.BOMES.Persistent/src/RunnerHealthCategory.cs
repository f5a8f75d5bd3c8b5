/*
 * Byte-backed categories of runner health measurements, each tagged with a DevExpress image name.
 * BomesDatabaseSize is 0; the others run from 101 to 115. Names from WorkingSet64 to BasePriority
 * repeat System.Diagnostics.Process property names, while ProcessId and ProcessSessionId stand
 * beside that class's Id and SessionId.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RunnerHealthCategory : byte
{
    [ImageName("Enum_RunnerHealthCategory_BomesDatabaseSize")]
    BomesDatabaseSize = 0,

    /// <summary>
    /// Values 1 to 100 are unused, and the byte backing type caps values at 255, so any new
    /// category must stay within that limit.
    /// </summary>
    [ImageName("Enum_RunnerHealthCategory_WorkingSet64")]
    WorkingSet64 = 101,
    [ImageName("Enum_RunnerHealthCategory_UserProcessorTime")]
    UserProcessorTime = 102,
    [ImageName("Enum_RunnerHealthCategory_TotalProcessorTime")]
    TotalProcessorTime = 103,
    [ImageName("Enum_RunnerHealthCategory_PrivateMemorySize64")]
    PrivateMemorySize64 = 104,
    [ImageName("Enum_RunnerHealthCategory_VirtualMemorySize64")]
    VirtualMemorySize64 = 105,
    [ImageName("Enum_RunnerHealthCategory_PagedMemorySize64")]
    PagedMemorySize64 = 106,
    [ImageName("Enum_RunnerHealthCategory_PagedSystemMemorySize64")]
    PagedSystemMemorySize64 = 107,
    [ImageName("Enum_RunnerHealthCategory_NonpagedSystemMemorySize64")]
    NonpagedSystemMemorySize64 = 108,
    [ImageName("Enum_RunnerHealthCategory_PeakVirtualMemorySize64")]
    PeakVirtualMemorySize64 = 109,
    [ImageName("Enum_RunnerHealthCategory_PeakPagedMemorySize64")]
    PeakPagedMemorySize64 = 110,
    [ImageName("Enum_RunnerHealthCategory_PeakWorkingSet64")]
    PeakWorkingSet64 = 111,
    [ImageName("Enum_RunnerHealthCategory_HandleCount")]
    HandleCount = 112,
    [ImageName("Enum_RunnerHealthCategory_BasePriority")]
    BasePriority = 113,
    [ImageName("Enum_RunnerHealthCategory_ProcessId")]
    ProcessId = 114,
    [ImageName("Enum_RunnerHealthCategory_ProcessSessionId")]
    ProcessSessionId = 115,
}
