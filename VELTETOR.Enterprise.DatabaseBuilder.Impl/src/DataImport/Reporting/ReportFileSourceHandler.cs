/*
 * Serves report layouts and a workbook importer from a directory on disk named by
 * Source.DataSource. LoadRepxMetadata scans that directory and all its subfolders for .repx files
 * and maps each lower-cased file name to the file's path. LoadLayout checks the path held in such
 * a ReportInfo and loads it into an XtraReport, either as XML or in the default format.
 * GetImporter hands the directory path itself to WorkbookImporter instead of a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting;

public class ReportFileSourceHandler : IReportSourceHandler
{
    private VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters.IDataImportFileSource Source { get; }
    private IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public ReportFileSourceHandler(IUnitOfWorkFactory unitOfWorkFactory, VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters.IDataImportFileSource source)
    {
        this.Source = source;
        this.UnitOfWorkFactory = unitOfWorkFactory;
    }

    public Dictionary<string, ReportInfo> LoadRepxMetadata()
    {
        // A missing directory throws instead of returning an empty index.
        if (!Directory.Exists(Source.DataSource))
            throw new InvalidOperationException("Directory '" + Source.DataSource + "' was not found!");

        var files = new Dictionary<string, ReportInfo>();
        // AllDirectories includes subfolders. Same-named files in different folders therefore
        // share one key, and the path returned last wins.
        var fileNames = Directory.GetFiles(Source.DataSource, "*.repx", SearchOption.AllDirectories);
        foreach (var x in fileNames)
        {
            // For example, 'Sub/Invoice.repx' gives 'Invoice', which is stored under the key
            // 'invoice'.
            var fileName = new FileInfo(x).Name.Replace(".repx", string.Empty);
            var reportInfo = new ReportInfo()
            {
                FilePath = x
            };
            files[fileName.ToLowerInvariant()] = reportInfo;
        }
        return files;
    }

    public WorkbookImporter GetImporter()
    {
        return new WorkbookImporter(UnitOfWorkFactory, Source.DataSource, (IStandardOutput)null!);
    }

    public void LoadLayout(DevExpress.XtraReports.UI.XtraReport xtraReport, ReportInfo info, bool isXmlReportStorage)
    {
        // Both checks run before the layout call. A blank or missing path therefore raises
        // InvalidOperationException, with the path in the message for a missing file.
        if (string.IsNullOrWhiteSpace(info.FilePath))
        {
            throw new InvalidOperationException("Argument 'info.FilePath' is null!");
        }
        if (!File.Exists(info.FilePath))
        {
            throw new InvalidOperationException("File '" + info.FilePath + "' was not found!");
        }

        if (isXmlReportStorage)
        {
            xtraReport.LoadLayoutFromXml(info.FilePath);
        }
        else
        {
            xtraReport.LoadLayout(info.FilePath);
        }
    }
}
