using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

/// <summary>
/// Read-only view of the parameters a data source needs to answer a pull.
/// </summary>
public interface IDataPullRequest
{
    int                   PacketMaxSize { get; }
    AggregationLevel      AggregationLevel { get; }
#if !NETFRAMEWORK
    /// <summary>
    /// Any level other than Undefined means the caller wants aggregated values.
    /// </summary>
    bool                  IsAggregated => AggregationLevel != AggregationLevel.Undefined;
#endif
    DataLoadingMethod     DataLoadingMethod { get; }
    DateTime?             DateFrom { get; }
    DateTime              DateTo { get; }
    TimeSpan?             FloatingWindow { get; }
    bool                  ForcePrecedingValue { get; }
    PrecedingValueMode    PrecedingValueMode { get; }
    bool                  IsLastProcessingCompleted { get; }
}

#if NETFRAMEWORK
// .NET Framework has no default interface members: IsAggregated is an extension property there.
public static class IDataPullRequestExtension
{
    extension(IDataPullRequest request)
    {
        public bool IsAggregated => request.AggregationLevel != AggregationLevel.Undefined;
    }
}
#endif
