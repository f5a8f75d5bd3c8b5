// Stands in for DevExpress.XtraReports.Extensions.ReportStorageExtension, written from this project's callers: the
// storage that the report designer opens reports from and saves them to by URL, one registered for the whole process.
using System;
using System.ComponentModel;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Extensions
{
    public abstract class ReportStorageExtension
    {
        /// <summary>The storage registered for the process, or null.</summary>
        public static ReportStorageExtension Instance { get; private set; }

        public static void RegisterExtensionGlobal(ReportStorageExtension extension) => Instance = extension;

        public virtual bool CanSetData(string url) => false;

        public virtual bool GetStandardUrlsSupported(ITypeDescriptorContext context) => false;

        public virtual string[] GetStandardUrls(ITypeDescriptorContext context) => Array.Empty<string>();

        public virtual bool IsValidUrl(string url) => false;

        public virtual string GetNewUrl() => null;

        public virtual void SetData(XtraReport report, string url) => throw new NotSupportedException("This storage cannot save reports.");

        public virtual byte[] GetData(string url) => null;
    }
}
