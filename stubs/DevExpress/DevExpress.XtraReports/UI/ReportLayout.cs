// Stands in for the report layout serialization of DevExpress.XtraReports (the XML layout files, .repx), written from
// this project's callers. Loading reads the parts of the layout the project works with: the report's name, display name
// and data member, its parameters, calculated fields, bands and controls (with their expression and data bindings), the
// data sources of its component storage and its localization items. Saving writes the layout it was loaded from back,
// with the report's name, display name and localization items as they are now.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    internal sealed class ReportLayout
    {
        private const string RootName = "XtraReportsLayoutSerializer";

        private ReportLayout(XDocument document, byte[] raw)
        {
            Document = document;
            Raw = raw;
        }

        /// <summary>The layout as XML; null for a layout that is no XML.</summary>
        public XDocument Document { get; }

        /// <summary>The layout as it was read.</summary>
        public byte[] Raw { get; }

        public static void Load(XtraReport report, byte[] data)
        {
            report.Controls.Clear();
            report.Parameters.Clear();
            report.CalculatedFields.Clear();
            report.ComponentStorage.Clear();
            report.LocalizationItems.Clear();
            report.DataSource = null;
            XDocument document = null;
            if (data != null && data.Length > 0)
            {
                try
                {
                    using (var stream = new MemoryStream(data))
                    {
                        document = XDocument.Load(stream);
                    }
                }
                catch (XmlException)
                {
                    // A layout that is no XML is kept as it is; the report then has none of its parts.
                }
            }

            report.Layout = new ReportLayout(document, data ?? new byte[0]);
            if (document?.Root != null)
            {
                new Reader(report).Read(document.Root);
            }
        }

        /// <summary>
        /// In this stub, saving writes back the XML the report was loaded from, with only the name,
        /// display name and localization items updated; controls, bands, parameters, calculated
        /// fields and data sources changed in code after loading are not written. XtraReport's own
        /// layout saving serializes the report as it currently stands.
        /// </summary>
        public static void Save(XtraReport report, Stream stream)
        {
            var layout = report.Layout;
            if (layout != null && layout.Document == null && layout.Raw.Length > 0)
            {
                stream.Write(layout.Raw, 0, layout.Raw.Length);
                return;
            }

            var document = layout?.Document != null ? new XDocument(layout.Document) : new XDocument(new XElement(RootName));
            var root = document.Root;
            root.SetAttributeValue("Name", report.Name);
            root.SetAttributeValue("DisplayName", report.DisplayName);
            root.Element("LocalizationItems")?.Remove();
            if (report.LocalizationItems.Count > 0)
            {
                root.Add(new XElement("LocalizationItems", report.LocalizationItems.Select((item, i) => new XElement(
                    "Item" + (i + 1),
                    new XAttribute("Component", item.Component?.ToString() ?? "#Ref-0"),
                    new XAttribute("Property", item.Path ?? string.Empty),
                    new XAttribute("Culture", item.Culture ?? string.Empty),
                    new XAttribute("Value", item.Value ?? string.Empty)))));
            }

            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false }))
            {
                document.Save(writer);
            }
        }

        /// <summary>Reads the parts of a layout into a report; "#Ref-n" values name the part with Ref="n".</summary>
        private sealed class Reader
        {
            private readonly XtraReport report;
            private readonly Dictionary<string, object> parts = new Dictionary<string, object>();
            private readonly List<Action> links = new List<Action>();

            public Reader(XtraReport report)
            {
                this.report = report;
            }

            public void Read(XElement root)
            {
                Register(root, report);
                report.Name = (string)root.Attribute("Name");
                report.DisplayName = (string)root.Attribute("DisplayName");
                report.DataMember = (string)root.Attribute("DataMember");
                Link((string)root.Attribute("DataSource"), value => report.DataSource = value);

                foreach (var element in Items(root, "ComponentStorage"))
                {
                    var component = CreateComponent(element);
                    if (component != null)
                    {
                        report.ComponentStorage.Add(component);
                    }
                }

                foreach (var element in Items(root, "Parameters"))
                {
                    // The ValueInfo text is kept as a plain string here. An XtraReports parameter
                    // has a type, and its stored value is converted to that type when the layout
                    // is loaded.
                    var parameter = new Parameter { Name = (string)element.Attribute("Name"), Value = (string)element.Attribute("ValueInfo") };
                    Register(element, parameter);
                    report.Parameters.Add(parameter);
                }

                foreach (var element in Items(root, "CalculatedFields"))
                {
                    var field = new CalculatedField
                    {
                        Name = (string)element.Attribute("Name"),
                        Expression = (string)element.Attribute("Expression"),
                        DataMember = (string)element.Attribute("DataMember"),
                    };
                    Link((string)element.Attribute("DataSource"), value => field.DataSource = value);
                    Register(element, field);
                    report.CalculatedFields.Add(field);
                }

                ReadControls(root, "Bands", report);
                foreach (var link in links)
                {
                    link();
                }

                foreach (var element in Items(root, "LocalizationItems"))
                {
                    report.LocalizationItems.Add(new LocalizationItem(
                        (string)element.Attribute("Component"),
                        (string)element.Attribute("Culture"),
                        (string)element.Attribute("Property"),
                        (string)element.Attribute("Value")));
                }
            }

            private void ReadControls(XElement element, string containerName, XRControl parent)
            {
                foreach (var child in Items(element, containerName))
                {
                    var control = CreateControl((string)child.Attribute("ControlType"));
                    control.Name = (string)child.Attribute("Name");
                    Register(child, control);
                    if (control is DetailReportBand band)
                    {
                        band.DataMember = (string)child.Attribute("DataMember");
                        Link((string)child.Attribute("DataSource"), value => band.DataSource = value);
                    }

                    foreach (var binding in Items(child, "ExpressionBindings"))
                    {
                        control.ExpressionBindings.Add(new ExpressionBinding(
                            (string)binding.Attribute("EventName") ?? "BeforePrint",
                            (string)binding.Attribute("PropertyName"),
                            (string)binding.Attribute("Expression")));
                    }

                    foreach (var binding in Items(child, "DataBindings"))
                    {
                        var propertyName = (string)binding.Attribute("PropertyName");
                        var dataMember = (string)binding.Attribute("DataMember");
                        var dataSourceRef = (string)binding.Attribute("DataSource");
                        if (dataSourceRef == null)
                        {
                            control.DataBindings.Add(new XRBinding(propertyName, null, dataMember));
                        }
                        else
                        {
                            Link(dataSourceRef, value => control.DataBindings.Add(new XRBinding(propertyName, value, dataMember)));
                        }
                    }

                    parent.Controls.Add(control);
                    ReadControls(child, "Controls", control);
                    ReadControls(child, "Bands", control);
                }
            }

            /// <summary>
            /// Here only DetailReportBand, DetailBand and XRPageBreak keep their own class. Any
            /// other "...Band" type becomes a plain Band, and every other control (labels, tables,
            /// pictures and so on) becomes a bare XRControl. XtraReports instead recreates each
            /// control as the class its ControlType names, with that class's properties.
            /// </summary>
            private static XRControl CreateControl(string controlType)
            {
                var name = ShortTypeName(controlType);
                switch (name)
                {
                    case nameof(DetailReportBand): return new DetailReportBand();
                    case nameof(DetailBand): return new DetailBand();
                    case nameof(XRPageBreak): return new XRPageBreak();
                    default: return name != null && name.EndsWith("Band", StringComparison.Ordinal) ? new Band() : new XRControl();
                }
            }

            private IComponent CreateComponent(XElement element)
            {
                var typeName = ShortTypeName((string)element.Attribute("ObjectType") ?? (string)element.Attribute("ControlType"));
                IComponent component;
                switch (typeName)
                {
                    case nameof(CollectionDataSource):
                    case nameof(ViewDataSource):
                    {
                        DataSourceBase dataSource = typeName == nameof(ViewDataSource) ? new ViewDataSource() : (DataSourceBase)new CollectionDataSource();
                        dataSource.Name = (string)element.Attribute("Name");
                        dataSource.ObjectTypeName = (string)element.Attribute("ObjectTypeName");
                        dataSource.CriteriaString = (string)element.Attribute("CriteriaString") ?? (string)element.Attribute("Criteria");
                        dataSource.TopReturnedRecords = (int?)element.Attribute("TopReturnedRecords") ?? 0;
                        foreach (var sort in Items(element, "Sorting"))
                        {
                            var direction = string.Equals((string)sort.Attribute("Direction"), nameof(SortingDirection.Descending), StringComparison.Ordinal)
                                ? SortingDirection.Descending
                                : SortingDirection.Ascending;
                            dataSource.Sorting.Add(new SortProperty((string)sort.Attribute("PropertyName"), direction));
                        }

                        if (dataSource is ViewDataSource view)
                        {
                            foreach (var property in Items(element, "Properties"))
                            {
                                view.Properties.Add(new ViewProperty
                                {
                                    Name = (string)property.Attribute("Name"),
                                    Expression = (string)property.Attribute("Expression"),
                                });
                            }
                        }

                        component = dataSource;
                        break;
                    }

                    case nameof(XPObjectSource):
                    {
                        var source = new XPObjectSource { EntityTypeName = (string)element.Attribute("EntityTypeName") };
                        var filter = (string)element.Attribute("Filter");
                        if (!string.IsNullOrEmpty(filter))
                        {
                            source.Filter = CriteriaOperator.Parse(filter);
                        }

                        component = source;
                        break;
                    }

                    // Components of any other type in the component storage are dropped in this
                    // stub and never registered, so "#Ref-n" links to them stay unset. XtraReports
                    // loads every serialized component of the storage, whatever its type.
                    default:
                        return null;
                }

                Register(element, component);
                return component;
            }

            private static IEnumerable<XElement> Items(XElement element, string containerName) =>
                element.Element(containerName)?.Elements() ?? Enumerable.Empty<XElement>();

            /// <summary>"Namespace.TypeName, Assembly" gives "TypeName".</summary>
            private static string ShortTypeName(string typeName)
            {
                if (string.IsNullOrEmpty(typeName))
                {
                    return null;
                }

                var name = typeName.Split(',')[0].Trim();
                return name.Substring(name.LastIndexOf('.') + 1);
            }

            private void Register(XElement element, object part)
            {
                var reference = (string)element.Attribute("Ref");
                if (reference != null)
                {
                    parts["#Ref-" + reference] = part;
                }
            }

            /// <summary>Sets a reference once every part is read.</summary>
            private void Link(string reference, Action<object> set)
            {
                if (!string.IsNullOrEmpty(reference))
                {
                    links.Add(() =>
                    {
                        if (parts.TryGetValue(reference, out var value))
                        {
                            set(value);
                        }
                    });
                }
            }
        }
    }
}
