/*
 * Event arguments that carry the ReportInfo of the report being imported.
 */
using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting;

public class ReportImportArgs : EventArgs
{
    //--------------------
    // Properties
    //--------------------
    public ReportInfo Info { get; }

    public ReportImportArgs(ReportInfo reportInfo)
    {
        this.Info = reportInfo;
    }
}
