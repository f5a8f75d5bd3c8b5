// Stands in for DevExpress.XtraReports.UI (XtraReport, its bands and controls, bindings, calculated fields and
// localization items), written from this project's callers. The stand-in renders nothing: a report keeps its data
// source, parameters, controls, services and the layout it was loaded from (see ReportLayout); exporting writes the
// report's rows as a table in the asked format (see ReportExporter).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.Scripting;

namespace DevExpress.XtraReports.UI
{
    /// <summary>An expression that gives a property of a control its value.</summary>
    public class ExpressionBinding
    {
        public ExpressionBinding()
        {
        }

        public ExpressionBinding(string eventName, string propertyName, string expression)
        {
            EventName = eventName;
            PropertyName = propertyName;
            Expression = expression;
        }

        public string EventName { get; set; }

        public string PropertyName { get; set; }

        public string Expression { get; set; }
    }

    public class ExpressionBindingCollection : Collection<ExpressionBinding>
    {
    }

    /// <summary>A (legacy) binding of a control property to a data member.</summary>
    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            PropertyName = propertyName;
            DataSource = dataSource;
            DataMember = dataMember;
        }

        public string PropertyName { get; }

        public object DataSource { get; }

        public string DataMember { get; }

        internal XRControl Control { get; set; }

        /// <summary>Whether the data member names a member of the binding's data source (else of its control's).</summary>
        internal bool IsValidDataSource(XRDataContextBase dataContext)
        {
            var dataSource = DataSource ?? Control?.GetEffectiveDataSourceCore();
            return dataContext.IsDataMemberValid(dataSource, DataMember);
        }
    }

    public class XRBindingCollection : Collection<XRBinding>
    {
        private readonly XRControl owner;

        public XRBindingCollection(XRControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, XRBinding item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.Control = owner;
            }
        }
    }

    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl owner;

        public XRControlCollection(XRControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, XRControl item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.Parent = owner;
            }
        }
    }

    /// <summary>A control of a report; controls hold controls.</summary>
    public class XRControl : Component
    {
        public XRControl()
        {
            Controls = new XRControlCollection(this);
            DataBindings = new XRBindingCollection(this);
        }

        public string Name { get; set; }

        /// <summary>Free data of the control; an empty string until set.</summary>
        public object Tag { get; set; } = string.Empty;

        public XRControl Parent { get; internal set; }

        /// <summary>The report the control is in (the report itself for a report).</summary>
        public XtraReport Report
        {
            get
            {
                for (var control = this; control != null; control = control.Parent)
                {
                    if (control is XtraReport report)
                    {
                        return report;
                    }
                }

                return null;
            }
        }

        public XRControlCollection Controls { get; }

        public ExpressionBindingCollection ExpressionBindings { get; } = new ExpressionBindingCollection();

        public XRBindingCollection DataBindings { get; }

        /// <summary>The controls of type <typeparamref name="T"/> among this control's controls, at any depth.</summary>
        public IEnumerable<T> AllControls<T>() where T : XRControl
        {
            foreach (var control in Controls)
            {
                if (control is T typed)
                {
                    yield return typed;
                }

                foreach (var nested in control.AllControls<T>())
                {
                    yield return nested;
                }
            }
        }

        /// <summary>The data source of the nearest data container among the control and its parents.</summary>
        internal object GetEffectiveDataSourceCore()
        {
            for (var control = this; control != null; control = control.Parent)
            {
                if (control is IDataContainerBase container && container.DataSource != null)
                {
                    return container.DataSource;
                }
            }

            return null;
        }

        /// <summary>The data member of the nearest data container that has a data source.</summary>
        internal string GetEffectiveDataMemberCore()
        {
            for (var control = this; control != null; control = control.Parent)
            {
                if (control is IDataContainerBase container && container.DataSource != null)
                {
                    return container.DataMember;
                }
            }

            return null;
        }
    }

    public class Band : XRControl
    {
    }

    public class DetailBand : Band
    {
    }

    /// <summary>A band that repeats its detail for the rows of its own data source or data member.</summary>
    public class DetailReportBand : Band, IDataContainer, IEffectiveDataContainer
    {
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public object GetEffectiveDataSource() => GetEffectiveDataSourceCore();

        public string GetEffectiveDataMember() => GetEffectiveDataMemberCore();
    }

    public class XRPageBreak : XRControl
    {
    }

    /// <summary>A field whose value an expression computes over the rows of its data source.</summary>
    public class CalculatedField : Component, IDataContainerBase
    {
        public string Name { get; set; }

        public string Expression { get; set; }

        public object DataSource { get; set; }

        public string DataMember { get; set; }
    }

    public class CalculatedFieldCollection : Collection<CalculatedField>
    {
    }

    /// <summary>A localized value of a property of a report component.</summary>
    public class LocalizationItem
    {
        public LocalizationItem(object component, string culture, string path, string value)
        {
            Component = component;
            Culture = culture;
            Path = path;
            Value = value;
        }

        public object Component { get; }

        public string Culture { get; }

        public string Path { get; }

        public string Value { get; set; }
    }

    public class LocalizationItemCollection : Collection<LocalizationItem>
    {
    }

    /// <summary>A report: data source, parameters, controls and the services it asks for (a report provider, for one).</summary>
    public class XtraReport : Band, IServiceContainer, IDataContainer, IEffectiveDataContainer
    {
        private readonly ServiceContainer services = new ServiceContainer();

        public string DisplayName { get; set; }

        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        public CalculatedFieldCollection CalculatedFields { get; } = new CalculatedFieldCollection();

        /// <summary>The components of the report that are no controls (its data sources).</summary>
        public List<IComponent> ComponentStorage { get; } = new List<IComponent>();

        public LocalizationItemCollection LocalizationItems { get; } = new LocalizationItemCollection();

        public ExportOptions ExportOptions { get; } = new ExportOptions();

        /// <summary>The layout the report was loaded from; the report's own parts are written over it on save.</summary>
        internal ReportLayout Layout { get; set; }

        public object GetEffectiveDataSource() => DataSource;

        public string GetEffectiveDataMember() => DataMember;

        /// <summary>Keeps the layout the report was loaded from (the bytes of a layout file).</summary>
        internal void LoadLayoutData(byte[] layoutData) => ReportLayout.Load(this, layoutData);

        /// <summary>The report's layout (empty for a report neither loaded nor changed).</summary>
        internal byte[] GetLayoutData()
        {
            using (var stream = new MemoryStream())
            {
                SaveLayoutToXml(stream);
                return stream.ToArray();
            }
        }

        public void LoadLayout(Stream stream) => LoadLayoutData(ReadAll(stream));

        public void LoadLayout(string fileName) => LoadLayoutData(File.ReadAllBytes(fileName));

        public void LoadLayoutFromXml(Stream stream, bool throwOnInvalidLayout) => LoadLayoutData(ReadAll(stream));

        public void LoadLayoutFromXml(string fileName) => LoadLayoutData(File.ReadAllBytes(fileName));

        public void SaveLayoutToXml(Stream stream) => ReportLayout.Save(this, stream);

        public void SaveLayoutToXml(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                SaveLayoutToXml(stream);
            }
        }

        /// <summary>Writes the layout file; the stand-in keeps one layout format, so it is the one SaveLayoutToXml writes.</summary>
        public void SaveLayout(string fileName) => SaveLayoutToXml(fileName);

        /// <summary>The errors of the report's scripts; the stand-in runs no scripts, so it finds none.</summary>
        public ScriptErrorCollection ValidateScripts() => new ScriptErrorCollection();

        /// <summary>Reads the rows of the report's data sources.</summary>
        public void FillDataSource()
        {
            foreach (var dataSource in new[] { DataSource }.Concat(ComponentStorage).OfType<DataSourceBase>().Distinct())
            {
                dataSource.Refresh();
                _ = dataSource.Count;
            }
        }

        public void ExportToPdf(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Pdf);

        /// <summary>Prints the report without preview on the named printer (the default printer when empty).</summary>
        public void Print(string printerName = null) => ReportPrinter.Print(this, printerName);

        public void ExportToHtml(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Html);

        public void ExportToHtml(Stream stream, HtmlExportOptions options) => ReportExporter.Export(this, stream, ReportExportFormat.Html);

        public void ExportToMht(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Mht);

        public void ExportToRtf(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Rtf);

        public void ExportToDocx(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Docx);

        public void ExportToText(Stream stream) => ExportToText(stream, ExportOptions.Text);

        public void ExportToText(Stream stream, TextExportOptions options) => ReportExporter.Export(this, stream, ReportExportFormat.Text, options?.Separator);

        public void ExportToXls(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Xls);

        public void ExportToXlsx(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Xlsx);

        public void ExportToCsv(Stream stream) => ReportExporter.Export(this, stream, ReportExportFormat.Csv, ExportOptions.Csv.Separator);

        public void AddService(Type serviceType, object serviceInstance) => services.AddService(serviceType, serviceInstance);

        public void AddService(Type serviceType, object serviceInstance, bool promote) => services.AddService(serviceType, serviceInstance, promote);

        public void AddService(Type serviceType, ServiceCreatorCallback callback) => services.AddService(serviceType, callback);

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote) => services.AddService(serviceType, callback, promote);

        public void RemoveService(Type serviceType) => services.RemoveService(serviceType);

        public void RemoveService(Type serviceType, bool promote) => services.RemoveService(serviceType, promote);

        public new object GetService(Type serviceType) => services.GetService(serviceType) ?? base.GetService(serviceType);

        object IServiceProvider.GetService(Type serviceType) => GetService(serviceType);

        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                services.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraReports.Scripting
{
    /// <summary>An error (or warning) a report script gives.</summary>
    public class ScriptError
    {
        public ScriptError(string fileName, string errorText, bool isWarning)
        {
            FileName = fileName;
            ErrorText = errorText;
            IsWarning = isWarning;
        }

        public string FileName { get; }

        public string ErrorText { get; }

        public bool IsWarning { get; }
    }

    public class ScriptErrorCollection : Collection<ScriptError>
    {
    }
}
