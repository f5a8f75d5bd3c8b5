/*
 * Bit flags that can be combined with OR; for example, ProcessingNodes | Metrics equals 3.
 */
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Json;

[Flags]
public enum ComponentType
{
    ProcessingNodes = 1 << 0,
    Metrics = 1 << 1,
    DataSources = 1 << 2,
    Resources = 1 << 3,
}
