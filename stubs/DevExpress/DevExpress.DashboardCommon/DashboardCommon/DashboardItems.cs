// Stands in for DevExpress.DashboardCommon (a dashboard's items, their dimensions and measures, the custom item
// metadata with its binding attributes, the flat and multi-dimensional data an item shows), written from this
// project's callers (027/036 dashboard items, the Gantt and TimeLine custom items, DashboardExtension). Nothing is
// drawn: items hold their bindings and the data a viewer hands them; a dashboard is read from its stored XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.DashboardCommon
{
    public partial class Dashboard
    {
        /// <summary>The dashboard's items, found by their component name.</summary>
        public DashboardItemCollection Items { get; } = new DashboardItemCollection();

        /// <summary>Raised when data sources are added to or removed from <see cref="DataSources"/> through <see cref="OnDataSourceCollectionChanged"/>.</summary>
        public event EventHandler<DevExpress.DataAccess.NotifyingCollectionChangedEventArgs<IDashboardDataSource>> DataSourceCollectionChanged;

        public void OnDataSourceCollectionChanged(DevExpress.DataAccess.NotifyingCollectionChangedEventArgs<IDashboardDataSource> e) => DataSourceCollectionChanged?.Invoke(this, e);

        /// <summary>The metadata types of the custom items the designer offers.</summary>
        public static CustomItemMetadataTypeCollection CustomItemMetadataTypes { get; } = new CustomItemMetadataTypeCollection();

        /// <summary>Reads a stored dashboard: its object data sources (Name, DataSource: the bound type's assembly-qualified
        /// name) and its custom items (ComponentName, Name, DataSource: a data source's name, CustomItemType: the name of a
        /// registered metadata type; each element under CustomMetadata binds the metadata property of its name to the
        /// DataMember it names).</summary>
        public void LoadFromXDocument(XDocument document)
        {
            foreach (var source in document.Root.Elements("DataSources").Elements("ObjectDataSource"))
                DataSources.Add(new DashboardObjectDataSource { Name = (string)source.Attribute("Name"), DataSource = Type.GetType((string)source.Attribute("DataSource")) });
            foreach (var element in document.Root.Elements("Items").Elements("CustomItem"))
            {
                var metadataType = CustomItemMetadataTypes.FirstOrDefault(t => t.Name == (string)element.Attribute("CustomItemType"));
                if (metadataType == null)
                    continue;
                var item = (DataDashboardItem)Activator.CreateInstance(typeof(CustomDashboardItem<>).MakeGenericType(metadataType));
                item.ComponentName = (string)element.Attribute("ComponentName");
                item.Name = (string)element.Attribute("Name");
                item.DataSource = DataSources.OfType<IDashboardDataSource>().FirstOrDefault(d => d.Name == (string)element.Attribute("DataSource"));
                var metadata = item.GetType().GetProperty("Metadata").GetValue(item);
                foreach (var binding in element.Elements("CustomMetadata").Elements())
                {
                    var property = metadataType.GetProperty(binding.Name.LocalName);
                    property?.SetValue(metadata, Activator.CreateInstance(property.PropertyType, (string)binding.Attribute("DataMember")));
                }
                Items.Add(item);
            }
        }
    }

    public class CustomItemMetadataTypeCollection : IEnumerable<Type>
    {
        private readonly List<Type> types = new List<Type>();

        public void Register<T>() where T : CustomItemMetadata
        {
            if (!types.Contains(typeof(T))) types.Add(typeof(T));
        }

        public IEnumerator<Type> GetEnumerator() => types.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DashboardItemCollection : List<DashboardItem>
    {
        /// <summary>The item with the given component name, or null.</summary>
        public DashboardItem this[string componentName] => this.FirstOrDefault(item => item.ComponentName == componentName);
    }

    /// <summary>Named values a dashboard item keeps with it (e.g. the gauge colour options as JSON).</summary>
    public class CustomProperties
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetValue(string name) => values.TryGetValue(name, out var value) ? value : null;

        public void SetValue(string name, string value)
        {
            if (value == null) values.Remove(name); else values[name] = value;
        }
    }

    public abstract class DashboardItem
    {
        public string ComponentName { get; set; }
        public string Name { get; set; }
        public CustomProperties CustomProperties { get; } = new CustomProperties();
    }

    public abstract class DataDashboardItem : DashboardItem
    {
        public IDashboardDataSource DataSource { get; set; }
        public string DataMember { get; set; }
        public List<Measure> Measures { get; } = new List<Measure>();
        public List<Dimension> Dimensions { get; } = new List<Dimension>();

        public virtual IList<Measure> GetMeasures() => Measures;

        /// <summary>The data items the item is bound to.</summary>
        internal virtual IEnumerable<DataItem> DataItems => Dimensions.Concat<DataItem>(Measures);
    }

    public class GaugeDashboardItem : DataDashboardItem
    {
    }

    /// <summary>A dashboard item whose bindings are the data item properties of its metadata.</summary>
    public class CustomDashboardItem<TMetadata> : DataDashboardItem where TMetadata : CustomItemMetadata, new()
    {
        public TMetadata Metadata { get; set; } = new TMetadata();

        public override IList<Measure> GetMeasures() => Measures.Concat(Metadata?.GetDataItems().OfType<Measure>() ?? Enumerable.Empty<Measure>()).ToList();

        internal override IEnumerable<DataItem> DataItems => base.DataItems.Concat(Metadata?.GetDataItems() ?? Enumerable.Empty<DataItem>());
    }

    /// <summary>The bindable properties of a custom item, kept by name (the calling property's, unless given).</summary>
    public abstract class CustomItemMetadata
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        protected T GetPropertyValue<T>([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => values.TryGetValue(propertyName, out var value) && value is T typed ? typed : default;

        protected void SetPropertyValue<T>(T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => values[propertyName] = value;

        internal IEnumerable<DataItem> GetDataItems() => values.Values.OfType<DataItem>();
    }

    public abstract class DataItem
    {
        protected DataItem() { }
        protected DataItem(string dataMember) { DataMember = dataMember; }

        public string DataMember { get; set; }
        public string Name { get; set; }

        /// <summary>The key under which a flat data source holds this item's values.</summary>
        public string UniqueId { get; set; } = Guid.NewGuid().ToString("N");
    }

    public class Dimension : DataItem
    {
        public Dimension() { }
        public Dimension(string dataMember) : base(dataMember) { }
        public DimensionSortOrder SortOrder { get; set; } = DimensionSortOrder.Ascending;
        public DateTimeGroupInterval DateTimeGroupInterval { get; set; } = DateTimeGroupInterval.Year;
    }

    public class Measure : DataItem
    {
        public Measure() { }
        public Measure(string dataMember) : base(dataMember) { }
    }

    public enum DimensionSortOrder { None, Ascending, Descending }

    public enum DateTimeGroupInterval { None, Year, Quarter, Month, Day, Hour, Minute, Second, DayOfYear, DayOfWeek, WeekOfYear, WeekOfMonth, MonthYear, QuarterYear, DayMonthYear, DateHour, DateHourMinute, DateHourMinuteSecond, Date }

    [Flags]
    public enum DataSourceFieldType { Unknown = 0, String = 1, Numeric = 2, DateTime = 4, Bool = 8, Guid = 16, Custom = 32 }

    /// <summary>Which field types a data item property of custom item metadata accepts.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SupportedDataTypesAttribute : Attribute
    {
        public SupportedDataTypesAttribute(DataSourceFieldType types) { Types = types; }
        public DataSourceFieldType Types { get; }
    }

    /// <summary>The text an unbound data item property shows.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EmptyDataItemPlaceholderAttribute : Attribute
    {
        public EmptyDataItemPlaceholderAttribute(string placeholder) { Placeholder = placeholder; }
        public string Placeholder { get; }
    }

    /// <summary>The group interval a date dimension bound to the property starts with.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DefaultGroupIntervalAttribute : Attribute
    {
        public DefaultGroupIntervalAttribute(DateTimeGroupInterval interval) { Interval = interval; }
        public DateTimeGroupInterval Interval { get; }
    }

    public class CalculatedField
    {
        public string Name { get; set; }
        public string Expression { get; set; }
        public string DataMember { get; set; }
    }

    public class CalculatedFieldCollection : List<CalculatedField> { }

    public interface IDashboardDataSource
    {
        string Name { get; set; }
        CalculatedFieldCollection CalculatedFields { get; }
    }

    /// <summary>An object data source of a dashboard: <see cref="DevExpress.DataAccess.ObjectBinding.ObjectDataSource.DataSource"/> is the bound type or object.</summary>
    public class DashboardObjectDataSource : DevExpress.DataAccess.ObjectBinding.ObjectDataSource, IDashboardDataSource
    {
        public CalculatedFieldCollection CalculatedFields { get; } = new CalculatedFieldCollection();
    }

    public class DashboardFlatDataSourceRow
    {
        internal DashboardFlatDataSourceRow(IDictionary<string, object> values) { Values = values; }
        internal IDictionary<string, object> Values { get; }
    }

    /// <summary>The rows of a custom item's data, each value found by the <see cref="DataItem.UniqueId"/> of its binding.</summary>
    public class DashboardFlatDataSource : IEnumerable<DashboardFlatDataSourceRow>
    {
        private readonly List<DashboardFlatDataSourceRow> rows = new List<DashboardFlatDataSourceRow>();

        public void AddRow(IDictionary<string, object> values) => rows.Add(new DashboardFlatDataSourceRow(new Dictionary<string, object>(values)));

        public int Count => rows.Count;

        public object GetValue(string uniqueId, DashboardFlatDataSourceRow row) => row.Values.TryGetValue(uniqueId, out var value) ? value : null;

        public IEnumerator<DashboardFlatDataSourceRow> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The data a viewer hands a custom item's control provider.</summary>
    public class CustomItemData
    {
        private readonly DashboardFlatDataSource flatData;

        public CustomItemData(DashboardFlatDataSource flatData) { this.flatData = flatData ?? new DashboardFlatDataSource(); }

        /// <summary>A row per object, holding the value of each data item's data member (a dotted path) under its unique id.</summary>
        public CustomItemData(DataDashboardItem item, IEnumerable objects)
            : this(new DashboardFlatDataSource())
        {
            foreach (var obj in objects ?? new object[0])
                flatData.AddRow(item.DataItems.ToDictionary(dataItem => dataItem.UniqueId, dataItem => ValueOf(obj, dataItem.DataMember)));
        }

        private static object ValueOf(object obj, string dataMember)
        {
            foreach (var name in (dataMember ?? string.Empty).Split('.'))
                obj = obj?.GetType().GetProperty(name)?.GetValue(obj);
            return obj;
        }

        public DashboardFlatDataSource GetFlatData() => flatData;
    }

    /// <summary>Asks for the objects of a dashboard's data source.</summary>
    public class DataLoadingEventArgs : EventArgs
    {
        public DataLoadingEventArgs(string dataSourceName) { DataSourceName = dataSourceName; }
        public string DataSourceName { get; }
        public object Data { get; set; }
    }

    public class DashboardLoadedEventArgs : EventArgs
    {
        public DashboardLoadedEventArgs(Dashboard dashboard) { Dashboard = dashboard; }
        public Dashboard Dashboard { get; }
    }

    public class DashboardConfigureDataConnectionEventArgs : EventArgs
    {
        public DashboardConfigureDataConnectionEventArgs(string connectionName, string dataSourceName, DevExpress.DataAccess.ConnectionParameters.DataConnectionParametersBase connectionParameters)
        {
            ConnectionName = connectionName;
            DataSourceName = dataSourceName;
            ConnectionParameters = connectionParameters;
        }

        public string ConnectionName { get; }
        public string DataSourceName { get; }
        public DevExpress.DataAccess.ConnectionParameters.DataConnectionParametersBase ConnectionParameters { get; set; }
    }
}

namespace DevExpress.DashboardCommon.ViewerData
{
    public class MeasureDescriptor
    {
        public MeasureDescriptor(string name) { Name = name; }
        public string Name { get; }
    }

    public class MeasureValue
    {
        public MeasureValue(object value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>A point on an axis of an item's data: the dimension values a click or a slice selects.</summary>
    public class AxisPoint
    {
        public AxisPoint(IDictionary<string, object> dimensionValues) { DimensionValues = dimensionValues; }
        public IDictionary<string, object> DimensionValues { get; }
    }

    /// <summary>Measure values of an item, each row keyed by its dimension values; a slice keeps the rows of one axis point.</summary>
    public class MultiDimensionalData
    {
        private readonly List<MeasureDescriptor> measures;
        private readonly List<KeyValuePair<IDictionary<string, object>, IDictionary<string, object>>> rows;

        public MultiDimensionalData(IEnumerable<string> measureNames, IEnumerable<KeyValuePair<IDictionary<string, object>, IDictionary<string, object>>> rows)
        {
            measures = measureNames.Select(name => new MeasureDescriptor(name)).ToList();
            this.rows = rows.ToList();
        }

        public IList<MeasureDescriptor> GetMeasures() => measures;

        /// <summary>The rows whose dimension values contain all of the axis point's values.</summary>
        public MultiDimensionalData GetSlice(AxisPoint axisPoint) =>
            new MultiDimensionalData(measures.Select(m => m.Name), rows.Where(row => axisPoint.DimensionValues.All(d => row.Key.TryGetValue(d.Key, out var v) && Equals(v, d.Value))));

        /// <summary>The measure's value in the first row that holds it (the single row of a slice), or null.</summary>
        public MeasureValue GetValue(MeasureDescriptor measure)
        {
            foreach (var row in rows)
                if (row.Value.TryGetValue(measure.Name, out var value)) return new MeasureValue(value);
            return null;
        }
    }
}
