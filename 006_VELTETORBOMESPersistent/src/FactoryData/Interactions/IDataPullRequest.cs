using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

/// <summary>
/// Read-only view of the parameters a data source needs to answer a pull.
/// </summary>
public interface IDataPullRequest
{
    int                   PacketMaxSize { get; }
    AggregationLevel      AggregationLevel { get; }
    /// <summary>
    /// Any level other than Undefined means the caller wants aggregated values.
    /// </summary>
    bool                  IsAggregated => AggregationLevel != AggregationLevel.Undefined;
    DataLoadingMethod     DataLoadingMethod { get; }
    DateTime?             DateFrom { get; }
    DateTime              DateTo { get; }
    TimeSpan?             FloatingWindow { get; }
    bool                  ForcePrecedingValue { get; }
    PrecedingValueMode    PrecedingValueMode { get; }
    bool                  IsLastProcessingCompleted { get; }
}
