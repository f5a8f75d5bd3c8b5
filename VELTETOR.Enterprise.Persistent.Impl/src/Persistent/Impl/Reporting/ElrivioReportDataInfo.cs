/*
 * Report metadata that adds an identifying Guid, a criteria string and an in-place flag to the
 * container handle, display name and data type kept by ReportDataInfo.
 */
using System;
using DevExpress.ExpressApp.ReportsV2;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting;

public class ElrivioReportDataInfo(Guid guid, string? reportContainerHandle, string? displayName, Type? dataType, string? criteria, bool isInPlaceReport)
    : ReportDataInfo(reportContainerHandle, displayName, dataType)
{
    public string? Criteria { get; } = criteria;
    public bool IsInPLaceReport { get; } = isInPlaceReport;
    public Guid Guid { get; } = guid;
}
