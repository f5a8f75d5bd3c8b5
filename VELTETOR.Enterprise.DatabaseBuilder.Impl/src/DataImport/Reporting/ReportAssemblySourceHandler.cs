/*
 * Serves report layouts and a workbook importer from the resources of an assembly source.
 * LoadRepxMetadata builds an index of report names, lower-cased, mapped to the full .repx resource
 * names. LoadLayout later takes a ReportInfo from that index, opens its resource stream and loads
 * the layout into an XtraReport. GetImporter finds the workbook resource and wraps its stream in a
 * WorkbookImporter.
 */
using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting;

public class ReportAssemblySourceHandler : IReportSourceHandler
{
    private VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters.IDataImportAssemblySource Source { get; }
    private IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public ReportAssemblySourceHandler(IUnitOfWorkFactory uowFactory, VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters.IDataImportAssemblySource source)
    {
        this.UnitOfWorkFactory = uowFactory;
        this.Source = source;
    }

    public Dictionary<string, ReportInfo> LoadRepxMetadata()
    {
        var files = new Dictionary<string, ReportInfo>();

        // Get Repx-Files
        string fileExtensionFilter = ".repx"; // Define the file extension filter
        var resourceNames = Source.GetResourceNamesFromAssemblyDirectory(fileExtensionFilter);
        foreach (var x in resourceNames)
        {
            // The extension is stripped and only the text after the last dot is kept. For example,
            // 'App.Reports.Invoice.repx' becomes 'App.Reports.Invoice' and then 'Invoice'. With no
            // dot, LastIndexOf gives -1 and Substring(0) keeps the whole name.
            var reportName = x.Replace(fileExtensionFilter, string.Empty);
            var indexOf = reportName.LastIndexOf('.');
            reportName = reportName.Substring(indexOf + 1);

            // Keys are lower-cased. Resources whose last segments differ only in case land on one
            // key, and the last one enumerated wins.
            files[reportName.ToLowerInvariant()] = new ReportInfo()
            {
                ResourceName = x
            };
        }

        return files;
    }

    public WorkbookImporter GetImporter()
    {
        var workbookResourceName = Source.FindResourceNameByEndFromAssembly(true);
        // The stream is not disposed here. It is passed to the WorkbookImporter together with a
        // null output.
        var workbookStream = Source.GetResourceStream(workbookResourceName);
        return new WorkbookImporter(UnitOfWorkFactory, workbookStream, (IStandardOutput)null!);
    }

    public void LoadLayout(DevExpress.XtraReports.UI.XtraReport xtraReport, ReportInfo info, bool isXmlReportStorage)
    {
        // Resource-backed infos carry ResourceName, which LoadRepxMetadata sets. A blank name
        // aborts before any stream is opened.
        if (string.IsNullOrWhiteSpace(info.ResourceName))
        {
            throw new InvalidOperationException("Argument 'info.FilePath' is null!");
        }

        // The using declaration disposes the stream when the method returns, after the layout has
        // been read from it.
        using var filestream = Source.GetResourceStream(info.ResourceName);
        if (isXmlReportStorage)
        {
            xtraReport.LoadLayoutFromXml(filestream, false);
        }
        else
        {
            xtraReport.LoadLayout(filestream);
        }
    }
}
